// Stands in for DOTween's Tween and Tweener, and the settings chained on them (SetEase, SetDelay, SetTarget, OnComplete).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        const float Overshoot = 1.70158f;

        internal object target;
        internal bool killed;
        internal bool complete;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal float delay;
        internal TweenCallback onComplete;
        readonly float duration;
        readonly Func<Action<float>> startup;
        Action<float> apply;
        float elapsed;

        // startup reads the start value when the tween starts (after its delay) and returns what sets the eased value.
        internal Tween(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        public bool IsPlaying()
        {
            return !killed && !complete;
        }

        // One frame; false once the tween has ended (completed, killed, or its target destroyed).
        internal bool Step(float deltaTime)
        {
            UnityEngine.Object engineTarget = target as UnityEngine.Object;
            if (killed || (!ReferenceEquals(engineTarget, null) && engineTarget == null))
            {
                killed = true;
                return false;
            }
            if (delay > 0)
            {
                delay -= deltaTime;
                if (delay > 0)
                {
                    return true;
                }
                deltaTime = -delay;
            }
            if (apply == null)
            {
                apply = startup();
            }
            elapsed += deltaTime;
            float t = duration > 0 ? Math.Min(1f, elapsed / duration) : 1f;
            apply(Evaluate(t));
            if (t < 1f)
            {
                return true;
            }
            complete = true;
            if (onComplete != null)
            {
                onComplete();
            }
            return false;
        }

        float Evaluate(float t)
        {
            // The engine's AnimationCurve holds no keys to evaluate: a curve eases linearly.
            if (curve != null)
            {
                return t;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return (float)(0.5 - 0.5 * Math.Cos(Math.PI * t));
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InBack:
                    return t * t * ((Overshoot + 1) * t - Overshoot);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((Overshoot + 1) * t + Overshoot) + 1;
                default:
                    return t * (2 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration, startup)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            tween.curve = null;
            return tween;
        }

        public static T SetEase<T>(this T tween, AnimationCurve animCurve) where T : Tween
        {
            tween.curve = animCurve;
            return tween;
        }

        public static T SetTarget<T>(this T tween, object target) where T : Tween
        {
            tween.target = target;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        // Attached to a tween that has already completed, the callback runs on the next frame.
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            // DOTween ignores any setting made on a tween that is no longer active, so there a
            // callback attached after an auto-killed completion never runs; this stub queues it
            // for the next frame instead.
            if (tween.complete && action != null)
            {
                PluginRunner.NextFrame(() => action());
            }
            return tween;
        }
    }
}
