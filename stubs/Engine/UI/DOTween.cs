// Stand-in for the DOTween plug-in (DG.Tweening): sequences, Graphic.DOFade and DOKill; the plug-in is not available here.
// Tweens advance on EngineLoop.Ticking (linear ease) and are dropped on EngineLoop.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal float duration;
        internal float elapsed;
        internal bool completed;
        internal bool killed;

        // Moves the tween to time t (from its start); completes it once t reaches its duration.
        internal void Goto(float t)
        {
            if (completed || killed) return;
            elapsed = Math.Min(t, duration);
            Apply();
            if (killed || elapsed < duration) return;
            completed = true;
            if (onComplete != null) onComplete();
        }

        internal abstract void Apply();
    }

    public class Tweener : Tween
    {
        internal readonly UnityEngine.Object target;
        private readonly Func<float> getter;
        private readonly Action<float> setter;
        private readonly float endValue;
        private float startValue;
        private bool started;

        internal Tweener(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            DOTween.Add(this);
        }

        // A destroyed target kills the tween silently.
        internal override void Apply()
        {
            if (!target)
            {
                killed = true;
                return;
            }
            if (!started)
            {
                startValue = getter();
                started = true;
            }
            // Unlike DOTween, whose default ease is OutQuad, this is linear, so halfway through a
            // fade from 1 to 0 the alpha is 0.5 here but 0.25 in DOTween.
            setter(duration > 0 ? startValue + (endValue - startValue) * elapsed / duration : endValue);
        }
    }

    public class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
        private float lastInsertTime;

        internal Sequence()
        {
            DOTween.Add(this);
        }

        // Runs t alongside the previously added tween or interval.
        public Sequence Join(Tween t)
        {
            Insert(lastInsertTime, t);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
            return this;
        }

        private void Insert(float atTime, Tween t)
        {
            DOTween.Remove(t);
            children.Add(new KeyValuePair<float, Tween>(atTime, t));
            duration = Math.Max(duration, atTime + t.duration);
        }

        internal override void Apply()
        {
            foreach (var child in children)
                if (elapsed >= child.Key) child.Value.Goto(elapsed - child.Key);
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Ticking += Update;
            EngineLoop.Resetting += tweens.Clear;
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween t) { tweens.Add(t); }
        internal static void Remove(Tween t) { tweens.Remove(t); }

        // Kills the running tweens of target, without their completion; returns how many.
        internal static int Kill(UnityEngine.Object target)
        {
            List<Tween> found = tweens.FindAll(t => t is Tweener && ((Tweener)t).target == target);
            foreach (Tween t in found) t.killed = true;
            tweens.RemoveAll(found.Contains);
            return found.Count;
        }

        private static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                t.Goto(t.elapsed + deltaTime);
                if (t.completed || t.killed) tweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's DOKill takes an optional complete flag; this one has none and only kills,
        /// without completing.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }
    }
}
