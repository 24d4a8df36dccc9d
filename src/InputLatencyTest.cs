/*
 * Measures the time from a press being stamped in OnGUI to the same input being seen in Update,
 * and shows it with the raw Fire1 axis in a 200-pixel box at screen centre.
 */
using UnityEngine;

public class InputLatencyTest : MonoBehaviour
{
    private float latency = 0f;
    private float timeStamp = -1f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0) || Input.GetAxisRaw("Fire1") != 0f)
        {
            // timeStamp starts at -1, so a reading taken before any stamp equals the time since
            // startup plus one second.
            latency = Time.realtimeSinceStartup - timeStamp;
        }
    }

    void OnGUI()
    {
        if (Input.GetMouseButtonUp(0) || Event.current.type == EventType.MouseDown || Input.GetAxisRaw("Fire1") != 0f)
        {
            // OnGUI can run several times per frame, and a held Fire1 re-stamps the time on every
            // pass.
            timeStamp = Time.realtimeSinceStartup;
        }

        GUI.Box(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 100, 200, 200), "Latency: " + latency + "\n[" + Input.GetAxisRaw("Fire1") + "]");
    }
}
