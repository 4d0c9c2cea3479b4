// Stand-in for DOTween (DG.Tweening): a small working replacement written from the game's calls,
// not DOTween's source. This file: tweens, sequences and the chained settings.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens here have no delay, loops or auto-kill switch, and no OnKill or OnUpdate callbacks,
    /// unlike DOTween, which offers SetDelay, SetLoops, SetAutoKill, OnKill and OnUpdate.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease;
        internal UpdateType updateType = UpdateType.Normal;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool killed;

        internal Tween(Ease defaultEase)
        {
            ease = defaultEase;
        }

        // Captures start values (called once, on the first update).
        internal virtual void Startup() { }

        // Puts the tween in its state at the given time (0..duration).
        internal abstract void Apply(float time);

        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            Apply(time);
        }

        internal void Advance(float dt)
        {
            if (killed) return;
            elapsed += dt;
            if (elapsed >= duration) Complete();
            else Goto(elapsed);
        }

        // Jumps to the end, then drops the tween and calls OnComplete.
        internal void Complete()
        {
            if (killed) return;
            elapsed = duration;
            Goto(duration);
            if (killed) return; // a callback fired on the way killed it
            killed = true;
            DOTween.Remove(this);
            if (onComplete != null) onComplete();
        }

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete) Complete();
            killed = true;
            DOTween.Remove(this);
        }

        /// <summary>
        /// Only six eases are computed here, while DOTween's Ease enum has many more, such as the
        /// elastic and bounce families.
        /// </summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    float u = t - 1;
                    return 1 + (s + 1) * u * u * u + s * u * u;
                default: return 1 - (1 - t) * (1 - t); // OutQuad
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad) { }

        internal override void Apply(float time)
        {
            ApplyProgress(Evaluate(ease, duration > 0 ? time / duration : 1));
        }

        internal abstract void ApplyProgress(float t);
    }

    /// <summary>
    /// This Sequence can only append. DOTween's Sequence also offers Join, Insert, Prepend and
    /// InsertCallback.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Entry> entries = new List<Entry>();

        internal Sequence() : base(Ease.Linear) { }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t); // from now on driven by this sequence only
            entries.Add(new Entry { at = duration, tween = t });
            duration += t.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            entries.Add(new Entry { at = duration, callback = callback });
            return this;
        }

        internal override void Apply(float time)
        {
            float local = time >= duration ? duration : Evaluate(ease, duration > 0 ? time / duration : 1) * duration;
            foreach (Entry e in entries.ToArray())
            {
                if (killed) return;
                if (e.done || local < e.at) continue;
                if (e.callback != null)
                {
                    e.done = true;
                    e.callback();
                }
                else if (local - e.at >= e.tween.duration)
                {
                    e.done = true;
                    e.tween.Complete();
                }
                else
                {
                    e.tween.Goto(local - e.at);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
        {
            t.updateType = updateType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.updateType = UpdateType.Normal;
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        // Only the constrained axis moves; the other one is read back from the getter on every step.
        public static TweenerCore<Vector2> SetOptions(this TweenerCore<Vector2> t, AxisConstraint axisConstraint, bool snapping)
        {
            DOGetter<Vector2> getter = t.getter;
            DOSetter<Vector2> setter = t.setter;
            t.setter = v =>
            {
                if (snapping)
                {
                    v.x = (float)System.Math.Round(v.x);
                    v.y = (float)System.Math.Round(v.y);
                }
                if (axisConstraint == AxisConstraint.X) v.y = getter().y;
                else if (axisConstraint == AxisConstraint.Y) v.x = getter().x;
                setter(v);
            };
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    // A tween of one value of type T, through a getter/setter pair.
    public class TweenerCore<T> : Tweener
    {
        internal DOGetter<T> getter;
        internal DOSetter<T> setter;
        internal T startValue;
        internal T endValue;
        readonly System.Func<T, T, float, T> lerp;
        readonly System.Func<T, T> endFromStart;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            System.Func<T, T, float, T> lerp, System.Func<T, T> endFromStart = null)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.endFromStart = endFromStart;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (endFromStart != null) endValue = endFromStart(startValue);
        }

        // t == 1 gives the exact end value (the lerps use a*(1-t) + b*t).
        internal override void ApplyProgress(float t)
        {
            setter(lerp(startValue, endValue, t));
        }
    }
}
