// Stand-in for DOTween's API (DG.Tweening): DOTween.To/Sequence/KillAll, DOVirtual, the tween settings and the shortcuts src/ calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, UnityEngine.Object target = null)
        {
            return new Tweener(duration, target, () => { T a = getter(); return f => setter(lerp(a, endValue, f)); });
        }

        internal static float Lerp(float a, float b, float f) { return a + (b - a) * f; }
        internal static Color Lerp(Color a, Color b, float f) { return new Color(Lerp(a.r, b.r, f), Lerp(a.g, b.g, f), Lerp(a.b, b.b, f), Lerp(a.a, b.a, f)); }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return Make(getter, setter, endValue, duration, Lerp); }
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) { return Make(getter, setter, endValue, duration, (a, b, f) => (int)Math.Round(Lerp(a, b, f))); }
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) { return Make(getter, setter, endValue, duration, Lerp); }
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) { return Make(getter, setter, endValue, duration, Lerp); }

        /// <summary>
        /// This stub returns nothing, while DOTween's KillAll returns the number of tweens it
        /// killed.
        /// </summary>
        public static void KillAll(bool complete = false)
        {
            foreach (var t in TweenRunner.tweens.ToArray()) t.DoKill(complete);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Tween { duration = delay, unscaled = ignoreTimeScale, onStepComplete = callback };
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// These settings are written even to a tween that has already been killed, while DOTween
        /// leaves a killed tween unchanged and just returns it.
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) { t.loops = loops; t.loopType = loopType; } return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
        public static void Complete(this Tween t) { if (t != null && t.active && t.parent == null) { t.Goto(t.delay + t.duration * Math.Max(t.loops, 1), true); t.Finish(); } }
        public static bool IsActive(this Tween t) { return t != null && t.active; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.completed; }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v; }
        static float Angle(float a, float b, float f) { return a + (((b - a) % 360f + 540f) % 360f - 180f) * f; }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.position, v => target.position = v, endValue, duration, (a, b, f) => Snap(DOTween.Lerp(a, b, f), snapping), target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, f) => Snap(DOTween.Lerp(a, b, f), snapping), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(new Vector3(endValue, endValue, endValue), duration); }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp, target);
        }

        // Turns each axis the short way round.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                (a, b, f) => new Vector3(Angle(a.x, b.x, f), Angle(a.y, b.y, f), Angle(a.z, b.z, f)), target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Make<Vector3>(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(() => target.alpha, v => target.alpha = v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(() => target.color, v => target.color = v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Make(() => target.fillAmount, v => target.fillAmount = v, endValue, duration, DOTween.Lerp, target);
        }

        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            return DOTween.Make(() => startValue, c => { target.startColor = c.ca; target.endColor = c.cb; }, endValue, duration,
                (a, b, f) => new Color2(DOTween.Lerp(a.ca, b.ca, f), DOTween.Lerp(a.cb, b.cb, f)), target);
        }
    }
}
