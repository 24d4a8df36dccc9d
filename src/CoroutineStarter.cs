using UnityEngine;

public class CoroutineStarter : MonoBehaviour {

    private static CoroutineStarter _instance;

    public CoroutineStarter() { }

    public static CoroutineStarter Instance {
        get {
            //returns null if the application is not playing to prevent the issue
            //where Awake was not called or the object gets deleted
            //while we are still trying to access it
            if (_instance == null)
            {
                if (!Application.isPlaying)
                    return null;

                //find the object in case it's already in the scene
                _instance = FindObjectOfType<CoroutineStarter>();

                // With no instance in the scene, one is created on a new object that survives
                // scene loads.
                if (_instance == null) {
                    GameObject singleton = new GameObject("CoroutineStarter");
                    DontDestroyOnLoad(singleton);
                    _instance = singleton.AddComponent<CoroutineStarter>();
                }
            }
            // A destroyed instance compares equal to null, so the next call looks it up again.
            return _instance;
        }
    }
}
