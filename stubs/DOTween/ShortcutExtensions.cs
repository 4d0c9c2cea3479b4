// Stand-in for DOTween (DG.Tweening): a small working replacement written from the game's calls,
// not DOTween's source. This file: the shortcut extension methods the game uses; each sets its target.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a * (1 - t) + b * t;
        }

        static float Lerp(float a, float b, float t)
        {
            return a * (1 - t) + b * t;
        }

        // Signed shortest difference from angle a to angle b, in degrees.
        static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }

        static T Targeted<T>(T tween, object target) where T : Tween
        {
            tween.target = target;
            return DOTween.Add(tween);
        }

        // Moves (with the ease) from the start position to endValue, with numJumps arcs of height jumpPower.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // Builds one Tweener with sine-shaped arcs; DOTween's DOJump returns a Sequence
            // instead.
            return Targeted(new TweenerCore<Vector3>(() => target.position, v => target.position = v, endValue, duration,
                (a, b, t) => t >= 1 ? b
                    : Lerp(a, b, t) + new Vector3(0, jumpPower * Mathf.Abs(Mathf.Sin(t * Mathf.PI * numJumps)), 0)), target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Targeted(new TweenerCore<Vector3>(() => target.localPosition, v => target.localPosition = v,
                endValue, duration, Lerp), target);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return Targeted(new TweenerCore<float>(() => target.localPosition.z, z =>
            {
                Vector3 p = target.localPosition;
                p.z = z;
                target.localPosition = p;
            }, endValue, duration, Lerp), target);
        }

        // Fast: to the given local euler angles by the shortest way on each axis; LocalAxisAdd: by the given angles.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Targeted(new TweenerCore<Vector3>(() => target.localEulerAngles, v => target.localEulerAngles = v,
                endValue, duration, Lerp, start => mode == RotateMode.LocalAxisAdd
                    ? start + endValue
                    : new Vector3(start.x + DeltaAngle(start.x, endValue.x), start.y + DeltaAngle(start.y, endValue.y),
                        start.z + DeltaAngle(start.z, endValue.z))), target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Targeted(new TweenerCore<Vector3>(() => target.localScale, v => target.localScale = v,
                endValue, duration, Lerp), target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Targeted(new TweenerCore<float>(() => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, endValue, duration, Lerp), target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            var tween = DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
            tween.target = target;
            return tween;
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            var tween = DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
            tween.target = target;
            return tween;
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Targeted(new TweenerCore<float>(() => target.volume, v => target.volume = v,
                Mathf.Clamp01(endValue), duration, Lerp), target);
        }

        // Kills the tweens whose target is this AudioSource; returns how many.
        public static int DOKill(this AudioSource target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
