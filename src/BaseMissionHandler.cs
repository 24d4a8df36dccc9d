/*
 * Runs a mission in two stages: an optional intro cutscene, then gameplay that subclasses drive
 * every frame. Initialize pulls its collaborators from the parent controller and from global
 * singletons and applies pickup exclusions. It then either waits for the build handler to report
 * the spawned intro chunk or goes straight to gameplay. During the intro, the intro camera and
 * chunk objects replace the main camera, player and ghost. UpdateGameTime polls until the intro
 * ends and then switches to gameplay, which restores the world, starts the parent and subclass
 * gameplay, and raises missionStarted. Dispose unsubscribes, drops references and clears isActive,
 * so later updates do nothing.
 */
using UnityEngine;
using System.Linq;

public abstract class BaseMissionHandler
{
    public bool isActive { get; protected set; }
    public MissionType missionType { get; protected set; }
    public MissionDescriptor descriptor { get; protected set; }
    /// <summary>
    /// Set only by the two StartFlowState methods; until one runs it keeps the enum's default
    /// value.
    /// </summary>
    public MissionFlowState flowState { get; protected set; }
    
    //intro state variables
    public float introStartTimestamp { get; protected set; }
    public float introStateDuration { get; protected set; } //in seconds

    protected string missionGameplayStartSound;
    /// <summary>
    /// A null or empty value makes the intro start without calling NotifyStartIntro.
    /// </summary>
    protected string missionIntroSound = "MissionIntroDefault";
    /// <summary>
    /// Subclasses set this before calling base Initialize; it reaches the build handler only when
    /// non-null.
    /// </summary>
    protected PickupClassification[] genericSpecialOverride;

    protected RectTransform missionPopupFX;
    protected float scoreFXStartScale = 2.5f;
    protected float scoreFXEndScale = 1f;

    protected MissionController parent;
    protected IngameGuiState guiState;
    protected MissionIncentivesHandler incentivesHandler;
    protected GameSessionDataController gameSessionDataController;
    protected PlayerController playerController;
    protected WorldEventController worldEventController;
    protected WorldSpawnController worldSpawnController;
    protected CameraController cameraController;
    protected ExperienceController xpController;
    private Sprite missionIcon;

    //intro/cutscene
    protected GameObject introChunk;
    protected Transform playerAirplane;
    private Transform ghostAirplane;
    UnityEngine.Camera mainCamera;
    UnityEngine.Camera introCamera;
    IntroChunkAnimatedObject[] animatedObjects;
    GameObject missionContainer;

    private Material blinkMaterial;

    protected abstract void InitializeGameplayStart();

    protected abstract void UpdateMissionGameplay(float globalGameTime, float deltaGameTime);

    /// <summary>
    /// Subclasses must set missionType first, because the descriptor is looked up by it here. The
    /// parent is also assigned first, because guiState, playerController and cameraController are
    /// read through parent.parent.
    /// </summary>
    public virtual void Initialize(MissionController parent, bool playIntro)
    {
        this.parent = parent;
        isActive = true;

        descriptor = MissionLibrary.Instance.GetDescriptor(missionType);

        guiState = parent.parent.guiState;
        if(guiState != null && guiState.hud != null)
        {
            incentivesHandler = guiState.hud.missionIncentivesHandler;
        }

        var shader = Shader.Find("Jets/CurvedWorldBlink");
        if(shader != null)
        {
            blinkMaterial = new Material(shader);
        }
        else
        {
            Jets.LogError("Blink shader could not be found");
        }

        gameSessionDataController = GameplayAccesPoint.Instance.gameSessionDataController;
        worldSpawnController = GameplayAccesPoint.Instance.worldSpawnController;
        worldEventController = GameplayAccesPoint.Instance.worldEventController;
        playerController = parent.parent.playerController;
        cameraController = parent.parent.cameraController;

        if (genericSpecialOverride != null && worldSpawnController != null && worldSpawnController.buildHandler != null)
        {
            worldSpawnController.buildHandler.SetGenericSpecialOverride (genericSpecialOverride);
        }

        UserDataManager userDataManager = GameObject.FindObjectOfType (typeof(UserDataManager)) as UserDataManager;
        if (userDataManager != null) {
            xpController = userDataManager.xpController;
        }

        // Both exclusion kinds lead to HideRockets, which may still return early depending on the
        // player's unlock state.
        if (descriptor != null && descriptor.exclussions == MissionExclussion.All)
        {
            HideRockets ();
        } 
        else if (descriptor != null && descriptor.exclussions == MissionExclussion.Rockets)
        {
            HideRockets ();
            Jets.Log ("Hide Breakables and Rockets");
        }

        if (descriptor != null)
        {
            guiState.hud.missionRelatedUIHandler.SetMissionIcon(descriptor.hudIcon);
        }
        else
        {
            Jets.LogError("myDescriptor not found: " + missionType);
        }

        // With an intro, nothing advances until the build handler raises
        // OnMissionIntroChunkSpawned; without a build handler no subscription is made and
        // flowState keeps its initial value.
        if (playIntro)
        {
            if (worldSpawnController != null && worldSpawnController.buildHandler != null)
            {
                worldSpawnController.buildHandler.OnMissionIntroChunkSpawned += OnIntroChunkSpawned;
            } 
  
        }
        else
        {
            Jets.Log("Skip intro, starting mission-gameplay!!!");
            StartFlowState_MissionGameplay();
        }
    }

