// Stand-in for DOTween's entry point (DG.Tweening.DOTween) and its tween manager: the live tweens,
// advanced once per frame from UnityEngine.UnityLoop.Updating.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(null, duration, () => from = getter(), p => setter(from + (endValue - from) * p));
        }

        /// <summary>Kills every live tween; with complete, first brings each to its end (its OnComplete fires, sequence callbacks do not).</summary>
        public static int KillAll(bool complete)
        {
            int n = 0;
            if (complete)
                foreach (var t in TweenManager.Live()) { if (t.active) { t.CompleteNow(false); n++; } }
            foreach (var t in TweenManager.Live()) { if (t.active) { t.Deactivate(); n++; } }
            return n;
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> live = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; UnityLoop.Updating += Update; }
            live.Add(t);
        }

        internal static void Remove(Tween t) => live.Remove(t);

        internal static List<Tween> Live() { live.RemoveAll(t => !t.active); return new List<Tween>(live); }

        static void Update(float dt)
        {
            foreach (var t in Live())
            {
                try { t.Advance(dt); }
                catch (Exception e) { Debug.LogException(e); t.Deactivate(); }
            }
            live.RemoveAll(t => !t.active);
        }

        /// <summary>Runs a tween callback; an exception is logged and the loop goes on.</summary>
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // The app imports this namespace without using its option types.
    internal static class OptionsNamespace { }
}
