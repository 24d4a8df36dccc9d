// Stands in for DOTween (Demigiant): the tween manager, its enums and delegates; tweens move over the frames of game time.
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // DOTween's numbering, so that serialized values keep their meaning.
    public enum Ease { Linear = 1, InOutSine = 4, OutQuad = 6, InCubic = 8, OutCirc = 21, InBack = 26, OutBack = 27 }

    public enum LogBehaviour { ErrorsOnly = 2 }

    // Rotates through the whole angle given, full turns included.
    public enum RotateMode { FastBeyond360 = 1 }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        // Tweens are always recycled-free and safe (a destroyed target ends its tween); nothing is logged.
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            PluginRunner.Ensure();
        }

        // Kills, without completing them, the tweens whose target is this very object.
        public static int Kill(object targetOrId)
        {
            int killed = 0;
            foreach (Tween tween in tweens)
            {
                if (ReferenceEquals(tween.target, targetOrId) && !tween.killed)
                {
                    tween.killed = true;
                    killed++;
                }
            }
            return killed;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new Tweener(null, duration, () =>
            {
                int from = getter();
                return e => setter((int)System.Math.Round(from + (endValue - from) * e));
            }));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(null, duration, () => e => setter(startValue + (endValue - startValue) * e)));
        }

        internal static Tweener Add(Tweener tween)
        {
            PluginRunner.Ensure();
            tweens.Add(tween);
            return tween;
        }

        // Advances every tween by one frame; those added meanwhile start on the next one.
        internal static void Step(float deltaTime)
        {
            int count = tweens.Count;
            List<Tween> ended = new List<Tween>();
            for (int i = 0; i < count; i++)
            {
                if (!tweens[i].Step(deltaTime))
                {
                    ended.Add(tweens[i]);
                }
            }
            tweens.RemoveAll(ended.Contains);
        }

        internal static void Clear()
        {
            tweens.Clear();
        }
    }
}
