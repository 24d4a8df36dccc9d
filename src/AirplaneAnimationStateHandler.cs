/*
 * Controls the airplane's legacy Animation component, playing clips and showing only the child
 * objects each clip needs. Respawn, crash and dash requests go through PerformAction, which stores
 * a sequence of clips; UpdateGameTime then starts each clip in turn once the previous one stops
 * playing. recentType, the last clip actually played, decides which dash transitions are allowed
 * from the current idle. A dash starts a real-time cooldown that later calls ApplyResetDash.
 * Initialize must run first, because it finds the Animation component and reads the bump clip's
 * length.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirplaneAnimationStateHandler
{
    private Animation animation;
    /// <summary>
    /// Child object names kept active for each clip. Every other direct child of the animation root
    /// is hidden, and a clip missing from this map leaves all children as they are.
    /// </summary>
    private Dictionary<AirplaneAnimations, string[]> activeObjectsPerClip = new Dictionary<AirplaneAnimations, string[]>() {
        { AirplaneAnimations.IdleNormal, new string[] { "PaperPlaneIdle" } },
        { AirplaneAnimations.IdleSlower, new string[] { "PaperPlaneSlower" } },
        { AirplaneAnimations.IdleFaster, new string[] { "PaperPlaneFaster" } },
        { AirplaneAnimations.Spawn, new string[] { "PaperPlaneProp", "PaperPlaneIdle" } },
        { AirplaneAnimations.Crash, new string[] { "PaperPlaneCrash", "PaperPlaneIdle", "PaperPlaneSlower", "PaperPlaneFaster" } },
        { AirplaneAnimations.BumpLeft, new string[] { "PaperPlaneIdle" } },
        { AirplaneAnimations.BumpRight, new string[] { "PaperPlaneIdle" } },
        { AirplaneAnimations.WadToNormal, new string[] { "PaperPlaneProp", "PaperPlaneIdle" } },
        { AirplaneAnimations.WadToSlower, new string[] { "PaperPlaneProp", "PaperPlaneSlower" } },
        { AirplaneAnimations.WadToFaster, new string[] { "PaperPlaneProp", "PaperPlaneFaster" } },
        { AirplaneAnimations.NormalToWad, new string[] { "PaperPlaneProp", "PaperPlaneIdle" } },
        { AirplaneAnimations.SlowerToWad, new string[] { "PaperPlaneProp", "PaperPlaneSlower" } },
        { AirplaneAnimations.FasterToWad, new string[] { "PaperPlaneProp", "PaperPlaneFaster" } }
    };

    /// <summary>
    /// Last action started through PerformAction, used to ignore the same action requested again.
    /// </summary>
    private AirplaneAnimationAction recentAction;
    /// <summary>
    /// Last clip started by PlayAnimation. The bounce crossfade does not update it.
    /// </summary>
    private AirplaneAnimations recentType;
    /// <summary>
    /// Clips of the running sequence, or null when none is running.
    /// </summary>
    private AirplaneAnimations[] animationChainClips;
    /// <summary>
    /// -1 means the sequence has been set but its first clip has not started yet.
    /// </summary>
    private int animationChainIdx = -1;

    /// <summary>
    /// Length of the BumpLeft clip, or 0 if that clip is missing.
    /// </summary>
    private float defaultBounceDuration;
    /// <summary>
    /// Real-time seconds before a dash resets, divided by the global game speed when it is checked.
    /// </summary>
    private float dashCooldownDuration = 0.65f;
    /// <summary>
    /// -1 means no dash cooldown is pending.
    /// </summary>
    private float dashCooldownTimestamp = -1;
    /// <summary>
    /// Speed multiplier applied to each clip when the sequence starts it. It returns to 1 when the
    /// sequence ends.
    /// </summary>
    private float globalAnimationSpeed = 1;

    public void Initialize(GameObject airplaneGO)
    {
        // If no Animation is found, PerformAction, PlayAnimation and GetClipDuration return early.
        animation = airplaneGO.GetComponentInChildren<Animation>();
        defaultBounceDuration = GetClipDuration(AirplaneAnimations.BumpLeft);
    }

    public void UpdateGameTime(float globalGameTime, float deltaGameTime)
    {
        // The game-time arguments are unused. Timing comes from whether clips are still playing
        // and from Time.realtimeSinceStartup.
        UpdateAnimationChain();
        UpdateDashCooldown();
    }

    public void ApplyRespawn()
    {
        // Clearing the speed and the timestamp stops an earlier dash cooldown from firing a reset
        // during the spawn.
        globalAnimationSpeed = 1;
        dashCooldownTimestamp = -1;
        PerformAction(AirplaneAnimationAction.spawn);
    }

    public void ApplyCrash()
    {
        globalAnimationSpeed = 1;
        dashCooldownTimestamp = -1;
        PerformAction(AirplaneAnimationAction.crash);
    }

    public void ApplyBounce(Vector3 reflectVector)
    {
        globalAnimationSpeed = 1;
        dashCooldownTimestamp = -1;
        // A positive x gives BumpLeft. Zero or negative x gives BumpRight.
        var type = reflectVector.x > 0 ? AirplaneAnimations.BumpLeft : AirplaneAnimations.BumpRight;
        DisableNonAnimatedChildren(type);
        // The fade takes a third of the bump clip, so a 0.6 s clip gives a 0.2 s fade. This
        // bypasses the sequence and leaves recentType and recentAction unchanged.
        this.animation.CrossFade(GetNameByType(type), defaultBounceDuration * 0.333f);
    }

    public void ApplyForwardDash()
    {
        // The speed of 2.5 makes the transition clips play faster. The timestamp starts the
        // cooldown, which later calls ApplyResetDash.
        globalAnimationSpeed = 2.5f;
        dashCooldownTimestamp = Time.realtimeSinceStartup;

        // A dash moves one step from the current idle: slower goes to normal and normal goes to
        // faster. When the plane is already faster, nothing happens.
        if (this.recentType == AirplaneAnimations.IdleSlower)
        {
            PerformAction(AirplaneAnimationAction.slowToNormal);
        }
        else if (this.recentType == AirplaneAnimations.IdleNormal)
        {
            PerformAction(AirplaneAnimationAction.normalToFast);
        }
    }

    public void ApplyBackwardDash()
    {
        globalAnimationSpeed = 2.5f;
        dashCooldownTimestamp = Time.realtimeSinceStartup;

        // This mirrors the forward dash: faster goes to normal and normal goes to slower. When the
        // plane is already slower, nothing happens.
        if (this.recentType == AirplaneAnimations.IdleFaster)
        {
            PerformAction(AirplaneAnimationAction.fastToNormal);
        }
        else if (this.recentType == AirplaneAnimations.IdleNormal)
        {
            PerformAction(AirplaneAnimationAction.normalToSlow);
        }
    }

    public void ApplyResetDash(float dashOffset = 0)
    {
        // A speed of 0.65 slows the return transition. The timestamp reset means the cooldown
        // fires only once.
        globalAnimationSpeed = 0.65f;
        dashCooldownTimestamp = -1;

        // The sign of dashOffset limits the direction of the reset: 0 or more allows faster to
        // normal, 0 or less allows slower to normal. The default of 0 allows both.
        if (dashOffset >= 0 && this.recentType == AirplaneAnimations.IdleFaster)
        {
            PerformAction(AirplaneAnimationAction.fastToNormal);
        }
        else if (dashOffset <= 0 && this.recentType == AirplaneAnimations.IdleSlower)
        {
            PerformAction(AirplaneAnimationAction.slowToNormal);
        }
    }

    private void PerformAction(AirplaneAnimationAction action)
    {
        // Requesting the same action twice in a row is ignored until a different action runs. For
        // example, a second crash does nothing after a first crash.
        if (this.animation == null || this.recentAction == action) { return; }

        switch (action)
        {
            case AirplaneAnimationAction.crash:
                StartAnimationChain(AirplaneAnimations.Crash);
                break;
            case AirplaneAnimationAction.spawn:
                StartAnimationChain(AirplaneAnimations.Spawn, AirplaneAnimations.IdleNormal);
                break;
            case AirplaneAnimationAction.normalToFast:
                // Each transition replays the source idle, passes through the wad clips, and ends
                // on the target idle, which becomes recentType.
                StartAnimationChain(AirplaneAnimations.IdleNormal, AirplaneAnimations.NormalToWad, AirplaneAnimations.WadToFaster, AirplaneAnimations.IdleFaster);
                break;
            case AirplaneAnimationAction.fastToNormal:
                StartAnimationChain(AirplaneAnimations.IdleFaster, AirplaneAnimations.FasterToWad, AirplaneAnimations.WadToNormal, AirplaneAnimations.IdleNormal);
                break;
            case AirplaneAnimationAction.normalToSlow:
                StartAnimationChain(AirplaneAnimations.IdleNormal, AirplaneAnimations.NormalToWad, AirplaneAnimations.WadToSlower, AirplaneAnimations.IdleSlower);
                break;
            case AirplaneAnimationAction.slowToNormal:
                StartAnimationChain(AirplaneAnimations.IdleSlower, AirplaneAnimations.SlowerToWad, AirplaneAnimations.WadToNormal, AirplaneAnimations.IdleNormal);
                break;
        }

        // This is reached only after a sequence was started, so the early return leaves
        // recentAction unchanged.
        this.recentAction = action;
    }

    private void UpdateAnimationChain()
    {
        if (this.animation == null || this.animationChainClips == null) { return; }

        // The sequence advances when it has just been set, or when the current clip's state is no
        // longer enabled because it finished or was stopped.
        if (this.animationChainIdx == -1 || !CheckClipPlaying(this.animationChainClips[this.animationChainIdx]))
        {
            this.animationChainIdx++;
            // After the last clip the sequence is cleared and the speed multiplier returns to 1.
            if (this.animationChainIdx >= this.animationChainClips.Length)
            {
                this.animationChainClips = null;
                this.animationChainIdx = 0;
                this.globalAnimationSpeed = 1;
            }
            else
            {
                AirplaneAnimations type = this.animationChainClips[this.animationChainIdx];
                DisableNonAnimatedChildren(type);
                // The clip speed is the game speed times the multiplier. For example, 1.2 × 2.5
                // gives 3.
                PlayAnimation(type, GameSpeedController.globalGameSpeed * this.globalAnimationSpeed);
            }
        }
    }

    private void UpdateDashCooldown()
    {
        // The cooldown shrinks with game speed: at a game speed of 2, 0.65 / 2 = 0.325 s of real
        // time must pass.
        if (this.dashCooldownTimestamp != -1 && Time.realtimeSinceStartup - this.dashCooldownTimestamp > this.dashCooldownDuration / GameSpeedController.globalGameSpeed)
        {
            Jets.Log("Cooldown");
            this.ApplyResetDash();
        }
    }

    public bool CheckClipPlaying(AirplaneAnimations type)
    {
        AnimationState animationState = this.animation[this.GetNameByType(type)];
        // A missing state counts as not playing, so the sequence skips a missing clip on the next
        // update.
        return animationState != null && animationState.enabled == true;
    }

    public string GetNameByType(AirplaneAnimations type)
    {
        // The clip name is built from the enum name. For example, IdleNormal becomes
        // "PaperPlane_IdleNormal".
        return "PaperPlane_" + type;
    }

    private float GetClipDuration(AirplaneAnimations type)
    {
        if (this.animation == null) { return 0; }
        AnimationState animationState = this.animation[this.GetNameByType(type)];
        // Returns 0 when the Animation or the named state is missing.
        return animationState == null ? 0 : animationState.clip.length;
    }

    private void StartAnimationChain(params AirplaneAnimations[] clips)
    {
        // Starting a new sequence replaces any running one. An index of -1 makes the next update
        // play the first clip.
        this.animationChainIdx = -1;
        this.animationChainClips = clips;
    }

    private void SetClipBlendMode(AnimationBlendMode blendMode, params AirplaneAnimations[] types)
    {
        if (animation == null) { return; }
        foreach(AirplaneAnimations type in types)
        {
            var state = animation[GetNameByType(type)];
            if (state != null)
            {
                state.blendMode = blendMode;
            }
        }
    }

    private void PlayAnimation(AirplaneAnimations type, float speed = 1)
    {
        if (this.animation == null) { return; }
        var stateName = this.GetNameByType(type);
        AnimationState animationState = this.animation[stateName];
        if (animationState != null)
        {
            // The speed must be set before Play so the clip starts at that rate.
            animationState.speed = speed;
        }
        // StopAll stops other clips, so only one clip plays at a time, which is what the sequence
        // check expects.
        this.animation.Play(stateName, PlayMode.StopAll);
        this.recentType = type;
    }

    private void DisableNonAnimatedChildren(AirplaneAnimations type)
    {
        if(this.activeObjectsPerClip.ContainsKey(type))
        {
            // Only direct children of the animation's transform are hidden. Names not found under
            // the root are skipped.
            var root = this.animation.transform;

            foreach (Transform child in root)
            {
                child.gameObject.SetActive(false);
            }

            foreach (var childName in this.activeObjectsPerClip[type])
            {
                var child = root.Find(childName);

                if (child != null)
                {
                    child.gameObject.SetActive(true);
                }
            }
        }
    }
}
