/*
 * Plays idle, special-idle and one-off animations on the legacy Animation component. Awake
 * registers the configured clips under their names and starts the first idle. Update counts a
 * shared timer down and, at zero, cross-fades to a random special idle and queues the current idle
 * behind it. PlayAnimation, and the coroutine it may start, reset that same timer from the
 * requested animation's length or duration plus the interval.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class EventAnimation
{
    public string AnimationKey;
    public AnimationClip AnimationClip;
}

public class AnimationController : MonoBehaviour
{
	[System.Serializable]
    class AnimationData
    {

        public AnimationClip Clip;
        public float Speed = 1;
        public float RandomSpeedOffset;
        public float StartTime;
        public float RandomStartTimeOffset;
        /// <summary>
        /// Applied to the clip's AnimationState once, at registration in AddAnimationClip.
        /// </summary>
        public WrapMode WarpMode = WrapMode.Once;
    }
    public bool SpecialIdleAnimationsEnabled = true;
    [SerializeField]
    List<AnimationData> idleAnimations = new List<AnimationData> ();
    [SerializeField]
    List<AnimationData> specialIdleAnimations = new List<AnimationData> ();
    [SerializeField]
    float interval = 2;
    [SerializeField]
    float randomIntervalOffset = 1f;

    /// <summary>
    /// Countdown in seconds to the next special idle, written by Awake, Update, PlayAnimation and
    /// the coroutine alike.
    /// </summary>
    float timeTillNextSpecialIdleAnimation;

    AnimationData currentIdleAnimation;

    /// <summary>
    /// Holds each clip's wrap mode from before its first looped play. It is recorded only once, so
    /// repeated looped plays cannot overwrite it with Loop.
    /// </summary>
    Dictionary<AnimationClip, WrapMode> originalWrapModes = new Dictionary<AnimationClip, WrapMode> ();

    public void SetIdle(string animationClipName)
    {
        // Skips the cross-fade when the requested clip is already the idle.
        if(currentIdleAnimation != null && currentIdleAnimation.Clip.name == animationClipName)
        {
            return;
        }

        // Only clips listed in idleAnimations can become the idle; other names fall through to the
        // error.
        foreach (var idleAnimation in idleAnimations)
        {
            if (animationClipName != idleAnimation.Clip.name)
            {
                continue;
            }

            this.currentIdleAnimation = idleAnimation;

            animation.CrossFade(this.currentIdleAnimation.Clip.name);
            return;
        }

        Jets.LogError("Trying to set idle animations but given animationClipName '" + animationClipName + "' was not found");
    }

    /// <summary>
    /// Plays a animation. After it played an idle animation will start playing.
    /// Use duration if you want a resting state after the animation including "hmm-duration"
    /// </summary>
    /// <param name="animationKey"></param>
    public void PlayAnimation(string animationKey, float duration = 0)
    {
        if (animation[animationKey] == null)
        {
            Jets.LogError("Trying to play animation '" + animationKey + "' but it does not exist!");
            return;
        }

        animation.CrossFade(animationKey);

        if (duration > 0)
        {
            // The loop mode is set on the clip itself; a later play of the same clip without a
            // duration restores the clip's previous mode.
            var clip = animation[animationKey].clip;
            if (!originalWrapModes.ContainsKey(clip))
            {
                // Only the first looped play records the mode, keeping the pre-loop value.
                originalWrapModes[clip] = clip.wrapMode;
            }
            clip.wrapMode = WrapMode.Loop;
            // With duration 3, interval 2 and offset 1, the next special idle comes 4 to 6 seconds
            // later.
            timeTillNextSpecialIdleAnimation = duration + interval + Random.Range (-randomIntervalOffset, randomIntervalOffset);
            StartCoroutine(StopCurrentAnimationAfterDuration(duration));
        }
        else
        {
            var clip = animation[animationKey].clip;
            WrapMode originalWrapMode;
            if (originalWrapModes.TryGetValue(clip, out originalWrapMode))
            {
                clip.wrapMode = originalWrapMode;
            }

            if (currentIdleAnimation != null)
            {
                // Queued rather than cross-faded, so the idle starts only after the requested clip
                // finishes.
                animation.CrossFadeQueued(currentIdleAnimation.Clip.name);
            }

            timeTillNextSpecialIdleAnimation = animation[animationKey].length + interval + Random.Range (-randomIntervalOffset, randomIntervalOffset);
        }

    }

    void Awake()
    {
        foreach (var idleAnimation in idleAnimations)
        {
            AddAnimationClip(idleAnimation);
        }

        foreach (var specialIdleAnimation in specialIdleAnimations)
        {
            AddAnimationClip(specialIdleAnimation);
        }

        if(idleAnimations.Count > 0)
        {
            currentIdleAnimation = idleAnimations[0];

            // Only a warning; the idle still plays, even at speed zero.
            if (currentIdleAnimation.Speed == 0)
            {
                Jets.LogWarning("Awaking AnimationController with Idle '" + currentIdleAnimation.Clip.name + "', but speed is set to '" + currentIdleAnimation.Speed + "'");
            }
            animation.Play(currentIdleAnimation.Clip.name);
        }

        // With interval 2 and offset 1, the first special idle comes after 1 to 3 seconds.
        timeTillNextSpecialIdleAnimation = interval + Random.Range (-randomIntervalOffset, randomIntervalOffset);
    }

    void Update()
    {
        if (specialIdleAnimations.Count == 0)
        {
            return;
        }

        if(!SpecialIdleAnimationsEnabled)
        {
            return;
        }

        timeTillNextSpecialIdleAnimation -= Time.deltaTime;

        if (timeTillNextSpecialIdleAnimation <= 0)
        {
            string specialIdle = GetRandomSpecialAnimation().Clip.name;
            // The special clip's length is added so the countdown starts after it ends: a 3-second
            // clip with interval 2 and offset 1 gives 4 to 6 seconds.
            timeTillNextSpecialIdleAnimation = interval + Random.Range(-randomIntervalOffset, randomIntervalOffset) + animation[specialIdle].length;
            animation.CrossFade(specialIdle);

            if (currentIdleAnimation != null)
            {
                animation.CrossFadeQueued(currentIdleAnimation.Clip.name);
            }
        }
    }

    IEnumerator StopCurrentAnimationAfterDuration(float duration)
    {
        float timeSinceStart = 0;

        // Sums frame deltas, so the wait follows Time.timeScale.
        while(timeSinceStart < duration)
        {
            timeSinceStart += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (currentIdleAnimation != null)
        {
            animation.CrossFade(currentIdleAnimation.Clip.name);
        }

        // Restarts the countdown from now, replacing the value PlayAnimation set.
        timeTillNextSpecialIdleAnimation = interval + Random.Range (-randomIntervalOffset, randomIntervalOffset);
    }

    void AddAnimationClip(AnimationData animationData)
    {
        var animationClipName = animationData.Clip.name;
        animation.AddClip(animationData.Clip, animationClipName);

        // Set random variables
        animation[animationClipName].speed = animationData.Speed + Random.Range (-animationData.RandomSpeedOffset, animationData.RandomSpeedOffset);
        animation[animationClipName].time = animationData.StartTime + Random.Range (-animationData.RandomStartTimeOffset, animationData.RandomStartTimeOffset);
        animation[animationClipName].wrapMode = animationData.WarpMode;
    }

    AnimationData GetRandomSpecialAnimation()
    {
        if (specialIdleAnimations.Count == 0)
        {
            return null;
        }

        // The integer overload of Random.Range excludes its maximum, so the index runs from 0 to
        // Count - 1. Update checks for an empty list before calling this.
        return specialIdleAnimations[Mathf.FloorToInt (Random.Range (0, specialIdleAnimations.Count))];
    }
}
