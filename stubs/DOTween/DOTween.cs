// Stand-in for DOTween (DG.Tweening, Demigiant): float tweens with eases and callback sequences, advanced by frame time.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only three of DOTween's eases exist here; Linear has no case in Tweener.apply, so its
    /// progress is used unchanged.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad
    }

    public static class DOTween
    {
        private static readonly List<Tween> live = new List<Tween>();

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return add(new Tweener(setter, startValue, endValue, duration));
        }

        public static Sequence Sequence()
        {
            return add(new Sequence());
        }

        private static T add<T>(T t) where T : Tween
        {
            live.Add(t);
            return t;
        }

        /// <summary>
        /// Tweens here move only when this is called with a frame time, while DOTween advances its
        /// tweens by itself every frame; finished or killed tweens are dropped afterwards.
        /// </summary>
        internal static void StandInAdvance(float deltaTime)
        {
            foreach (var t in live.ToArray())
            {
                if (t.active)
                {
                    t.advance(deltaTime);
                }
            }
            live.RemoveAll(t => !t.active);
        }
    }

    public abstract class Tween
    {
        internal bool active = true;
        internal float elapsed;

        internal abstract float duration { get; }

        internal void advance(float dt)
        {
            elapsed = Math.Min(elapsed + dt, duration);
            apply();
            if (active && elapsed >= duration)
            {
                active = false;
            }
        }

        internal abstract void apply();
    }

    public class Tweener : Tween
    {
        private readonly DOSetter<float> setter;
        private readonly float startValue;
        private readonly float endValue;
        private readonly float length;
        internal Ease ease = Ease.OutQuad;

        internal Tweener(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            this.setter = setter;
            this.startValue = startValue;
            this.endValue = endValue;
            length = duration;
        }

        internal override float duration => length;

        internal override void apply()
        {
            float t = length > 0f ? elapsed / length : 1f;
            switch (ease)
            {
                case Ease.InQuad:
                    t = t * t;
                    break;
                case Ease.OutQuad:
                    t = 1f - (1f - t) * (1f - t);
                    break;
            }
            setter(startValue + (endValue - startValue) * t);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        private float length;
        private int fired;

        internal override float duration => length;

        internal void insertCallback(float at, TweenCallback callback)
        {
            int i = callbacks.Count;
            while (i > 0 && callbacks[i - 1].at > at)
            {
                i--;
            }
            callbacks.Insert(i, (at, callback));
            length = Math.Max(length, at);
        }

        internal void appendInterval(float interval)
        {
            length += interval;
        }

        internal override void apply()
        {
            while (active && fired < callbacks.Count && callbacks[fired].at <= elapsed)
            {
                callbacks[fired++].callback();
            }
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete)
            {
                t.elapsed = t.duration;
                t.apply();
            }
            t.active = false;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // A Sequence's ease is ignored here, whereas DOTween eases the whole Sequence
            // timeline.
            if (t is Tweener tweener)
            {
                tweener.ease = ease;
            }
            return t;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.insertCallback(s.duration, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.appendInterval(interval);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.insertCallback(atPosition, callback);
            return s;
        }
    }
}
