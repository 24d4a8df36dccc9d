// Stands in for DOTween's shortcuts on engine objects (fades, moves, scales, rotations, punches and shakes).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.alpha;
                return e => target.alpha = from + (endValue - from) * e;
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.color.a;
                return e => target.color = WithAlpha(target.color, from + (endValue - from) * e);
            });
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.color.a;
                return e => target.color = WithAlpha(target.color, from + (endValue - from) * e);
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                return e => target.anchoredPosition = from + e * (endValue - from);
            });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector2 from = target.sizeDelta;
                return e => target.sizeDelta = from + e * (endValue - from);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return e => target.localScale = from + (endValue - from) * e;
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localEulerAngles;
                return e => target.localEulerAngles = from + (endValue - from) * e;
            });
        }

        // Swings vibrato times away from the start scale and back, dying out; elasticity (0..1) sizes the swing below the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return e =>
                {
                    // A smooth sine swing that shrinks as e grows (vibrato 10, e = 0.05: sin(π/2)
                    // × 0.95 = 0.95 of punch), where DOTween moves in straight lines between
                    // computed punch points.
                    float swing = (float)Math.Sin(e * vibrato * Math.PI) * (1 - e);
                    target.localScale = from + punch * (swing < 0 ? swing * elasticity : swing);
                };
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping)
        {
            return Shake(target, duration, strength, vibrato, randomness, () => target.localPosition, value =>
                target.localPosition = snapping ? new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z)) : value);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            return Shake(target, duration, strength, vibrato, randomness, () => target.localEulerAngles, value => target.localEulerAngles = value);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            return Shake(target, duration, strength, vibrato, randomness, () => target.localScale, value => target.localScale = value);
        }

        // vibrato jumps around the start value, each one about opposite to the last, turned by up to randomness degrees;
        // the size of the jumps dies out to nothing at the end.
        static Tweener Shake(Transform target, float duration, float strength, int vibrato, float randomness, Func<Vector3> get, Action<Vector3> set)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = get();
                int shakes = Math.Max(1, vibrato);
                int shown = -1;
                Vector3 direction = RandomDirection();
                return e =>
                {
                    // The transform jumps to each new point and holds it for its slice of the
                    // tween (a tenth of it for vibrato 10), where DOTween moves in straight lines
                    // from one shake point to the next.
                    int shake = Math.Min(shakes - 1, (int)(e * shakes));
                    if (shake != shown)
                    {
                        direction = Vector3.Slerp(-direction, RandomDirection(), randomness / 180f).normalized;
                        shown = shake;
                    }
                    set(from + direction * (strength * (1 - e)));
                };
            }).SetEase(Ease.Linear);
        }

        static Vector3 RandomDirection()
        {
            return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
        }

        static Color WithAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        static Tweener Make(object target, float duration, Func<Action<float>> startup)
        {
            return DOTween.Add(new Tweener(target, duration, startup));
        }
    }
}