    /// <summary>
    /// Unsubscribes the same handler Initialize added, so a disposed mission no longer reacts to
    /// chunk spawns.
    /// </summary>
    public virtual void Dispose()
    {
        if(worldSpawnController != null)
        {
            worldSpawnController.buildHandler.OnMissionIntroChunkSpawned -= OnIntroChunkSpawned;
        }
        
        parent = null;
        gameSessionDataController = null;
        worldSpawnController = null;
        playerController = null;
        cameraController = null;
        introChunk = null;
        mainCamera = null;
        introCamera = null;
        playerAirplane = null;
        ghostAirplane = null;
        animatedObjects = null;

        isActive = false;
    }

    /// <summary>
    /// Gated on isActive, so calls after Dispose return at once.
    /// </summary>
    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        if (!isActive)
            return;

        UpdateMissionFlow(globalGameTime, deltaGameTime);
    }

    /// <summary>
    /// Acts only while the intro is running; during gameplay it does nothing, so repeated taps
    /// cannot restart gameplay or resend the skip notifications.
    /// </summary>
    public void SkipIntro()
    {
        if (flowState == MissionFlowState.intro)
        {
            StartFlowState_MissionGameplay();
            AudioManager.Instance.NotifySkipIntro();
            AnalyticsHelper.HandleIntroSkip(missionType);
        } 
    }

    public void SetScore(int score)
    {
        gameSessionDataController.missionScoreHandler.SetMissionScore(score, true);
    }

    /// <summary>
    /// Silently does nothing when any part of the HUD chain is missing.
    /// </summary>
    protected void RequestUIScoreFX(Vector3 worldStartPos)
    {
        if (guiState == null || guiState.hud == null || guiState.hud.missionRelatedUIHandler == null)
            return;

        //startScale bigger than 1 results in the fx scaling down from large to small
        //endScale bigger than 1 results in the fx scaling up from small to large
        guiState.hud.missionRelatedUIHandler.RequestUIScoreFX(worldStartPos, missionType, scoreFXStartScale, scoreFXEndScale);
    }

    /// <summary>
    /// Gives each renderer its own clone of the blink material carrying the renderer's current
    /// _MainTex, so the object keeps its look while blinking. Assigning rend.material leaves the
    /// shared material untouched, and ResetBlinkMaterial undoes this.
    /// </summary>
    protected void SetBlinkMaterial(GameObject go)
    {
        MeshRenderer[] renderers = GetRenderers(go);

        foreach(var rend in renderers)
        {
            Material curMaterial = rend.sharedMaterial;
            if (curMaterial == null)
            {
                continue;
            }

            Material blinkMat = (Material)GameObject.Instantiate(blinkMaterial);
            if(blinkMat != null)
            {
                blinkMat.SetTexture("_MainTex", rend.sharedMaterial.GetTexture("_MainTex"));
                rend.material = blinkMat;
            }
        }
    }

    /// <summary>
    /// Destroys the per-renderer material instance and clears it; renderers without a shared
    /// material are skipped, as in SetBlinkMaterial.
    /// </summary>
    protected void ResetBlinkMaterial(GameObject go)
    {
        MeshRenderer[] renderers = GetRenderers(go);

        foreach (var rend in renderers)
        {
            if(rend.sharedMaterial == null)
            {
                continue;
            }

            GameObject.Destroy(rend.material);
            rend.material = null;
        }
    }

    /// <summary>
    /// Includes inactive children of the object; only when it has no MeshRenderer at all does it
    /// fall back to the parent's hierarchy, and that lookup returns active renderers only.
    /// </summary>
    private MeshRenderer[] GetRenderers(GameObject go)
    {
        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>(true);
        if(renderers.Length == 0 && go.transform.parent != null)
        {
            renderers = go.transform.parent.GetComponentsInChildren<MeshRenderer>();
        }
        return renderers;
    }

    /// <summary>
    /// Returns without changes when the hitBreakables mission is already unlocked for the player.
    /// Otherwise it excludes speed-booster pickups from spawning and disables boosting on the
    /// plane.
    /// </summary>
    protected void HideRockets()
    {
        if (this.xpController != null && !this.xpController.IsLocked (MissionType.hitBreakables))
            return; //Not allowed!

        if (worldSpawnController != null && worldSpawnController.buildHandler != null)
        {
            worldSpawnController.buildHandler.SetMissionPickupExclusions(new PickupClassification[] { PickupClassification.speedBooster });
        }

        HideRocketsOnPlane();
    }

    protected void HideRocketsOnPlane()
    {
        if (playerController == null)
            return;

        if (playerController.boosterHandler != null)
        {
            playerController.boosterHandler.boostAllowed = false;
        }

        if (playerController.fxHandler != null)
        {
            playerController.fxHandler.HideRocketFX();
        }
    }

    /// <summary>
    /// Passes real time, matching the clock UpdateMissionFlow compares against.
    /// </summary>
    void OnIntroChunkSpawned(GameObject chunk)
    {
        StartFlowState_Intro(chunk, Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Example: start 100.0 s and duration 5 s switch to gameplay on the first update after 105.0 s
    /// real time, or earlier if the intro camera has been disabled.
    /// </summary>
    public void UpdateMissionFlow(float globalGameTime, float deltaGameTime)
    {
        if(flowState == MissionFlowState.intro)
        {
            //Intro complete when duration has passed, got a camera and it is disabled (intro chunk has finished)
            if (Time.realtimeSinceStartup - introStartTimestamp > introStateDuration || 
                (introCamera != null && !introCamera.enabled))
            {
                StartFlowState_MissionGameplay();
            }
        }
        else if (flowState == MissionFlowState.gameplay)
        {
            UpdateMissionGameplay(globalGameTime, deltaGameTime);
        }
    }

    /// <summary>
    /// The parameter named globalGameTime receives Time.realtimeSinceStartup from
    /// OnIntroChunkSpawned.
    /// </summary>
    private void StartFlowState_Intro(GameObject chunk, float globalGameTime)
    {
        flowState = MissionFlowState.intro;
        introChunk = chunk;
        introStartTimestamp = globalGameTime;

        //Disable fog for intro cutscene
        RenderSettings.fog = false;

        //Play sound (that should be halted when skipping the intro via tap)
        if (!string.IsNullOrEmpty(missionIntroSound))
        {
            AudioManager.Instance.NotifyStartIntro(missionIntroSound);
        }

        if (guiState != null)
        {
            guiState.StartMissionIntro();
        }

        if (chunk != null)
        {
            // These lookups happen once per intro, and the results are what SetWorldObjectStates
            // hides and shows.
            playerAirplane = GameObject.FindGameObjectWithTag("Player").transform;
            ghostAirplane = GameObject.FindGameObjectWithTag("Ghost").transform;

            missionContainer = GameObjectHelper.FindChildByName(chunk, "Mission");

            mainCamera = UnityEngine.Camera.main;
            introCamera = chunk.GetComponentInChildren<UnityEngine.Camera>();
            if (introCamera == null) 
            {
                Jets.LogWarning("Intro chunk missing camera: " + chunk.name, chunk);
            }

            // Short-circuit order: a Cinema Suite cutscene is tried first, the legacy animated
            // camera only if none exists, and a fixed 5-second intro is used when neither starts.
            if (!StartCinemaSuiteIntroChunk(chunk) && !StartLegacyIntroChunk(chunk))
            {
                introStateDuration = 5f;
            }

            // throw the switch so the gut was expecting to be thrown
            SetWorldObjectStates(false);
        }
        else
        {
            Jets.LogError("No intro chunk found!");
        }
    }

    /// <summary>
    /// Reached either when the intro ends, when it is skipped, or directly from Initialize. The
    /// world is restored before the parent starts gameplay, the subclass initializes next, and
    /// missionStarted is raised last so listeners see a fully started mission.
    /// </summary>
    private void StartFlowState_MissionGameplay()
    {
        flowState = MissionFlowState.gameplay;

        if (guiState != null)
        {
            guiState.StartMissionGameplay();
        }
        SetWorldObjectStates(true);
        parent.StartGameplay();

        InitializeGameplayStart();

        // Re-enables the fog that StartFlowState_Intro turned off.
        RenderSettings.fog = true;

        //Last thing: notify mission started
        worldEventController.NotifyWorldEvent(WorldEventType.missionStarted, this, null);

        //Play sound
        AudioManager.Instance.NotifyMissionGameplayStart(missionGameplayStartSound);

    }

    #region Intro chunk logic

    /// <summary>
    /// false shows the intro view: intro camera, Mission container and animated objects on; main
    /// camera, player and ghost off. true inverts every one. Null references are skipped, so when
    /// no intro ran the call changes nothing.
    /// </summary>
    private void SetWorldObjectStates(bool state)
    {
        if (introCamera != null)
        {
            introCamera.enabled = !state;
        }
        if (missionContainer != null)
        {
            missionContainer.SetActive(!state);
        }

        if (animatedObjects != null)
        {
            foreach (var obj in animatedObjects)
            {
                obj.gameObject.SetActive(!state);
            }
        }

        if (mainCamera != null)
        {
            mainCamera.enabled = state;
        }

        if (playerAirplane != null)
        {
            playerAirplane.gameObject.SetActive(state);
        }

        if (ghostAirplane != null)
        {
            ghostAirplane.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// Returns false when the camera has no animation or its length cannot be read, so the caller
    /// falls back to a fixed duration.
    /// </summary>
    bool StartLegacyIntroChunk(GameObject chunk)
    {
        if(introCamera == null)
        {
            return false;
        }

        //we must call GetComponentInParent as the animation componant is an ancestor of the camera, not on the camera itself
        var anim = introCamera.gameObject.GetComponentInParent<Animation>();
        if (anim == null)
        {
            Jets.LogWarning("Intro chunk camera (or its parent) is not animated: " + chunk.name, introCamera.gameObject);
            return false;
        }

        string animName = AnimationHelper.PlayFirstAvailableAnimation(anim, WrapMode.Once);
        introStateDuration = AnimationHelper.GetDurationByPartialName(anim, animName);
        // -1 is the failure value from GetDurationByPartialName.
        if (introStateDuration == -1f)
        {
            Jets.LogWarning("AnimationHelper.GetDurationByName failed", introCamera.gameObject);
            return false;
        }

        // Stored so SetWorldObjectStates can hide these objects when gameplay starts.
        animatedObjects = chunk.GetComponentsInChildren<IntroChunkAnimatedObject>(true);
        foreach (var obj in animatedObjects)
        {
            obj.StartPlaying();
        }

        return true;
    }

    /// <summary>
    /// Only the first cutscene found is played and sets the intro duration, because the loop
    /// returns on its first element.
    /// </summary>
    bool StartCinemaSuiteIntroChunk(GameObject chunk)
    {
        var cinemaSuiteCutsenes = chunk.GetComponentsInChildren<CinemaDirector.Cutscene>();
        if (cinemaSuiteCutsenes == null || cinemaSuiteCutsenes.Length == 0)
        {
            return false;
        }

        foreach (var cutscene in cinemaSuiteCutsenes)
        {
            introStateDuration = cutscene.Duration;
            cutscene.Play();
            return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Empty by default; subclasses override it to react to world events.
    /// </summary>
    public virtual void NotifyMissionEvent (WorldEventType type, object sender, object customParam = null)
    {
        
    }

}
