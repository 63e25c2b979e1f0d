// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* methods that tween a property of
// a Unity object (its position, scale, rotation, colour, alpha, value or text) to an end value.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        private static Tweener Vector(object target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            return Tweener.Create(target, getter, setter, end, duration, Vector3.Lerp);
        }

        private static Tweener Float(object target, Core.DOGetter<float> getter, Core.DOSetter<float> setter, float end, float duration)
        {
            return Tweener.Create(target, getter, setter, end, duration, Mathf.Lerp);
        }

        private static Tweener Alpha(object target, Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, float end, float duration)
        {
            return Float(target, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, end, duration);
        }

        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // snapping is ignored here and in the other shortcuts that take it. DOTween rounds the
            // values to whole numbers when it is true.
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.z, z =>
            {
                Vector3 p = target.localPosition;
                p.z = z;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            }, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // Each Euler angle is lerped on its own, so 350 to 10 degrees turns back through 180.
            // DOTween's default RotateMode.Fast takes the shortest way, 20 degrees.
            return Vector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Tweener.Create(target, () => target.rotation, v => target.rotation = v, endValue, duration, Quaternion.Slerp);
        }

        /// <summary>Moves along the points (straight between them); at the end it is at the last point.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are ignored. A CatmullRom path moves
            // in straight lines here, while DOTween curves through the points.
            return Path(target, path, duration, () => target.position, v => target.position = v);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(target, path, duration, () => target.localPosition, v => target.localPosition = v);
        }

        private static Tweener Path(Transform target, Vector3[] path, float duration, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = getter(), f =>
            {
                if (path == null || path.Length == 0)
                {
                    return;
                }
                // The start point and the path points, walked in equal shares of the way.
                float position = Mathf.Clamp01(f) * path.Length;
                int index = Mathf.Min((int)position, path.Length - 1);
                Vector3 from = index == 0 ? start : path[index - 1];
                setter(f >= 1f ? path[path.Length - 1] : Vector3.Lerp(from, path[index], position - index));
            });
        }

        /// <summary>Shakes the position; when done it is back where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            // Nothing shakes: every step puts the local position back where it was at start, and
            // strength, vibrato, randomness and fadeOut are ignored. DOTween moves it randomly
            // about the start.
            return new Tweener(target, duration, () => start = target.localPosition, f => target.localPosition = start);
        }

        /// <summary>Shakes the rotation; when done it is back as it started.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            // Nothing shakes here either: the local rotation is held at its start value, while
            // DOTween rotates it randomly.
            return new Tweener(target, duration, () => start = target.localRotation, f => target.localRotation = start);
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.Lerp);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        // ---- alpha, colour, value, text ----

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.value, v => target.value = v, endValue, duration);
        }

        /// <summary>Types the text in: part of the way shows the first part of it.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string end = endValue ?? string.Empty;
            return new Tweener(target, duration, null, f => target.text = end.Substring(0, Mathf.Clamp(Mathf.RoundToInt(end.Length * f), 0, end.Length)));
        }

        // ---- Camera ----

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return Float(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Float(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
        }

        // ---- killing ----

        /// <summary>Kills the tweens of the component (completing them first when asked).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
