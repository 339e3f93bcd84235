// Stand-in for DOTween (DG.Tweening): the shortcut extensions on Transform, renderers and UI (incl. its Sprite/UI modules).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // A tween from the value read at startup to `end`.
        internal static Tweener To(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            Vector3 start = default;
            return new Tweener(target, duration, () => start = get(), p => set(start + (end - start) * p));
        }

        internal static Tweener To(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float end)
            => To(target, duration, () => new Vector3(get(), 0), v => set(v.x), new Vector3(end, 0));

        static Vector3 With(Vector3 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }

        /// <summary>
        /// The snapping argument is ignored here, so values are never rounded; in DOTween, snapping
        /// set to true rounds each value to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false)
            => To(t, duration, () => t.position, v => t.position = v, end);

        public static Tweener DOMoveX(this Transform t, float end, float duration)
            => To(t, duration, () => t.position.x, x => t.position = With(t.position, 0, x), end);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
            => To(t, duration, () => t.localPosition, v => t.localPosition = v, end);

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration)
            => To(t, duration, () => t.localPosition.x, x => t.localPosition = With(t.localPosition, 0, x), end);

        /// <summary>
        /// The snapping argument has no effect in this stub, unlike DOTween, where true rounds the
        /// Y value to whole numbers.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration, bool snapping = false)
            => To(t, duration, () => t.localPosition.y, y => t.localPosition = With(t.localPosition, 1, y), end);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
            => To(t, duration, () => t.localScale, v => t.localScale = v, end);

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        public static Tweener DOScaleX(this Transform t, float end, float duration)
            => To(t, duration, () => t.localScale.x, x => t.localScale = With(t.localScale, 0, x), end);

        public static Tweener DOScaleY(this Transform t, float end, float duration)
            => To(t, duration, () => t.localScale.y, y => t.localScale = With(t.localScale, 1, y), end);

        // Fast turns each axis the short way (at most 180°); FastBeyond360 turns by the plain difference of the angles.
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default, to = end;
            return new Tweener(t, duration, () =>
            {
                start = t.localEulerAngles;
                if (mode == RotateMode.Fast) to = start + new Vector3(Turn(start.x, end.x), Turn(start.y, end.y), Turn(start.z, end.z));
            }, p => t.localRotation = Quaternion.Euler(start + (to - start) * p));
        }

        static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

        // Linear paths: straight segments from the position at startup through the points, at constant speed.
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode,
            int resolution, Color? gizmoColor) => Path(t, duration, path, () => t.position, v => t.position = v);

        /// <summary>
        /// pathType, pathMode and resolution go unused in this stub and in DOPath, so a CatmullRom
        /// path still runs in straight segments, whereas DOTween curves it.
        /// </summary>
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode,
            int resolution) => Path(t, duration, path, () => t.localPosition, v => t.localPosition = v);

        static Tweener Path(Transform t, float duration, Vector3[] path, Func<Vector3> get, Action<Vector3> set)
        {
            var points = new Vector3[path.Length + 1];
            float length = 0;
            return new Tweener(t, duration, () =>
            {
                points[0] = get();
                Array.Copy(path, 0, points, 1, path.Length);
                for (int i = 1; i < points.Length; i++) length += (points[i] - points[i - 1]).magnitude;
            }, p =>
            {
                float left = p * length;
                for (int i = 1; i < points.Length; i++)
                {
                    float seg = (points[i] - points[i - 1]).magnitude;
                    if (left <= seg || i == points.Length - 1)
                    {
                        set(seg > 0 ? points[i - 1] + (points[i] - points[i - 1]) * (left / seg) : points[i]);
                        return;
                    }
                    left -= seg;
                }
                set(points[0]);
            });
        }

        // Kills the target's tweens; returns how many (CheckListView.cs:38 keeps the count).
        public static int DOKill(this Component target, bool complete = false)
        {
            int killed = 0;
            foreach (var t in DOTween.tweens.ToArray())
                if (ReferenceEquals(t.target, target) && !t.killed) { t.Kill(complete); killed++; }
            return killed;
        }

        public static void DOPlay(this Component target) => SetPaused(target, false);
        public static void DOPause(this Component target) => SetPaused(target, true);

        static void SetPaused(Component target, bool paused)
        {
            foreach (var t in DOTween.tweens)
                if (ReferenceEquals(t.target, target)) t.paused = paused;
        }

        public static Tweener DOFade(this SpriteRenderer r, float end, float duration)
            => To(r, duration, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, end);

        public static Tweener DOFade(this Graphic g, float end, float duration)
            => To(g, duration, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end);

        public static Tweener DOFade(this CanvasGroup g, float end, float duration)
            => To(g, duration, () => g.alpha, a => g.alpha = a, end);

        // Types `end` over the text there at startup, one more character as the tween goes.
        public static Tweener DOText(this Text text, string end, float duration)
        {
            string start = "";
            return new Tweener(text, duration, () => start = text.text ?? "", p =>
            {
                int n = (int)Math.Round(Math.Clamp(p, 0, 1) * end.Length);
                text.text = end.Substring(0, n) + (start.Length > n ? start.Substring(n) : "");
            });
        }

        /// <summary>
        /// The snapping argument is ignored, unlike DOTween, which rounds the anchored position to
        /// whole numbers when it is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false)
            => To(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, end);

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration)
            => To(t, duration, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end);

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration)
            => To(t, duration, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end);
    }
}
