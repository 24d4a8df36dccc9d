/*
 * Plays every legacy Animation under this object when a matching event fires. Init collects the
 * Animation components in the children and rewinds each one to its first frame, so the object
 * holds its start pose until the event. HandleEvent then plays every clip of each Animation at the
 * current global game speed.
 */
using UnityEngine;
using System;

public class AnimationEventListener : EventListener
{
    Animation[] animations;

    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        base.Init(type, customParam);

        this.animations = GetComponentsInChildren<Animation>();
        this.AnimationsReset();
    }

    private void AnimationsReset()
    {
        if (this.animations == null || this.animations.Length == 0)         
            return;

        foreach (Animation ani in this.animations)
            this.ResetAnimation(ani);
    }

    protected override void HandleEvent()
    {
        if (this.animations == null || this.animations.Length == 0)
            return;

        foreach (Animation ani in this.animations)
            this.PlayAnimation(ani);
    }

    private void PlayAnimation(Animation ani)
    {
        if (ani == null)
            return;

        // Clips are started by name one after another, and Play stops other clips in the same
        // layer, so with several clips on one layer the last one is the one that keeps playing.
        foreach (AnimationState state in ani)
        {
            state.speed = GameSpeedController.globalGameSpeed;
            ani.Play(state.name);
        }
    }

    private void ResetAnimation(Animation ani)
    {
        //crime but for editor preview, 
        this.animations = GetComponentsInChildren<Animation>();
        
        if (ani == null)
            return;

        ani.Stop();

        // Enabling the state at full weight and time 0, sampling, and then disabling it poses the
        // object at the clip's first frame without leaving the clip running.
        foreach (AnimationState state in ani)
        {
            state.enabled = true;
            state.weight = 1.0f;
            state.normalizedTime = 0;
            ani.Sample();
            state.enabled = false;
        }
    }
}
