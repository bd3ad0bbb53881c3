// Stand-in for DOTween's settings and control extensions (DG.Tweening.TweenSettingsExtensions,
// TweenExtensions): eases, delays, OnComplete, the Sequence timeline, Play/Complete/Kill.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.ease = ease;
            return t;
        }

        /// <summary>A tween waits before it starts; on a Sequence the delay is an interval put before its timeline.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.locked) return t;
            if (t is Sequence s) s.Prepend(delay);
            else t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        /// <summary>Adds a tween at the end of the timeline.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (!CanAdd(s, t)) return s;
            s.lastInsertTime = s.duration;
            s.Add(s.duration, t, null);
            return s;
        }

        /// <summary>Adds a tween at an absolute time of the timeline.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (!CanAdd(s, t)) return s;
            s.lastInsertTime = atPosition;
            s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (!CanAdd(s, null, true) || callback == null) return s;
            s.lastInsertTime = s.duration;
            s.Add(s.duration, null, callback);
            return s;
        }

        static bool CanAdd(Sequence s, Tween t, bool noTween = false)
        {
            string error = null;
            if (s == null) error = "Can't add to a NULL Sequence";
            else if (!s.active) error = "The Sequence has been killed: it can't be changed";
            else if (s.locked) error = "The Sequence has started and is now locked: it can only be changed before it starts";
            else if (noTween) return true;
            else if (t == null) error = "Can't add a NULL tween to a Sequence";
            else if (!t.active) error = "Can't add a killed tween to a Sequence";
            else if (t.parent != null) error = "This tween is already nested in a Sequence";
            else if (t.locked) error = "This tween has already started: it can't be added to a Sequence";
            if (error == null) return true;
            Debug.LogError("DOTWEEN ► " + error);
            return false;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play on creation; Play resumes one that was paused.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.playing = true;
            return t;
        }

        /// <summary>Jumps to the end: final values set, OnComplete fired, and with withCallbacks the Sequence's callbacks too.</summary>
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null && t.active && t.parent == null) t.CompleteNow(withCallbacks);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.CompleteNow(false);
            t.Deactivate();
        }

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;

        public static float Duration(this Tween t, bool includeLoops = true) => t != null && t.active ? t.duration : 0f;
    }
}
