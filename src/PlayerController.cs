/*
 * Drives the player airplane through a timed state machine (startup, normal flight, obstacle hit,
 * restore after hit, invulnerable, ending) and runs its handlers each game tick. Initialize
 * creates the handlers, lets the motion handler find or spawn the airplane, then caches its
 * transforms and rigidbody. Each tick updates the state timer, input, motion, animation, effects,
 * ghost recording and power-ups. It then keeps collider and flight transform together, with the
 * direction depending on state, and checks coin slices for a broken streak. Collisions either
 * bounce, trigger the shield or call Die, and the states then run on through restore to
 * invulnerable or ending according to the remaining lives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : BaseController, IGameTimeListener
{
    /// <summary>
    /// Durations are in game time seconds, counted by UpdateState.
    /// </summary>
    public const float DefaultRestoreAfterHitTime = 0.5f;
    public const float DefaultObstacleHitTime = 0.5f;
    /// <summary>
    /// Zero makes the invulnerable state end on the next state update, because any delta already
    /// reaches it; it then switches to untimed normal flight.
    /// </summary>
    public const float DefaultInvulnerableTime = 0f;

    public PlaneStateChangeCallback OnPlaneStateChange;
    public NoParameterCallback OnLivesUp;
    public NoParameterCallback OnStreakBroken;

    public AirplaneMotionHandler motionHandler;
    public AirplaneAnimationStateHandler animationHandler;
    public AirplaneFXHandler fxHandler;
    public CameraController cameraController;
    public DeathAnimationHandler deathHandler;
    public GhostRecorderHandler ghostRecordHandler;
    public TapInputHandler tapInputHandler;
    public BoosterHandler boosterHandler;
    public PowerUpHandler powerUpHandler;


    private GameSessionDataController gameSessionDataController;
    public List<CoinSlice> coinSlices;
    public JetsGameState root;


    #region Player References
    public Rigidbody playerBody { get; private set; }
    public Transform playerTransform { get; private set; }
    public GameObject playerGO { get; private set; }

    public Transform playerCollTransform { get; set; }
    public GameObject playerCollGO { get; set; }
    public Transform playerMeshTransform { get; set; }
    #endregion

    #region State Machine 

    #region Gameplay States
    private float stateProgression = 0.0f;
    private bool afterStateSwitch = false;
    private AirplaneState nextState = AirplaneState.startup;
    /// <summary>
    /// Transition waiting to be applied: set by a deferred SwitchToState or by GetNextState.
    /// </summary>
    private float nextMaxTime = -1.0f;
    /// <summary>
    /// -1 means the current state is untimed and UpdateState will not advance it.
    /// </summary>
    private float maxStateTime = -1.0f;
    #endregion 

    /// <summary>
    /// Elapsed time divided by maxStateTime; only recomputed while a state is timed.
    /// </summary>
    public float percentagedStateProgression { get; private set; }

    public AirplaneState currentState { get; private set; }

    #region External Funcs
    public void Play()
    {
        // UpdateGameTime does nothing during startup, so this switch is what starts play.
        animationHandler.ApplyRespawn();
        SwitchToState(AirplaneState.flyingNormal);
    }

    public void Die()
    {
        Jets.Log("Die");
        animationHandler.ApplyCrash();
        // After 0.5 s UpdateState moves on to restoreAfterHit.
        SwitchToState(AirplaneState.obstacleHit, DefaultObstacleHitTime);
        if(!AudioManager.Instance.IsPlayingCheckByResourceName("AirplaneCrash"))
            AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "AirplaneCrash", 1f, false, 0f, UnityEngine.Random.Range(.8f,1.2f));
    }
    #endregion

    #region Internal Funcs
    /// <summary>
    /// A deferred switch is only applied by UpdateState while the current state is untimed; in a
    /// timed state, GetNextState overwrites nextState when the time runs out.
    /// </summary>
    public void SwitchToState(AirplaneState newState, float nexStateDuration = -1, bool switchInstant = true)
    {
        if (switchInstant)
        {
            SwitchState(newState, nexStateDuration);
        }
        else
        {
            afterStateSwitch = true;
            this.nextState = newState;
            this.nextMaxTime = nexStateDuration;
        }
    }

    private void SwitchState(AirplaneState newState, float duration = -1)
    {
        // Switching to the current state is ignored, so its timer is not restarted.
        if (newState == currentState)
        {
            Jets.LogWarning("Cannot switch to " + newState + ", because already in that state");
            return;
        }

        AirplaneState oldState = currentState;
        this.maxStateTime = duration;
        this.stateProgression = 0;
        currentState = newState;
        OnStateChangeHandler(oldState, newState);
    }

    private void OnStateChangeHandler(AirplaneState oldState, AirplaneState newState)
    {

        // The new state's entry runs before the old state's exit. Entering obstacleHit stops
        // movement and turns gravity on so the body falls.
        switch (newState)
        {
            case AirplaneState.flyingNormal:
                //do nothing for now
                break;
            case AirplaneState.obstacleHit:
                motionHandler.playerCanMove = false;
                playerBody.useGravity = true;
                break;
            case AirplaneState.restoreAfterHit:
                playerBody.useGravity = false;
                deathHandler.DestroyAnimation(playerBody.position, playerBody.rotation);
                break;
            case AirplaneState.flyingInvulnerable:
                break;
            default:
                //do nothing -> since we dotn know the state anyway
                break;
        }

        switch (oldState)
        {
            case AirplaneState.flyingNormal:
                break;
            case AirplaneState.obstacleHit:
                // Leaving obstacleHit is when the world hears the player died, after the fall
                // rather than at impact.
                GameplayAccesPoint.Instance.worldEventController.NotifyWorldEvent(WorldEventType.playerDied, this);
                break;
            case AirplaneState.restoreAfterHit:
                // Leaving restoreAfterHit respawns the plane, restores movement, grants a speed
                // booster and resets the camera field of view.
                animationHandler.ApplyRespawn();
                motionHandler.ResetAirplanePos();
                motionHandler.playerCanMove = true;
                boosterHandler.IncreaseBoosters(PickupClassification.speedBooster);
                GameplayAccesPoint.Instance.cameraController.ResetFOV();
                deathHandler.RecoverAnimation(playerBody.position, playerBody.rotation);
                break;
            default:
                //do nothing -> since we dotn know the state anyway
                break;
        }

        if (OnPlaneStateChange != null)
        {
            OnPlaneStateChange(oldState, newState);
        }
    }

    private void UpdateState(float deltaGameTime)
    {
        if (maxStateTime == -1.0f)
        {
            if (afterStateSwitch)
            {
                afterStateSwitch = false;
                SwitchState(this.nextState, this.nextMaxTime);
            }
            return;
        }

        //progression between 0 and 1
        stateProgression += deltaGameTime;
        // Example: obstacleHit lasts 0.5 and ticks are 0.2, so on the third tick 0.6 reaches it
        // and restoreAfterHit starts with 0.5. The ratio below then uses the new duration with
        // progress 0, giving 0.
        if (stateProgression >= maxStateTime)
        {
            GetNextState();
            SwitchState(this.nextState, this.nextMaxTime);
        }

        percentagedStateProgression = stateProgression / maxStateTime;
    }

    private void GetNextState()
    {
        // Defaults to normal flight; the startup and normal branches keep whatever nextMaxTime was
        // last set.
        nextState = AirplaneState.flyingNormal;
        switch (currentState)
        {
            case AirplaneState.startup:
                break;
            case AirplaneState.flyingNormal:
                //do nothing, since its already normal state
                break;
            case AirplaneState.flyingInvulnerable:
                nextState = AirplaneState.flyingNormal;
                nextMaxTime = -1;
                break;
            case AirplaneState.obstacleHit:
                nextState = AirplaneState.restoreAfterHit;
                nextMaxTime = DefaultRestoreAfterHitTime;
                break;
            case AirplaneState.restoreAfterHit:

                // No lives left leads to the untimed ending state; otherwise the plane becomes
                // invulnerable for DefaultInvulnerableTime.
                if (gameSessionDataController.playerLivesHandler.Lives <= 0)
                {
                    nextState = AirplaneState.ending;
                    nextMaxTime = -1;
                }
                else
                {
                    nextState = AirplaneState.flyingInvulnerable;
                    nextMaxTime = DefaultInvulnerableTime;
                }

                break;
            default:
                break;
        }

    }
    #endregion
    #endregion

    #region UnityAPI

    public override void Awake()
    {
        base.Awake();
        // Registers this controller globally so other systems can reach the player.
        GameplayAccesPoint.Instance.playerController = this;
    }

    public void SetRoot(JetsGameState jetsGameState)
    {
        this.root = jetsGameState;
    }

    /// <summary>
    /// motionHandler.Initialize must run before the transforms are read, because it finds or spawns
    /// the airplane. ControllerState is set after it, because the setter searches the scheme list
    /// built there. maxStateTime of 3 only starts counting once Play leaves startup, and that
    /// switch sets its own untimed duration.
    /// </summary>
    public void Initialize()
    {
        tapInputHandler = new TapInputHandler(this);
        motionHandler = new AirplaneMotionHandler();
        animationHandler = new AirplaneAnimationStateHandler();
        fxHandler = new AirplaneFXHandler();
        boosterHandler = new BoosterHandler(this);
        powerUpHandler = new PowerUpHandler();

        gameSessionDataController = GameplayAccesPoint.Instance.gameSessionDataController;
        cameraController = GameplayAccesPoint.Instance.cameraController;

        motionHandler.Initialize(this);

        // Set the input interface for now 
        motionHandler.ControllerState = ControlState.Swipe;

        fxHandler.Initialize(this);
        playerTransform = motionHandler.airplaneTransform;
        playerGO = playerTransform.gameObject;
        playerMeshTransform = motionHandler.airplaneMeshTransform;
        playerCollTransform = motionHandler.airplaneCollider;
        playerCollGO = playerCollTransform.gameObject;
        playerBody = playerCollTransform.gameObject.rigidbody;
        animationHandler.Initialize(playerGO);
        powerUpHandler.Initialize();
        maxStateTime = 3f;
        deathHandler = new DeathAnimationHandler(playerTransform);
        ghostRecordHandler = new GhostRecorderHandler(playerTransform);
    }

    public void OnDestroy()
    {
        // The guard covers a controller destroyed before Initialize ran.
        if (powerUpHandler != null)
        {
            powerUpHandler.Reset();
        }
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime)
    {

        if (currentState == AirplaneState.startup)
        {
            return;
        }

        // Pressing the period key fires OnLivesUp when someone listens.
        if (UnityEngine.Input.GetKeyDown(".") && OnLivesUp != null)
        {
            OnLivesUp();
        }

        // update current gamestate taking deltaTime into account
        UpdateState(deltaGameTime);

        // update input
        tapInputHandler.UpdateGameTime();

        // update motion
        motionHandler.UpdateGameTime(globalGameTime, deltaGameTime);

        // update other motion dependant anims
        animationHandler.UpdateGameTime(globalGameTime, deltaGameTime);
        fxHandler.UpdateGameTime(globalGameTime, deltaGameTime);
        ghostRecordHandler.RecordPlayerData(currentState, globalGameTime);
        powerUpHandler.UpdateGameTime(deltaGameTime,speedIndipendantGameTime);

        // In flight the collider follows the flight transform with its velocities zeroed, so
        // physics cannot pull it away.
        if (currentState == AirplaneState.flyingInvulnerable)
        {
            //Make sure the player-collider isn't moving 
            playerBody.velocity = Vector3.zero;
            playerBody.angularVelocity = Vector3.zero;

            playerCollTransform.position = playerTransform.position;
            playerCollTransform.rotation = playerTransform.rotation;
        }
        if (currentState == AirplaneState.flyingNormal || currentState == AirplaneState.startup)
        {
            //Make sure the player-collider isn't moving 
            playerBody.velocity = Vector3.zero;
            playerBody.angularVelocity = Vector3.zero;

            playerCollTransform.position = playerTransform.position;
            playerCollTransform.rotation = playerTransform.rotation;
        }
        // After a hit the relation reverses: the mesh follows the falling rigidbody.
        if (currentState == AirplaneState.obstacleHit)
        {
            playerMeshTransform.position = playerCollTransform.position;
            playerMeshTransform.rotation = playerCollTransform.rotation;
        }



        //tracking streaks. a bit cheesy, but should work for theactual streak-counter, and 
        //the streak broken fx
        if (coinSlices == null || coinSlices.Count == 0)
            return;

        // Only the first slice is checked, and at most one slice is removed per tick. Passing a
        // slice that was not picked up resets the score multiplier and raises OnStreakBroken.
        CoinSlice curself = coinSlices[0];
        if (playerTransform.position.z > curself.zValue)
            //Player is ahead of this line
        {
            if (!curself.isPickedUp)
            {
                gameSessionDataController.stampsScoreDataHandler.ResetMultiplier();
                if (OnStreakBroken != null)
                    OnStreakBroken();
            }

            coinSlices.RemoveAt(0);
        }
    }
    #endregion

    #region World Interaction
    public void NotifyForceTriggered( ForceTriggerFX forceTriggerFX, Vector3 direction)
    {
        // The force trigger itself is not used; only the direction reaches the motion handler.
        motionHandler.ApplyForceBoost(direction);
    }

    [Obsolete("Since obstacles arent rigidbodies anymore this is no longer needed and strictly tide to rigidbody-velocity. this might cause performance hits down the line",false)] 

    public void NotifyPlayerBounce(Collision collision, Vector3 reflectVector)
    {
        if (motionHandler.CheckBarrelRollBusy())
        {
            NotifyPlayerCollide(collision, reflectVector);
            Jets.Log("Is barrelrolling no bouncing alowed!");
            return;
        }

        // no bounce on inactive states
        if (currentState != AirplaneState.flyingNormal)
        {
            HandleInactiveCollision();
            return;
        }

        reflectVector.z = Mathf.Abs(reflectVector.z);
        playerCollTransform.rotation = Quaternion.LookRotation(reflectVector, Vector3.up);

        playerBody.velocity = Vector3.zero;
        playerBody.angularVelocity = Vector3.zero;
        motionHandler.ApplyBounce(reflectVector);
        cameraController.ApplyCameraShake(0.666f);
        AudioManager.Instance.Play(AudioChannelIDX.GameSceneFX, "AirplaneHitObject", 1f, false, 0f, UnityEngine.Random.Range(.8f, 1.2f));
        gameSessionDataController.stampsScoreDataHandler.ResetMultiplier();
        Jets.LogWarning("Re-introduce particles here.");
    }

    /// <summary>
    /// Outside normal flight only the velocities are zeroed. A busy shield starts its transition
    /// effect, reusing one in the scene or spawning one, and shakes the camera without killing.
    /// Otherwise the hit is recorded and two impulses, one along the reflect vector and one random
    /// at an offset point, push the body before Die turns gravity on.
    /// </summary>
    public void NotifyPlayerCollide(Collision collision, Vector3 reflectVector)
    {

        // no collide on inactive states
        if (currentState != AirplaneState.flyingNormal)
        {
            HandleInactiveCollision();
        }

        //if shield:
        else if (powerUpHandler.PowerUpType == PowerUpTypes.Shield && powerUpHandler.activePowerUp.isBusy)
        {

            // Currently the shield is creating a super-long awkward camerashake.
            // effectively making the camera shake until the transition ends. 

            ShieldBubblesTransition shieldTrans = FindObjectOfType<ShieldBubblesTransition>();

            if (shieldTrans == null)
            {
                GameObject shieldTransPref = GameplayAccesPoint.Instance.fxController.GetPrefabsByName("r_ShieldTransitionHolder");

                if (shieldTransPref != null)
                {
                    GameObject spawnobj = (GameObject)Instantiate(shieldTransPref, Vector2.zero, Quaternion.identity);
                    shieldTrans = spawnobj.GetComponent<ShieldBubblesTransition>();
                }
            }
            if (cameraController != null)
                cameraController.ApplyCameraShake(0.6f);

            if (shieldTrans != null)
                shieldTrans.StartTransition(0f);
        }

        else
        {
            ghostRecordHandler.RecordPlayerCollision(collision, currentState);
            Vector3 bouncePoint = new Vector3(0f, 0f, .4f);
            Vector3 randomBounce = new Vector3(UnityEngine.Random.Range(0f, 1f),
                                                UnityEngine.Random.Range(0f, 1f),
                                                UnityEngine.Random.Range(0f, 1f));
            playerBody.AddForce(reflectVector, ForceMode.Impulse);
            playerBody.AddForceAtPosition(randomBounce, bouncePoint, ForceMode.Impulse);
            Die();
        }
    }


    public void NotifyPlayerPickup(ResourcePickupInfo pickupInfo, GameObject sourceObject)
    {
        // Here a pickup is only recorded for the ghost recording, together with the current state.
        ghostRecordHandler.RecordPickupTrigger(pickupInfo.classification, currentState);
    }
    #endregion

    #region Internal Funcs
    private void HandleInactiveCollision()
    {
        // Stops the rigidbody so a hit in a non-flying state does not push it further.
        playerBody.velocity = Vector3.zero;
        playerBody.angularVelocity = Vector3.zero;

        if (currentState == AirplaneState.flyingInvulnerable)
        {
            Jets.Log("Do i get here?");
        }
    }
    #endregion
}
