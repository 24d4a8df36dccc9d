/*
 * Initialize turns the opponent's ghostData into three parallel lists, with one entry per "p"
 * line: the sample time, the position and the rotation. On each game-time tick in the gameplay
 * mission state, it finds the two samples around the elapsed time and blends between them.
 * sampleIndex only moves forward, so elapsed time must not go back. When there are no samples, no
 * airplane or no mission controller, the tick does nothing.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Replays the opponent's recorded flight (see GhostRecorderHandler) on the ghost airplane, from
/// the moment the mission's gameplay starts.
/// </summary>
public class GhostPlayerController : BaseController, IGameTimeListener
{
    private Transform ghostAirplane;
    private List<float> times = new List<float>();
    private List<Vector3> positions = new List<Vector3>();
    private List<Quaternion> rotations = new List<Quaternion>();
    private int sampleIndex;
    private float startTime = -1f;

    /// <summary>
    /// The mission intro hides and shows the object tagged Ghost, so one is made when the scene
    /// has none.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        GameplayAccesPoint.Instance.ghostController = this;

        GameObject ghost = GameObject.FindGameObjectWithTag("Ghost");
        if (ghost == null)
        {
            ghost = new GameObject("r_GhostAirplane");
            ghost.tag = "Ghost";
        }
        ghostAirplane = ghost.transform;
    }

    void Initialize()
    {
        GameSessionDataController sessionController = GameplayAccesPoint.Instance.gameSessionDataController;
        if (sessionController == null || sessionController.opponentGameSession == null || string.IsNullOrEmpty(sessionController.opponentGameSession.ghostData))
        {
            return;
        }

        foreach (string line in sessionController.opponentGameSession.ghostData.Split('\n'))
        {
            string[] values = line.Split(';');
            // A "p" entry from GhostRecorderHandler has ten fields: kind, time, state, three for
            // position and four for rotation. The shorter "c" and "k" entries are skipped.
            if (values[0] != "p" || values.Length < 10)
            {
                continue;
            }
            times.Add(Parse(values[1]));
            positions.Add(new Vector3(Parse(values[3]), Parse(values[4]), Parse(values[5])));
            rotations.Add(new Quaternion(Parse(values[6]), Parse(values[7]), Parse(values[8]), Parse(values[9])));
        }
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime)
    {
        MissionController missionController = GameplayAccesPoint.Instance.missionController;
        if (times.Count == 0 || ghostAirplane == null || missionController == null || missionController.GetCurrentMissionState() != MissionFlowState.gameplay)
        {
            return;
        }

        // Elapsed time counts from the first tick in the gameplay state, so the replay starts with
        // the mission and not with the scene.
        if (startTime < 0f)
        {
            startTime = globalGameTime;
        }
        float time = globalGameTime - startTime;

        while (sampleIndex < times.Count - 1 && times[sampleIndex + 1] <= time)
        {
            sampleIndex++;
        }

        // Past the last sample the ghost stays where its recording ended.
        int next = Mathf.Min(sampleIndex + 1, times.Count - 1);
        float span = times[next] - times[sampleIndex];
        // Example: with samples at 0, 0.1 and 0.2 and a time of 0.15, sampleIndex is 1, span is
        // 0.1 and lerpT is 0.5. When two samples share a time, span is 0 and lerpT is 1, so
        // nothing is divided by zero.
        float lerpT = span > 0f ? Mathf.Clamp01((time - times[sampleIndex]) / span) : 1f;
        ghostAirplane.position = Vector3.Lerp(positions[sampleIndex], positions[next], lerpT);
        ghostAirplane.rotation = Quaternion.Lerp(rotations[sampleIndex], rotations[next], lerpT);
    }

    private static float Parse(string value)
    {
        // The invariant culture reads the '.' decimals that the recorder writes; a malformed field
        // throws.
        return float.Parse(value, CultureInfo.InvariantCulture);
    }
}
