// Stand-in for DOTween (DG.Tweening): a small working replacement written from the game's calls,
// not DOTween's source. This file: the DOTween entry points, enums, delegates and the hidden runner.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, OutQuad, InOutQuad, OutBack }

    /// <summary>
    /// Only Normal and Fixed exist here; DOTween also has Late and Manual.
    /// </summary>
    public enum UpdateType { Normal, Fixed }

    public enum AxisConstraint { None = 0, X = 2, Y = 4 }

    /// <summary>
    /// DOTween also has FastBeyond360 and WorldAxisAdd, which are missing here.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a * (1 - t) + b * t));
        }

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, t) => a * (1 - t) + b * t));
        }

        // Only the alpha channel moves; the other channels are read back from the getter on every step.
        public static TweenerCore<Color> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<Color>(getter, setter, new Color(0, 0, 0, endValue), duration, (a, b, t) =>
            {
                Color c = getter();
                c.a = a.a * (1 - t) + b.a * t;
                return c;
            }));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            if (targetOrId == null) return 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || !(ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }

        public static int CompleteAll()
        {
            return KillAll(true);
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                runner = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        // Advances the top-level tweens of one update type; tweens created meanwhile start next step.
        internal static void Step(UpdateType type)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || t.updateType != type) continue;
                float dt = type == UpdateType.Fixed ? Time.fixedDeltaTime
                    : t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    t.Advance(dt);
                }
                catch (System.Exception e)
                {
                    // Like DOTween's safe mode: a failing tween is reported and dropped, the others go on.
                    Debug.Log("DOTween: a tween failed and was killed: " + e);
                    t.killed = true;
                    Remove(t);
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // The hidden object that drives every tween (created by DOTween on first use).
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(UpdateType.Normal);
        }

        void FixedUpdate()
        {
            DOTween.Step(UpdateType.Fixed);
        }
    }
}
