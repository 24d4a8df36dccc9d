/*
 * Owns the world spawning state (level randomizer, spawnpoint and coin slice lists, object pools)
 * and passes game time, spawnpoint events and player events on to an array of BaseWorldHandler
 * objects. It registers itself on GameplayAccesPoint when it awakes. ActivateWorldSpawning hands
 * each handler this controller, the motion handler and the speed controller, and only after that
 * call does OnDestroy release shader state, pools, materials and handlers. Handlers talk to each
 * other through the Notify methods, which pass a spawnpoint event to every handler except the one
 * that raised it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldSpawnController : BaseController, IGameTimeListener {
    /// <summary>
    /// Set true only by ActivateWorldSpawning; OnDestroy does nothing while it is false.
    /// </summary>
    private bool isInitialized = false;
    private const int LayerEnvironmentProps = 13;
    private const int LayerEnvironmentChunks = 14;
    private const int LayerControllerTrigger = 15;
    private const int LayerEnvironmentPickups = 17;

    [HideInInspector]
	public WorldBuildHandler buildHandler;
    [HideInInspector]
    public WorldClippingHandler clippingHandler;
    [HideInInspector]
    public WorldInteractionHandler interactionHandler;
    [HideInInspector]
    public BaseWorldHandler[] worldHandlers;

    public LevelRndData levelRandomData { get; private set; }
    public LevelDescriptor levelDescriptor { get; private set; }
    public ObjectPool chunkPool { get; private set; }
    public ObjectPool propPool { get; private set; }
    public ObjectPool pickupPool { get; private set; }
    public ObjectPool miscPool { get; private set; }
    public List<SpawnpointLocation> pendingSpawnpoints { get; private set; }
    public List<SpawnpointLocation> activeSpawnpoints { get; private set; }
    public List<BaseCustomSpawnpoint> customSpawnpoints { get; private set; }
    public List<CoinSlice> activeCoinSlices { get; private set; }

    private int preloadChunks = 1;
    private Vector3 enlargeGeometryBounds = new Vector3(2.0f, 6.0f, 2.0f);
    private bool applyDisplacementShading = true;

    /// <summary>
    /// The values are destroyed in OnDestroy, so materials stored here are owned by this
    /// controller.
    /// </summary>
    private Dictionary<Material, Material> allReplacementMaterials = new Dictionary<Material, Material>();

    public override void Awake() {
        base.Awake();
        // set this component...
        GameplayAccesPoint.Instance.worldSpawnController = this;
    }

    private void Initialize() {
        // spawning randomizer...
        levelRandomData = new LevelRndData();
        levelRandomData.Init();

        // for chunks...
        pendingSpawnpoints = new List<SpawnpointLocation>();
        activeSpawnpoints = new List<SpawnpointLocation>();
        customSpawnpoints = new List<BaseCustomSpawnpoint>();

        activeCoinSlices = new List<CoinSlice>();

        // init level descriptor...
        levelDescriptor = LevelDescriptor.FindOrCreate(false);

        chunkPool = new ObjectPool("ChunksPool", levelDescriptor.GetAllChunkResources(), preloadChunks, enlargeGeometryBounds, LayerEnvironmentChunks);
        WorldSpawnHelper.RemoveLODGroups(chunkPool, GlobalGameplaySettings.Values.World.defaultLOD);
        propPool = new ObjectPool("PropsPool", levelDescriptor.GetAllPropResources(), 0, enlargeGeometryBounds, LayerEnvironmentProps);
        pickupPool = new ObjectPool("PickupsPool", levelDescriptor.GetAllPickupResources(), 0, enlargeGeometryBounds, LayerEnvironmentPickups);
        miscPool = new ObjectPool("MiscPool", levelDescriptor.GetAllMiscResources(), 0, enlargeGeometryBounds, LayerControllerTrigger);

        // init world handlers...
        worldHandlers = new BaseWorldHandler[] {
            buildHandler = new WorldBuildHandler(),
            clippingHandler = new WorldClippingHandler(),
            interactionHandler = new WorldInteractionHandler()
        };

        // apply displacement...
        if (applyDisplacementShading) {
            WorldShaderHelper.SetDisplacementAndFog();
        }
    }

    private void OnDestroy() {
        // Before ActivateWorldSpawning has run, teardown is skipped entirely.
        if (!isInitialized) {
            return;
        }

        // Restores the global displacement and fog shader settings, because they outlive this
        // component.
        WorldShaderHelper.ResetDisplacementAndFog();

        chunkPool.Dispose();
        propPool.Dispose();
        pickupPool.Dispose();

        // Destroy dynamically created displaced materials...
        if (allReplacementMaterials != null && allReplacementMaterials.Count > 0) {
            foreach (KeyValuePair<Material, Material> pair in allReplacementMaterials) {
                // Only the values are destroyed; the key materials are left untouched.
                Destroy(pair.Value);
            }
            allReplacementMaterials.Clear();
        }

        foreach (BaseWorldHandler handler in worldHandlers) {
            handler.Dispose();
        }
    }

    /// <summary>
    /// Returns the build handler's answer for the session's mission type, or false when the build
    /// handler or the session data is null.
    /// </summary>
    public bool SetMissionDependencies(GameSessionData gameSessionData) {
        if (buildHandler != null && gameSessionData != null) {
            return buildHandler.SetMissionIntroType(gameSessionData.missionType);
        }
        return false;
    }

    /// <summary>
    /// Does nothing until levelRandomData exists.
    /// </summary>
    public void SetSaveData(LevelRndSaveData data = null) {
        if (levelRandomData == null) {
            return;
        }

        if (data == null) {
            // With no save data, the existing save data is kept but gets a new seed; the int
            // overload of Random.Range excludes its upper bound, so the seed lies in -1024..1023.
            levelRandomData.saveData.rndSeed = Random.Range(-1024, 1024);
        }
        else {
            levelRandomData.saveData = data;
        }
        // Init runs again in both branches so the randomizer picks up the new seed or the loaded
        // data.
        levelRandomData.Init();
    }

    public void ActivateWorldSpawning(AirplaneMotionHandler motionController, GameSpeedController gameSpeedController) {
        // Each handler receives this controller, which lets it reach the pools and lists and send
        // Notify calls back through it.
        foreach (BaseWorldHandler handler in worldHandlers) {
            handler.Initialize(this, motionController, gameSpeedController);
        }
        isInitialized = true;
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime) {
        // Handlers are updated in array order, which is build, then clipping, then interaction.
        foreach (BaseWorldHandler handler in worldHandlers) {
            handler.UpdateGameTime(globalGameTime, deltaGameTime);
        }
    }

    public void NotifySpawnpointPreSpawn(BaseWorldHandler sender, SpawnpointLocation location) {
        foreach (BaseWorldHandler handler in worldHandlers) {
            // The sender is skipped, so a handler is never told about a spawnpoint event it raised
            // itself.
            if (handler == sender) { continue; }
            handler.NotifySpawnpointPreSpawn(location);
        }
    }

    public void NotifySpawnpointCreated(BaseWorldHandler sender, SpawnpointLocation location) {
        foreach (BaseWorldHandler handler in worldHandlers) {
            if (handler == sender) { continue; }
            handler.NotifySpawnpointCreated(location);
        }
    }

    public void NotifySpawnpointPostSpawn(BaseWorldHandler sender, SpawnpointLocation location) {
        foreach (BaseWorldHandler handler in worldHandlers) {
            if (handler == sender) { continue; }
            handler.NotifySpawnpointPostSpawn(location);
        }
    }

    public void NotifySpawnpointRemoved(BaseWorldHandler sender, SpawnpointLocation location) {
        foreach (BaseWorldHandler handler in worldHandlers) {
            if (handler == sender) { continue; }
            handler.NotifySpawnpointRemoved(location);
        }
    }

    public void NotifyPickupTriggerd(ResourcePickupInfo pickupInfo, GameObject sourceObject) {
        foreach (BaseWorldHandler handler in worldHandlers) {
            // Pickup events have no sender, so every handler receives them.
            handler.NotifyPickupTriggerd(pickupInfo, sourceObject);
        }
    }

    public void UpdateMotionController(Vector3 point) {
        // The call is skipped when no player controller is registered.
        if (GameplayAccesPoint.Instance.playerController == null) {
            return;
        }
        // The world point is turned into grid coordinates by dividing by UnitSize and rounding,
        // and the y value is raised by one; z is ignored. With a UnitSize of 2 and a point (5, 3),
        // x becomes Round(2.5) = 2 because Mathf.Round rounds halves to even, and y becomes
        // Round(1.5) + 1 = 3.
        GameplayAccesPoint.Instance.playerController.motionHandler.SetGridOffset(new Vector2(
                Mathf.Round(point.x / GlobalGameplaySettings.Values.World.UnitSize),
                Mathf.Round(point.y / GlobalGameplaySettings.Values.World.UnitSize) + 1.0f
            ));
    }

    public void NotifyPlayerRespawn(Vector3 playerSpawnPos, Vector2 gridCenter) {
        // Respawn is sent to every handler so each can react to the new spawn position and grid
        // center.
        foreach (BaseWorldHandler handler in worldHandlers) {
            handler.NotifyPlayerRespawn(playerSpawnPos, gridCenter);
        }
    }

    public void NotifyPlayerInvulnerable(Vector3 playerSpawnPos, float clearRange) {
        // Every handler receives the spawn position and clear range together.
        foreach (BaseWorldHandler handler in worldHandlers) {
            handler.NotifyPlayerInvulnerable(playerSpawnPos, clearRange);
        }
    }
}
