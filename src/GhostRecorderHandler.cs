using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Records the player's flight for a ghost replay, as text with one line per entry: "p" samples of
/// the airplane's position and rotation, "c" collisions at their contact point and "k" pickups,
/// each with the time since the first sample and the airplane's state.
/// </summary>
public class GhostRecorderHandler
{
    /// <summary>
    /// Game seconds between two position samples; the replay interpolates between them.
    /// </summary>
    public const float SampleInterval = 0.1f;

    private Transform airplane;
    private StringBuilder data = new StringBuilder();
    private float startTime = -1f;
    private float sampleTime;

    public GhostRecorderHandler(Transform airplane)
    {
        this.airplane = airplane;
    }

    public void RecordPlayerData(AirplaneState state, float time)
    {
        if (startTime < 0f)
        {
            startTime = time;
        }
        else if (time - startTime - sampleTime < SampleInterval)
        {
            return;
        }

        sampleTime = time - startTime;
        Vector3 pos = airplane.position;
        Quaternion rot = airplane.rotation;
        Append("p", state, pos.x, pos.y, pos.z, rot.x, rot.y, rot.z, rot.w);
    }

    public void RecordPlayerCollision(Collision collision, AirplaneState state)
    {
        Vector3 point = collision.contacts.Length > 0 ? collision.contacts[0].point : airplane.position;
        Append("c", state, point.x, point.y, point.z);
    }

    public void RecordPickupTrigger(PickupClassification classification, AirplaneState state)
    {
        Append("k", state, (float)classification);
    }

    public string GetGhostData()
    {
        return data.ToString();
    }

    private void Append(string kind, AirplaneState state, params float[] values)
    {
        data.Append(kind).Append(';').Append(sampleTime.ToString("0.###", CultureInfo.InvariantCulture)).Append(';').Append((int)state);
        foreach (float value in values)
        {
            data.Append(';').Append(value.ToString("0.###", CultureInfo.InvariantCulture));
        }
        data.Append('\n');
    }
}
