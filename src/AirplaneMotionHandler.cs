/*
 * Moves the player airplane each game tick. Input from the active control scheme becomes a steer
 * vector, which is clamped against chunk colliders and the height limit. That vector then shifts a
 * target point, and a smoothed movement position chases it. Separate offsets and rotations for
 * dash, speed boost, turbulence, idle, barrel roll and force booster are layered on that position:
 * the root transform gets movement, dash and speed boost, while the mesh child gets all of them.
 * Initialize must run before anything else, since it fills settings, transforms and the scheme
 * list. Timestamps of -1 mean a motion is idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AirplaneMotionHandler
{
    /// <summary>
    /// Point the plane steers toward: x and y move in whole unitSize steps, z advances each pass by
    /// forwardVelocity times the cached delta, and it starts followMaxRange ahead of the spawn
    /// point.
    /// </summary>
    public Vector3 airplaneMoveToTarget;
    /// <summary>
    /// Smoothed position chasing airplaneMoveToTarget; every transform write in HandleMovement
    /// starts from it.
    /// </summary>
    public Vector3 airplaneMovementPos;

    /// <summary>
    /// Z offset from the speed boost ease curve, added to both the root and the mesh position.
    /// </summary>
    public Vector3 airplaneSpeedBoostOffset;
    public Quaternion airplaneMovementRotation;
    public Transform airplaneTransform;
    public Transform airplaneMeshTransform;
    public Transform airplaneCollider;
    
    public bool usingGrid = true;
    public Vector2 gridCenterOffset;
    public int gridMaxY = 3;
    /// <summary>
    /// Height limit in grid units: with unitSize 2 and MaxY 3, the target's y may not pass 6.
    /// </summary>
    public int MaxY = 3;
    protected GlobalGameplaySettings.AirplaneMovementSettings settings;

    private ControlState controllerState;
    /// <summary>
    /// Default only; Initialize overwrites it from the world settings.
    /// </summary>
    private int unitSize = 2;
    private int spawnPosY = 1;
    private PlayerController parent;
    private WorldEventController worldEventController;
    private int chunkLayer;
    /// <summary>
    /// Cached by UpdateSteering so steering, dash and turbulence all use the same tick's delta,
    /// including extra ApplySteering calls made later in that tick.
    /// </summary>
    private float deltaTime = 0;
    /// <summary>
    /// PlayerController clears this on an obstacle hit and sets it again after the restore state;
    /// while false, ApplySteering and HandleMovement return at once, so no offsets or transforms
    /// change.
    /// </summary>
    public bool playerCanMove = true;
    /// <summary>
    /// The setter also picks the first scheme with a matching controlState, so it may only be used
    /// after Initialize has built allSchemes; if none matches, activeScheme becomes null.
    /// </summary>
    public ControlState ControllerState
    {
        get
        {
            return controllerState;
        }

        set
        {
            controllerState = value;
            activeScheme = allSchemes.Find(item => item.controlState == controllerState);
        }
    }
    public BaseControlScheme activeScheme;
    private List<BaseControlScheme> allSchemes;

    // dashing motion
    public float dashCooldownStamp = -1;
    /// <summary>
    /// Keeps the cooldown passed with the last forward dash, because later calls pass their own
    /// default and the running timer must keep the original length.
    /// </summary>
    public float oldDashCooldown;
    /// <summary>
    /// Eases toward targetDashDistance each pass; the result becomes the z of airplaneDashOffset.
    /// </summary>
    public float currentDashDistance;
    public float targetDashDistance;

    // agility boost motion
    public float agilityMultiplier = 1;
    /// <summary>
    /// -1 until the first UpdateAgilityBoost after a boost stamps the real time.
    /// </summary>
    public float agilityBoostTimestamp = -1;
    public float agilityBoostDuration = 0.5f;

    // dashing motion
    public Vector3 airplaneDashOffset;

    // turbulence motion
    private float turbulanceT = 0;

    // roll motion
    private float barrelRollTimestamp = -1;
    /// <summary>
    /// -1 means no roll is running; CheckBarrelRollBusy tests exactly this.
    /// </summary>
    private float barrelRollLerpT = -1;
    private float barrelRollRemainingTime;
    private Vector2 barrelRollFirstTimeDir = Vector2.zero;
    private float barrelRollTargetRotation;

    // force booster motion
    private float forceBoosterTimestamp = -1;
    /// <summary>
    /// Sign of the last strong vertical force; when the direction's y lies between -2 and 2 the
    /// previous value is kept.
    /// </summary>
    private bool forceBoosterIsPositive = true;

    // speed boost motion
    private float speedBoostTimestamp = -1;

    /// <summary>
    /// The order matters: transforms must be found before SetNiceStartPos writes to them, and the
    /// schemes are built last with the current controllerState. If no object is tagged Player, a
    /// prefab is spawned at (0, spawnPosY, 0). The mesh and collider children are found by name on
    /// that object.
    /// </summary>
    public void Initialize(PlayerController parent)
    {
        this.parent = parent;
        settings = GlobalGameplaySettings.Values.AirplaneMovement;
        unitSize = GlobalGameplaySettings.Values.World.UnitSize;
        worldEventController = GameplayAccesPoint.Instance.worldEventController;
        chunkLayer = LayerMask.NameToLayer("Environment_Chunks");
        GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
        if (playerGO == null)
        {
            playerGO = (GameObject)GameObject.Instantiate(Resources.Load("SystemPrefabs/r_Airplane"), new Vector3(0, spawnPosY, 0f), Quaternion.identity);
            Jets.Log("No airplane found!, created one myself");
        }
        airplaneTransform = playerGO.transform;
        airplaneMeshTransform = GameObjectHelper.FindChildByName(playerGO, "PaperPlane").transform;
        airplaneCollider = GameObjectHelper.FindChildByName(playerGO, "AirplaneCollider").transform;
        gridCenterOffset = new Vector3(0f, 2, 0f);
        SetNiceStartPos(airplaneTransform.position);

        allSchemes = new List<BaseControlScheme>();
        allSchemes.Add(new AcceleroControlScheme(playerGO));
        allSchemes.Add(new SwipeControlScheme(playerGO));
        allSchemes.Add(new TopDownControlScheme(playerGO));
        activeScheme = allSchemes.Find(item => item.controlState == controllerState);
    }

    /// <summary>
    /// Every call, including bounces and force boosts, runs a full HandleMovement pass, so each
    /// also advances the target forward by forwardVelocity times the cached delta.
    /// </summary>
    public void ApplySteering(Vector3 steerDirection, bool applyZDash, bool doubleCheckHeight = false, int dashAmount = 1, float dashCooldownDuration = 0.5f)
    {
        if (!playerCanMove)
        {
            return;
        }

        HandleMovement(steerDirection, applyZDash, doubleCheckHeight, dashAmount, dashCooldownDuration);
        UpdateAnimations(steerDirection);
        UpdateAudio(steerDirection);
    }

    private void UpdateAudio(Vector3 steerDirection)
    {
        // Horizontal steering plays the long swoosh and vertical the short one; a diagonal plays
        // both.
        if(steerDirection.x != 0)
        {
            AudioManager.airplaneAudio.PlayAirplaneSwoosh("AirplaneSwoosh");
        }
        if(steerDirection.y != 0)
        {
            AudioManager.airplaneAudio.PlayAirplaneSwoosh("AirplaneSwooshShort");
        }
    }

    /// <summary>
    /// Turns a reflect vector into a one-unit steer along its dominant axis, and ties go to the
    /// vertical branch. Example: (0.3, -0.8) gives |x| &lt; |y| and y &lt; 0, so it steers one unit
    /// down; (0.5, 0.5) steers up.
    /// </summary>
    public void ApplyBounce(Vector2 reflectVector)
    {
        Vector3 steerVector = Vector3.zero;
        if (Mathf.Abs(reflectVector.x) > Mathf.Abs(reflectVector.y))
        {
            if (reflectVector.x > 0)
            {
                steerVector = new Vector2(1f, 0f);
                ApplySteering(steerVector, false, false, 1, 0.5f);
            }
            else
            {
                steerVector = new Vector2(-1, 0f);
                ApplySteering(steerVector, false, false, 1, 0.5f);
            }
        }
        else if (reflectVector.y > 0)
        {
            steerVector = new Vector2(0, 1f);
            ApplySteering(steerVector, false, false, 1, 0.5f);
        }
        else
        {
            steerVector = new Vector2(0, -1f);
            ApplySteering(steerVector, false, false, 1, 0.5f);
        }
    }

    public void ApplyTurbulence(float power = 1f)
    {
        // With power 1 one call adds the full maxTurbulence, and UpdateTurbulence clamps the total
        // back to that maximum on the next pass.
        turbulanceT += GlobalGameplaySettings.Values.AirplaneMovement.maxTurbulence * power;
    }

    /// <summary>
    /// The agility boost of 1.5 is skipped while rolling or speed-boosting. The steer uses
    /// doubleCheckHeight so a large upward push is trimmed to land exactly on the height limit. The
    /// booster timestamp is only restarted when no roll is running.
    /// </summary>
    public void ApplyForceBoost(Vector3 direction)
    {
        ApplyAgilityBoost(1.5f);

        ApplySteering(direction, false, true, 1, 0.5f);
        // updated barrel-roll timestamp
        if (!CheckBarrelRollBusy())
        {
            if (direction.y >= 2f)
            {
                forceBoosterIsPositive = true;
            }
            else if (direction.y <= -2f)
            {
                forceBoosterIsPositive = false;
            }
            forceBoosterTimestamp = GameSpeedController.globalGameTime;
        }

    }

    public void ApplyAgilityBoost(float boost, float duration = 0.5f)
    {
        // dont apply a movement boost while in barrel roll
        if (CheckBarrelRollBusy())
        {
            return;
        }

        // parent.motionHandler is this same instance, since PlayerController.Initialize creates it
        // and passes itself as parent; a running speed boost therefore blocks agility boosts.
        if (parent.motionHandler.CheckBoostMotionBusy() == true)
        {
            return;
        }

        agilityMultiplier = boost;
        agilityBoostDuration = duration;
    }

    public void SetGridOffset(Vector2 absolutGridOffset)
    {
        // Rounds to whole units: (1.6, -0.4) becomes (2, 0).
        gridCenterOffset = new Vector3(Mathf.Round(absolutGridOffset.x), Mathf.Round(absolutGridOffset.y));
    }

    public Vector3 ResetAirplanePos()
    {
        // restore to starterloc
        Vector3 spawnPoint = AirplaneSpawnHelper.GetSpawnLocation(GetCurrentGridCenter(), false);
        airplaneTransform.rotation = Quaternion.identity;
        airplaneCollider.rotation = Quaternion.identity;
        SetNiceStartPos(spawnPoint);
        return spawnPoint;
    }

    public void ResetAirplaneDash()
    {
        // The guard lets the dash timer expire before the animation handler exists.
        if(parent == null || parent.animationHandler == null)
        {
            return;
        }
        // The animation handler gets the current target before it is zeroed; UpdateDashMovement
        // then eases currentDashDistance back to 0.
        parent.animationHandler.ApplyResetDash(targetDashDistance);
        targetDashDistance = 0f;
    }

    public void ConsumeBooster()
    {
        // Starts the speed boost curve in game time; CheckBoostMotionBusy stays true until the
        // curve reaches its end.
        speedBoostTimestamp = GameSpeedController.globalGameTime;
        parent.fxHandler.ApplyConsumeBoosterFX();
    }

    public bool CheckBarrelRollBusy()
    {
        return barrelRollLerpT != -1;
    }

    public bool CheckBoostMotionBusy()
    {
        return speedBoostTimestamp != -1;
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        UpdateSteering(deltaGameTime);
    }

    private void UpdateSteering(float deltaGameTime)
    {
        deltaTime = deltaGameTime;
        // Debug skips input and movement entirely, but deltaTime is still cached first.
        if (ControllerState == ControlState.Debug)
        {
            return;
        }

        activeScheme.UpdateInputHandler();
        bool vectorValue;

        if(usingGrid)
        {
            // The out bool tells ApplySteering whether the scheme asks for a z dash; without it
            // ClampMovementValues zeroes z.
            ApplySteering(activeScheme.GridMovement(out vectorValue), vectorValue, false, 1, 0.5f);
        }
        else
        {
            ApplySteering(activeScheme.FreeMovement(deltaTime, out vectorValue), vectorValue, false, 1, 0.5f);
        }

    }

    private void UpdateAnimations(Vector3 steerDirection)
    {
        if(parent == null || parent.animationHandler == null)
        {
            return;
        }

        if (steerDirection.z > 0)
        {
            parent.animationHandler.ApplyForwardDash();
        }
        else if (steerDirection.z < 0)
        {
            parent.animationHandler.ApplyBackwardDash();
        }
    }

    private void SetNiceStartPos(Vector3 newSpawnPoint)
    {
        // Placing the target followMaxRange ahead makes the first chase step in
        // UpdateSteerMovement zero, so the plane does not jump at spawn.
        airplaneMoveToTarget = newSpawnPoint + new Vector3(0, 0, GlobalGameplaySettings.Values.AirplaneMovement.followMaxRange);
        airplaneMovementPos = airplaneTransform.position = newSpawnPoint;
        airplaneCollider.position = newSpawnPoint;
    }

    private Vector3 GetCurrentGridCenter()
    {
        return new Vector3(gridCenterOffset.x, gridCenterOffset.y, airplaneMovementPos.z);
    }

    /// <summary>
    /// Clamping runs before the target moves so it never steps into a wall. The agility boost is
    /// updated before steering so the multiplier is current. All offsets are computed before the
    /// final transform writes.
    /// </summary>
    private void HandleMovement(Vector3 steerDirection, bool applyZDash, bool doubleCheckHeight = false, int dashAmount = 1, float dashCooldownDuration = 0.5f)
    {
        if (!playerCanMove)
        {
            return;
        }

        int maxClampY = MaxY;

        // vertical double check
        if (airplaneMoveToTarget.y + unitSize * steerDirection.y > unitSize*maxClampY && doubleCheckHeight)
        {
            // Example: unitSize 2, MaxY 3, target y 4 and steer y 3 gives 4 + 6 = 10 > 6, so y
            // becomes (6 - 4) / 2 = 1 and the target lands on 6.
            steerDirection.y = ((unitSize * maxClampY) - airplaneMoveToTarget.y) / unitSize;
        }

        // clamp movement values
        steerDirection = ClampMovementValues(steerDirection, applyZDash);

        // update agility boost movement
        UpdateAgilityBoost();

        // update horizontal/vertical movement
        UpdateSteerMovement(steerDirection);

        // update dash movement
        UpdateDashMovement(steerDirection.z, dashAmount, dashCooldownDuration);

        // update speed boost movement
        UpdateSpeedBoost();

        // update random turbulence
        var turbulenceRotation = UpdateTurbulence();

        // update idle oscillation
        Vector3 idleOffset;
        Quaternion idleRotationOffset;
        UpdateIdleOscillation(out idleOffset, out idleRotationOffset);

        // update barrel roll
        Vector3 rollOffset;
        Quaternion rollRotationOffset;
        UpdateBarrelRol(steerDirection, out rollOffset, out rollRotationOffset);

        // update force booster motion
        Vector3 forceBoosterOffset;
        Quaternion forceBoosterRotation;
        UpdateForceBoosterMotion(out forceBoosterOffset, out forceBoosterRotation);

        // apply all transform changes
        airplaneTransform.position = airplaneMovementPos + airplaneDashOffset + airplaneSpeedBoostOffset;
        airplaneMeshTransform.position = airplaneMovementPos + airplaneDashOffset + airplaneSpeedBoostOffset + idleOffset + rollOffset + forceBoosterOffset;
        airplaneTransform.rotation = airplaneMovementRotation;
        airplaneMeshTransform.rotation = airplaneMovementRotation * turbulenceRotation * idleRotationOffset * rollRotationOffset * forceBoosterRotation;
    }

    /// <summary>
    /// A blocked side removes only the component pointing into it and keeps the opposite one. Going
    /// past the height limit or hitting a ceiling adds turbulence and drops upward motion, but only
    /// while the target's y is at or above 0. Example: target y 6 and steer y 1 gives 8 &gt; 6, so
    /// turbulence is applied and y becomes 0.
    /// </summary>
    private Vector3 ClampMovementValues(Vector3 steerDir, bool applyZDash)
    {
        if (steerDir.x != 0)
        {
            if (TestChunkColliders(Vector3.left))
            {
                steerDir.x = Mathf.Max(steerDir.x, 0);
            }

            if (TestChunkColliders(Vector3.right))
            {
                steerDir.x = Mathf.Min(steerDir.x, 0);
            }
        }

        if (steerDir.y != 0)
        {
            if (TestChunkColliders(Vector3.down))
            {
                steerDir.y = Mathf.Max(steerDir.y, 0);
            }

            int maxClampY = MaxY;
            if (airplaneMoveToTarget.y + (unitSize * steerDir.y) > unitSize * maxClampY || TestChunkColliders(Vector3.up))
            {
                if (airplaneMoveToTarget.y >= 0)
                {
                    ApplyTurbulence();
                    steerDir.y = Mathf.Min(steerDir.y, 0);
                }
            }
        }

        if (!applyZDash)
        {
            steerDir.z = 0;
        }

        return steerDir;
    }

    private bool TestChunkColliders(Vector3 direction, float distance = 2)
    {
        // Builds the mask from the chunk layer index found in Initialize.
        LayerMask lm = (LayerMask)(1 << chunkLayer);
        // Two rays of the given length start from the target's x and y, one at the plane's z and
        // one a unit ahead; both must hit, so an edge caught by only one ray does not block.
        bool rayBottom = Physics.Raycast(new Vector3(airplaneMoveToTarget.x, airplaneMoveToTarget.y, airplaneTransform.position.z), direction, distance, (int)lm);
        bool rayTop = Physics.Raycast(new Vector3(airplaneMoveToTarget.x, airplaneMoveToTarget.y, airplaneTransform.position.z + unitSize), direction, distance, (int)lm);
        return rayBottom && rayTop;
    }

    /// <summary>
    /// Moves the target, then turns the current forward toward it by at most steeringSpeed times
    /// delta radians. Banking tilts the up vector by -x times bankingMagnitude, clamped to plus or
    /// minus 45 degrees.
    /// </summary>
    private void UpdateSteerMovement(Vector3 steerDirection)
    {
        airplaneMoveToTarget.x += steerDirection.x * unitSize;
        airplaneMoveToTarget.y += steerDirection.y * unitSize;

        airplaneMoveToTarget.z += settings.forwardVelocity * deltaTime;

        Vector3 airplaneForward = airplaneMovementRotation * Vector3.forward;

        Vector3 posDiff = airplaneMoveToTarget - airplaneMovementPos;
        Vector3 forwardDir = posDiff.normalized;       
        float spreadZ = Mathf.Abs(posDiff.z);
        float rotateSpeed = deltaTime * GlobalGameplaySettings.Values.AirplaneMovement.steeringSpeed;
        Vector3 newForward = Vector3.RotateTowards(airplaneForward, forwardDir, rotateSpeed, 0);

        // rotation banking
        // clamp extremes
        float xForward = Mathf.Clamp(-newForward.x * GlobalGameplaySettings.Values.AirplaneMovement.bankingMagnitude, -45f, 45f);
        Vector3 upVector = Quaternion.Euler(0f, 0f, xForward) * Vector3.up;
        airplaneMovementRotation = Quaternion.LookRotation(newForward, upVector);

        // position diff
        airplaneMovementPos += newForward.normalized * ((spreadZ - GlobalGameplaySettings.Values.AirplaneMovement.followMaxRange) / GlobalGameplaySettings.Values.AirplaneMovement.followMaxRange) * agilityMultiplier;
    }

    /// <summary>
    /// The cooldown is timed with real time, so game speed does not change it, and only forward
    /// dashes restart it. When it runs out ResetAirplaneDash pulls the target back to zero.
    /// </summary>
    private void UpdateDashMovement(float dashValue, int dashAmount, float dashCooldown)
    {
        float currentDelta = -1;
        if (currentDelta == -1 && dashValue > 0)
        {
            dashCooldownStamp = Time.realtimeSinceStartup;
            oldDashCooldown = dashCooldown;
        }
        // start cooldown timer
        if (dashCooldownStamp != -1)
        {
            currentDelta = (Time.realtimeSinceStartup - dashCooldownStamp);
            dashCooldown = oldDashCooldown;
            if (currentDelta > dashCooldown)
            {
                dashCooldownStamp = -1;
                currentDelta = -1;
                ResetAirplaneDash();
            }
        }

        // update dash values
        if(dashValue != 0)
        {
            // Example: forwardDashAmount 2 and dashAmount 1 give targets of 2, 4, 6 after three
            // forward dashes, capped at 8; a backward dash from 0 stops at -2.
            targetDashDistance = Mathf.Clamp(targetDashDistance + dashValue * settings.forwardDashAmount * dashAmount, -settings.forwardDashAmount, settings.forwardDashAmount * 4);
            AudioManager.airplaneAudio.PlayDashSound(dashValue > 0);
        }

        // "try" dash movement
        if (currentDashDistance != targetDashDistance)
        {
            // Min and Max below stop the step from overshooting the target.
            float step = settings.forwardVelocity * settings.dashMovementSpeed * deltaTime;
            if (currentDashDistance < targetDashDistance)
            {
                currentDashDistance = Mathf.Min(currentDashDistance + step, targetDashDistance);
            }
            else
            {
                currentDashDistance = Mathf.Max(currentDashDistance - step, targetDashDistance);
            }
        }
        airplaneDashOffset = new Vector3(0f, 0, currentDashDistance);
    }

    /// <summary>
    /// Only multipliers above 1 count as a boost. The first pass after ApplyAgilityBoost stamps
    /// real time, and once the duration passes the multiplier returns to 1 and the stamp to -1.
    /// </summary>
    private void UpdateAgilityBoost()
    {
        if(agilityMultiplier <= 1f)
        {
            return;
        }

        if (agilityBoostTimestamp == -1)
        {
            agilityBoostTimestamp = Time.realtimeSinceStartup;
        }

        if (agilityBoostTimestamp != -1)
        {
            float currentDelta = (Time.realtimeSinceStartup - agilityBoostTimestamp);

            if (currentDelta > agilityBoostDuration)
            {
                agilityMultiplier = 1f;
                agilityBoostTimestamp = -1;
            }
        }
    }

    private void UpdateSpeedBoost()
    {
        // Do nothing when no speedboost is being processed
        if(speedBoostTimestamp == -1)
        {
            return;
        }
        // 0.1f = 10% used for easing t=0 to 0.1f
        float easeInPercentage = GlobalGameplaySettings.Values.SpeedBoost.SpeedBoostEaseInPercentage;
        // 0.1f = 10% used for easing t=0.9 to 1
        float easeOutPercentage = GlobalGameplaySettings.Values.SpeedBoost.SpeedBoostEaseOutPercentage;

        // calculate progression y
        float boostprogression = Mathf.Clamp01((GameSpeedController.globalGameTime - speedBoostTimestamp) / GlobalGameplaySettings.Values.SpeedBoost.SpeedBoostMotionDuration);
        // Progress above this point lies in the ease-out range; between the two ranges strength is
        // 1. Example with both percentages 0.1: progress 0.05 gives 0.5, 0.5 gives 1, and 0.95
        // gives 0.5.
        float stableIdle = (1f - easeOutPercentage) ;
        float strength = 0;
        if (boostprogression < easeInPercentage)
        {
            strength = Mathf.Clamp01(boostprogression / easeInPercentage);
        }
        else if (boostprogression > stableIdle)
        {
            float reverseCurve = (1f - boostprogression);
            strength = Mathf.Clamp01(reverseCurve / easeOutPercentage);
        }
        else
        {
            strength = 1f;
        }

        // At the end strength has fallen to 0, so the offset returns to zero on the same pass that
        // clears the timestamp.
        if(boostprogression == 1f)
        {
            speedBoostTimestamp = -1;
        }
        
        // set offset of curve
        airplaneSpeedBoostOffset = new Vector3(0, 0, GlobalGameplaySettings.Values.SpeedBoost.SpeedBoostZOffset * strength);
    }

    private Quaternion UpdateTurbulence()
    {
        // Each pass removes delta divided by turbulanceDuration, so a full maximum fades over that
        // many seconds of game time.
        turbulanceT = Mathf.Clamp(turbulanceT - deltaTime / GlobalGameplaySettings.Values.AirplaneMovement.turbulanceDuration, 0.0f, GlobalGameplaySettings.Values.AirplaneMovement.maxTurbulence);
        float banking = GlobalGameplaySettings.Values.AirplaneMovement.turbulanceBankingPower * turbulanceT;
        // New random yaw and roll each pass, each within plus or minus banking degrees; zero
        // turbulence gives the identity rotation.
        return Quaternion.Euler(0, UnityEngine.Random.Range(-banking, banking), UnityEngine.Random.Range(-banking, banking));
    }
}
