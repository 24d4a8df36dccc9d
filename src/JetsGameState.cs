using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game root state. It sets up the game scene's controllers and the in-game GUI, starts the
/// chosen mission, pauses and resumes gameplay, takes the world's notifications, and ends the game
/// with a revive offer and game over when the player's lives are up.
/// </summary>
public class JetsGameState : GameState
{
    private const int PauseCountdownSeconds = 3;

    public PlayerController playerController;
    public MissionController missionController;
    public CameraController cameraController;
    public IngameGuiState guiState;

    public bool IsGameplayPaused { get; private set; }

    private GameSessionDataController gameSessionDataController;
    private GameSpeedController gameSpeedController;
    private WorldEventController worldEventController;
    private WorldSpawnController worldSpawnController;

    private bool isResuming = false;
    private bool isGameOver = false;

    /// <summary>
    /// Controllers found in the scene are used and the missing ones created; each registers itself
    /// on the GameplayAccesPoint as it wakes. The clock runs them in this order: the world is built
    /// before the mission looks for its intro chunk, and the camera follows the plane's new place.
    /// The scene initializes them after this, so the clock stays paused until the state activates.
    /// </summary>
    public override void Initialize()
    {
        GameplayAccesPoint.Instance.jetsGameState = this;

        gameSessionDataController = GetControllerOrCreate<GameSessionDataController>();
        gameSpeedController = GetControllerOrCreate<GameSpeedController>();
        GetControllerOrCreate<FXController>();
        worldEventController = GetControllerOrCreate<WorldEventController>();
        worldSpawnController = GetControllerOrCreate<WorldSpawnController>();
        playerController = GetControllerOrCreate<PlayerController>();
        missionController = GetControllerOrCreate<MissionController>();
        cameraController = GetControllerOrCreate<CameraController>();
        GetControllerOrCreate<GhostPlayerController>();

        gameSpeedController.Pause();

        base.Initialize();
    }

    /// <summary>
    /// By now the controllers are initialized: the world is told the mission, the in-game GUI is
    /// made, the mission starts (with its intro when the world has an intro chunk for it) and the
    /// clock runs.
    /// </summary>
    protected override void OnActivate()
    {
        base.OnActivate();

        playerController.SetRoot(this);
        worldEventController.SetParent(this);
        missionController.parent = this;
        playerController.OnLivesUp += OnLivesUp;
        playerController.coinSlices = worldSpawnController.activeCoinSlices;

        GameSessionData session = gameSessionDataController.playerGameSession;
        worldSpawnController.SetSaveData();
        worldSpawnController.ActivateWorldSpawning(playerController.motionHandler, gameSpeedController);
        bool playIntro = worldSpawnController.SetMissionDependencies(session);

        guiState = CreateChildState(typeof(IngameGuiState)) as IngameGuiState;
        guiState.SetParent(this);
        guiState.Initialize();

        missionController.StartMission(session.missionType, playIntro);

        gameSpeedController.Resume();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        ResetGame();
    }

    /// <summary>
    /// Stops the clock and every controller of the scene; the pause popup opens unless told not to.
    /// </summary>
    public void PauseGameplay(bool showPausePopup = true)
    {
        if (!IsGameplayPaused)
        {
            IsGameplayPaused = true;
            foreach (BaseController controller in sceneState.FindAllControllers())
            {
                controller.Pause();
            }
        }

        if (showPausePopup && guiState != null && guiState.pausePopup != null)
        {
            guiState.pausePopup.Open();
        }
    }

    /// <summary>
    /// Closes the pause popup unless told not to; play goes on after a countdown on the HUD.
    /// </summary>
    public void ResumeGameplay(bool closePausePopup = true)
    {
        if (!IsGameplayPaused || isResuming || isGameOver)
        {
            return;
        }

        if (closePausePopup && guiState != null && guiState.pausePopup != null)
        {
            guiState.pausePopup.Close();
        }

        StartCoroutine(ResumeAfterCountdown());
    }

    /// <summary>
    /// Leaving the game: the clock stops and the gameplay music with it.
    /// </summary>
    public void ResetGame()
    {
        gameSpeedController.Pause();
        AudioManager.Instance.NotifyLeaveGameWorld();
    }

