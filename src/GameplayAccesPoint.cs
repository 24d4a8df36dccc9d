/*
 * Holds one shared access point that exposes the gameplay controllers as public fields, so any
 * script can reach another through a single instance. The Instance getter finds or creates the
 * component on demand. Awake and OnDestroy keep the cached static reference in step with the
 * component's lifetime.
 */
using UnityEngine;

public class GameplayAccesPoint : MonoBehaviour {
    private static GameplayAccesPoint _instance;
    public bool isInitialized { get; private set; }

    public JetsGameState jetsGameState;
    public GameSessionDataController gameSessionDataController;
    public FXController fxController;
    public GameSpeedController gameSpeedController;
    public PlayerController playerController;
    public GhostPlayerController ghostController;
    public WorldSpawnController worldSpawnController;
    public WorldEventController worldEventController;
    public CameraController cameraController;
    public MissionController missionController;
    public SavegameManager saveManager;
    public MainMenuState mainMenuState;

    public static GameplayAccesPoint Instance {
        get {
            // Outside play mode the getter returns null, so reading Instance in the editor never
            // adds a GameObject to the scene.
            if (!Application.isPlaying) {
                return null;
            }
            // Lookup order: cached reference, then any GameplayAccesPoint in the loaded scene, and
            // only then a new GameObject carrying a fresh component.
            if (_instance == null) {
                _instance = FindObjectOfType<GameplayAccesPoint>();
                if (_instance == null) {
                    var go = new GameObject("AccesPoint");
                    _instance = go.AddComponent<GameplayAccesPoint>();
                }
            }
            return _instance;
        }
    }

    private void Awake() {
        // Awake overwrites the cached reference, so the most recently awakened component becomes
        // the one Instance returns.
        _instance = this;
    }

    private void OnDestroy() {
        // Clearing the reference makes the next Instance read search the scene again or create a
        // new object.
        _instance = null;
    }
}
