// Stand-in for DOTween's tween types (DG.Tweening.Tween, Tweener, Sequence, TweenCallback, Ease):
// tweens advance with the frame loop, sequences lay out their nested tweens and callbacks on a timeline.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This holds only some of DOTween's eases, and DOTween's enum starts with Unset, so the
    /// numeric values of these members differ from DOTween's.
    /// </summary>
    public enum Ease { Linear, InCubic, OutQuad, OutCubic, InOutCubic, OutQuart, OutQuint, OutExpo, InOutExpo, OutCirc, OutElastic, OutBounce }

    public abstract class Tween
    {
        internal bool active = true;       // false once killed (or completed, as auto-kill does)
        internal bool playing = true;      // autoplay
        internal bool locked;              // started, or nested: no more timeline changes
        internal Sequence parent;
        internal Ease ease;
        internal float delay;
        internal float elapsed;            // top level: time since start, delay included
        internal TweenCallback onComplete;
        bool ended;                        // nested: its end (and OnComplete) has been reached

        internal abstract float duration { get; }

        /// <summary>Kills this tween and whatever it holds.</summary>
        internal virtual void Deactivate() { active = false; playing = false; }

        /// <summary>Moves to a position (delay excluded, not eased) of this tween's own timeline. False if the tween failed (target gone).</summary>
        internal abstract bool GotoPosition(float position, bool withCallbacks);

        /// <summary>Brings a nested tween to a position of its slot in the parent; true once it has reached its end.</summary>
        internal bool GotoLocal(float local, bool withCallbacks, out bool failed)
        {
            failed = false;
            float pos = local - delay;
            if (pos < 0) return false;
            bool end = pos >= duration;
            if (!GotoPosition(end ? duration : pos, withCallbacks)) { failed = true; return false; }
            if (end) { if (!ended) { ended = true; TweenManager.Invoke(onComplete); } return true; }
            return false;
        }

        /// <summary>One frame of a top-level tween.</summary>
        internal void Advance(float dt)
        {
            if (!active || !playing) return;
            locked = true;
            elapsed += dt;
            float pos = elapsed - delay;
            if (pos < 0) return;
            if (pos >= duration) { CompleteNow(true); return; }
            if (!GotoPosition(pos, true)) Deactivate();
        }

        internal void CompleteNow(bool withCallbacks)
        {
            if (!active || parent != null) return;
            locked = true;
            bool ok = GotoPosition(duration, withCallbacks);
            if (!active) return;   // a callback on the way completed or killed it: its OnComplete has fired once already
            Deactivate();
            if (ok) TweenManager.Invoke(onComplete);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.InCubic: return t * t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.OutQuint: return 1 - (float)Math.Pow(1 - t, 5);
                case Ease.OutExpo: return 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return n * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d; return n * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    /// <summary>A tween of one value: captures its start when it starts, sets its target's value each frame.</summary>
    public class Tweener : Tween
    {
        internal readonly UnityEngine.Object target;   // null for DOTween.To
        readonly float length;
        readonly Action start;                 // captures the start value
        readonly Action<float> apply;          // sets the value at an eased progress
        bool started;

        internal Tweener(UnityEngine.Object target, float duration, Action start, Action<float> apply)
        {
            this.target = target;
            length = Mathf.Max(0f, duration);
            this.start = start;
            this.apply = apply;
            ease = Ease.OutQuad;
            TweenManager.Add(this);
        }

        internal override float duration => length;

        internal override bool GotoPosition(float position, bool withCallbacks)
        {
            // Safe mode: a destroyed target kills the tween silently.
            if (!ReferenceEquals(target, null) && target == null) return false;
            try
            {
                if (!started) { started = true; start(); }
                apply(position >= length ? 1f : Evaluate(ease, position / length));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target or setter failed, the tween is killed: " + e.Message);
                return false;
            }
        }
    }

    /// <summary>A timeline of nested tweens and callbacks.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item { public float at, span; public Tween tween; public TweenCallback callback; public bool done; public int order; }
        readonly List<Item> items = new List<Item>();
        float length;
        internal float lastInsertTime;

        internal Sequence() { ease = Ease.Linear; TweenManager.Add(this); }

        internal override float duration => length;

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var i in items) i.tween?.Deactivate();
        }

        internal bool Add(float at, Tween t, TweenCallback callback)
        {
            var item = new Item { at = at, tween = t, callback = callback, order = items.Count };
            if (t != null)
            {
                TweenManager.Remove(t);
                t.parent = this;
                t.locked = true;
                item.span = t.delay + t.duration;
            }
            items.Add(item);
            length = Mathf.Max(length, at + item.span);
            return true;
        }

        internal void AddInterval(float interval) { length += interval; }

        internal void Prepend(float interval)
        {
            foreach (var i in items) i.at += interval;
            length += interval;
        }

        internal override bool GotoPosition(float position, bool withCallbacks)
        {
            bool atEnd = length <= 0 || position >= length;
            float p = atEnd ? length : Evaluate(ease, position / length) * length;
            foreach (var item in items.OrderBy(i => i.at).ThenBy(i => i.order).ToList())
            {
                if (item.done || p < item.at) continue;
                if (item.tween == null)
                {
                    item.done = true;
                    if (withCallbacks) TweenManager.Invoke(item.callback);
                    continue;
                }
                item.done = item.tween.GotoLocal(atEnd ? item.span : Mathf.Min(p - item.at, item.span), withCallbacks, out bool failed);
                if (failed)
                {
                    // As DOTween's safe mode: the failed tween leaves the sequence, the rest goes on,
                    // unless it was all the sequence held.
                    item.tween.Deactivate();
                    items.Remove(item);
                    if (items.Count == 0 && onComplete == null) return false;
                }
            }
            return true;
        }
    }
}