    /// <summary>
    /// A gameplay trigger zone switches the control scheme.
    /// </summary>
    public void NotifyGamePlay(TriggerGameplayChange trigger)
    {
        playerController.motionHandler.ControllerState = trigger.controlType;
    }

    /// <summary>
    /// A grid trigger moves the plane's grid, in world units as the world's snap points do.
    /// </summary>
    public void NotifyGrid(Vector3 offset)
    {
        worldSpawnController.UpdateMotionController(offset);
    }

    public void NotifyPlayerCollide(Collision collision, Vector3 reflectVector)
    {
        gameSessionDataController.playerGameSession.bumbs++;
    }

    public void NotifyPlayerBounce(Collision collision, Vector3 reflectVector)
    {
        gameSessionDataController.playerGameSession.bumbs++;
    }

    /// <summary>
    /// Stamps add to the stamps score, times both multipliers, and mark their slice as picked up;
    /// wings are counted with the HUD's wing animation.
    /// </summary>
    public void NotifyPlayerPickup(ResourcePickupInfo pickupInfo, GameObject sourceObject)
    {
        playerController.NotifyPlayerPickup(pickupInfo, sourceObject);
        worldSpawnController.NotifyPickupTriggerd(pickupInfo, sourceObject);

        GameSessionData session = gameSessionDataController.playerGameSession;
        if (pickupInfo.classification == PickupClassification.stampBlue)
        {
            StampsScoreDataHandler stampsScore = gameSessionDataController.stampsScoreDataHandler;
            session.stampsCollected += GlobalGameplaySettings.Values.Pickup.StampBlueValue * stampsScore.multiplier * stampsScore.powerUpMultiplier;
            MarkCoinSlicePickedUp(pickupInfo.gameObject);
            if (guiState != null && guiState.hud != null)
            {
                guiState.hud.UpdateScore(session.stampsCollected);
            }
        }
        else if (pickupInfo.classification == PickupClassification.wing)
        {
            session.wingsCollected++;
            if (guiState != null && guiState.hud != null)
            {
                guiState.hud.PlayWingPickupAnim();
            }
        }
    }

    private void MarkCoinSlicePickedUp(GameObject pickup)
    {
        List<CoinSlice> slices = worldSpawnController.activeCoinSlices;
        if (slices == null)
        {
            return;
        }

        foreach (CoinSlice slice in slices)
        {
            foreach (SpawnpointLocation location in slice.coinPositions)
            {
                if (location.spawnedObject == pickup)
                {
                    slice.isPickedUp = true;
                    return;
                }
            }
        }
    }

    private IEnumerator ResumeAfterCountdown()
    {
        isResuming = true;

        for (int i = PauseCountdownSeconds; i > 0; i--)
        {
            if (guiState != null && guiState.hud != null)
            {
                guiState.hud.SetPauseCountdown(i.ToString(), true);
            }
            yield return new WaitForSeconds(1f);
        }

        if (guiState != null && guiState.hud != null)
        {
            guiState.hud.SetPauseCountdown(string.Empty, false);
        }

        foreach (BaseController controller in sceneState.FindAllControllers())
        {
            controller.Resume();
        }
        IsGameplayPaused = false;
        isResuming = false;
    }

    /// <summary>
    /// The lives are up: gameplay pauses while the revive popup is open. When it closes, a revive
    /// (which gives a life back) resumes play, else the game is over.
    /// </summary>
    private void OnLivesUp()
    {
        if (isGameOver)
        {
            return;
        }

        if (guiState.revivePopup == null)
        {
            GameOver();
            return;
        }

        PauseGameplay(false);
        guiState.ShowRevivePopup();
        StartCoroutine(WaitForReviveChoice());
    }

    private IEnumerator WaitForReviveChoice()
    {
        yield return null;
        while (guiState.revivePopup.IsVisible)
        {
            yield return null;
        }

        if (gameSessionDataController.playerLivesHandler.Lives > 0)
        {
            ResumeGameplay(false);
        }
        else
        {
            GameOver();
        }
    }

    /// <summary>
    /// The session gets the player's flight as its ghost before the game-over screen hands it on.
    /// </summary>
    private void GameOver()
    {
        isGameOver = true;
        GameSessionData session = gameSessionDataController.playerGameSession;
        session.ghostData = playerController.ghostRecordHandler.GetGhostData();
        AnalyticsHelper.HandleSession(session);
        guiState.GameOver();
    }
}
