/*
 * Persistent debug box shown while showPanel is set. It lists the current user's ids, the id
 * string, the scene name with an averaged fps and an instant fps. Update adds one fps sample per
 * frame, and a coroutine averages the samples and resets them every interval seconds.
 */
using UnityEngine;
using System.Collections;

public class UIDInfoGUI : MonoBehaviour
{
	public string id = "v 1.0 - useProdUrl=" + true;
	public bool showPanel;
    public float interval = 0.5f;

	private UserDataManager dataManager;
	private float lastTime;
	private float counts;
	private float totalFps;
	private string fpsLabel;

	// Use this for initialization
	void Start ()
	{
		DontDestroyOnLoad (gameObject);

        lastTime = Time.realtimeSinceStartup;
        StartCoroutine(UpdateFpsLabel());
	}

    private IEnumerator UpdateFpsLabel()
    {
        while (true)
        {
            yield return new WaitForSeconds(interval);
            // The average is the mean of the per-frame fps values, not frames divided by time, so
            // samples of 60 and 30 give 45.
            fpsLabel = Application.loadedLevelName + " - Fps: " + MathHelper.RoundWithPrecision(totalFps / counts, 1);
            counts = 0;
            totalFps = 0;
        }
    }

	// Update is called once per frame
	void Update ()
	{
        counts++;

        float currentTime = Time.realtimeSinceStartup;
        // Each sample is the inverse of real time since the last Update, so a 0.02 s frame adds
        // 50.
        totalFps += 1.0f / (currentTime - lastTime);
        lastTime = currentTime;
	}

	void OnGUI ()
	{
		// Building and drawing only on Repaint makes the string once per frame instead of again
		// for each layout or input event.
		if(Event.current == null || Event.current.type != EventType.Repaint) return;
		if(!showPanel) return;
        
		// Starting from null is fine, because string concatenation treats null as empty.
		string createString = null;

		
		// The search repeats on each repaint until a UserDataManager is found, and is then cached.
		if(dataManager==null)dataManager = FindObjectOfType<UserDataManager> ();
		if(dataManager!=null && dataManager.currentUser!=null)
		{
			createString += "uid: " + (string.IsNullOrEmpty (dataManager.currentUser.localUserId) ? "N/A" : dataManager.currentUser.localUserId) + "\n";
			createString += "gid: " + (string.IsNullOrEmpty (dataManager.currentUser.gigyaId) ? "N/A" : dataManager.currentUser.gigyaId) + "\n";
		}

		// The bracketed value is the instant fps from this frame's deltaTime, shown next to the
		// averaged label.
		createString += id + " - " + fpsLabel + " [" + MathHelper.RoundWithPrecision(1.0f / Time.deltaTime,1) + "]\n";
		createString +=	"prod=" + true + " url=https://backend.example/backend/";

		Rect rect = new Rect (5, 5, 275, 50);
		GUI.skin.box.alignment = TextAnchor.UpperLeft;
		GUI.skin.box.fontSize = 10;
		GUI.Box (rect, createString);
	}
}
