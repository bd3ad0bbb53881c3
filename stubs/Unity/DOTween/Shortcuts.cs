// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and its UI module):
// DOFade, DOColor, DOAnchorPosX, DOScale, DOShake..., DOText, DOValue, DOKill and the others the app calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // A tween from the value read at its start to endValue.
        static Tweener Make<T>(UnityEngine.Object target, float duration, Func<T> get, Action<T> set, T endValue, Func<T, T, float, T> lerp)
        {
            T from = default;
            return new Tweener(target, duration, () => from = get(), p => set(p >= 1f ? endValue : lerp(from, endValue, p)));
        }

        static float Lerp(float a, float b, float p) => a + (b - a) * p;
        static Vector2 Lerp(Vector2 a, Vector2 b, float p) => a + (b - a) * p;
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        static Color Lerp(Color a, Color b, float p) => new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));

        // ---- RectTransform ----
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => Make(target, duration, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Make(target, duration, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Mathf.Round(v) : v), endValue, Lerp);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => Make(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue, Lerp);

        /// <summary>Shakes the anchored position around where it was, ending there.</summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector2 from = default;
            return new Tweener(target, duration, () => from = target.anchoredPosition,
                p => target.anchoredPosition = from + (Vector2)Shake(strength, vibrato, snapping, fadeOut, p));
        }

        // ---- Transform ----
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Make(target, duration, () => target.localScale, v => target.localScale = v, endValue, Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Make(target, duration, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
            => Make(target, duration, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => Make(target, duration, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, Lerp);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => Make(target, duration, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, Lerp);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
            => Make(target, duration, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, Lerp);

        /// <summary>Rotates to the given local Euler angles by the shortest way.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
            => Make(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue,
                (a, b, p) => new Vector3(a.x + DeltaAngle(a.x, b.x) * p, a.y + DeltaAngle(a.y, b.y) * p, a.z + DeltaAngle(a.z, b.z) * p));

        static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>Shakes the position around where it was, ending there.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.localPosition,
                p => target.localPosition = from + Shake(strength, vibrato, false, true, p));
        }

        // An offset that swings vibrato times over the tween, fading to none at its end.
        static Vector3 Shake(Vector3 strength, int vibrato, bool snapping, bool fadeOut, float p)
        {
            if (p >= 1f) return Vector3.zero;
            // This stub shakes only back and forth along the strength vector, following a sine
            // wave, so DOShakeAnchorPos ignores its randomness argument. DOTween's own shakes use
            // that argument to vary the shake's direction at random.
            float swing = (float)Math.Sin(p * Math.Max(1, vibrato) * 2 * Math.PI) * (fadeOut ? 1f - p : 1f);
            var v = strength * swing;
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        // ---- UI ----
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Make(target, duration, () => target.alpha, v => target.alpha = v, endValue, Lerp);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Make(target, duration, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, Lerp);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Make(target, duration, () => target.color, v => target.color = v, endValue, Lerp);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => Make(target, duration, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), Lerp);

        public static Tweener DOValue(this Slider target, float endValue, float duration)
            => Make(target, duration, () => target.value, v => target.value = v, endValue, Lerp);

        /// <summary>Types the new text over the old one, character by character, ending with the full new text.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string from = "";
            endValue = endValue ?? "";
            return new Tweener(target, duration, () => from = target.text ?? "", p =>
            {
                int n = p >= 1f ? endValue.Length : Mathf.Clamp((int)Math.Round(endValue.Length * p), 0, endValue.Length);
                target.text = endValue.Substring(0, n) + (p < 1f && from.Length > n ? from.Substring(n) : "");
            });
        }

        /// <summary>Kills the live tweens of this target; with complete, first brings each to its end (its OnComplete fires).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Live())
                if (t is Tweener tw && tw.parent == null && ReferenceEquals(tw.target, target)) { tw.Kill(complete); n++; }
            return n;
        }
    }
}
