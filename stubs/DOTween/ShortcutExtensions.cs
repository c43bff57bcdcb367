// Stand-in for DOTween (DG.Tweening): the DO* shortcuts that tween transforms, rect transforms, colours and alphas.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// None of these shortcuts gives its tween a target, so DOTween.Kill called with a transform,
    /// graphic or canvas group does not reach the tweens made here. DOTween's own shortcuts take
    /// the object they extend as the tween's target, so killing by that object stops them.
    /// </summary>
    public static class ShortcutExtensions
    {
        private static readonly System.Random ShakeRandom = new System.Random();

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(() => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(() => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(() => target.rotation, q => target.rotation = q, endValue, duration);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(() => target.localRotation, q => target.localRotation = q, endValue, duration);

        // Jumps to vibrato * duration offsets of the given strength, each roughly opposite the last (turned by up to
        // randomness degrees) in the XY plane, and ends back at the start position.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            int shakes = Math.Max(1, (int)(vibrato * duration));
            return DOTween.Add(new Tweener(duration, () =>
            {
                Vector3 origin = target.localPosition;
                int shake = -1;
                double angle = ShakeRandom.NextDouble() * 360;
                Vector3 offset = Vector3.zero;
                return p =>
                {
                    int current = Math.Min((int)(p * shakes), shakes - 1);
                    if (current != shake)
                    {
                        shake = current;
                        angle += 180 + (ShakeRandom.NextDouble() * 2 - 1) * randomness;
                        double radians = angle * Math.PI / 180;
                        offset = new Vector3((float)Math.Cos(radians), (float)Math.Sin(radians), 0f) * strength;
                    }
                    Vector3 position = p >= 1f ? origin : origin + offset * (fadeOut ? 1f - p : 1f);
                    if (snapping)
                    {
                        position = new Vector3((float)Math.Round(position.x), (float)Math.Round(position.y), (float)Math.Round(position.z));
                    }
                    target.localPosition = position;
                };
            }));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Add(new Tweener(duration, () =>
            {
                Vector2 start = target.anchoredPosition;
                return p => target.anchoredPosition = start + (endValue - start) * p;
            }));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            ToColor(() => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            ToColor(() => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration);

        private static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener(duration, () =>
            {
                Vector3 start = getter();
                return p => setter(start + (endValue - start) * p);
            }));
        }

        // Turns along the shortest way from the current rotation to the given Euler angles.
        private static Tweener Rotate(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
        {
            Quaternion end = Quaternion.Euler(endValue);
            return DOTween.Add(new Tweener(duration, () =>
            {
                Quaternion start = getter();
                return p => setter(Quaternion.Slerp(start, end, p));
            }));
        }

        private static Tweener ToColor(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return DOTween.Add(new Tweener(duration, () =>
            {
                Color s = getter();
                return p => setter(new Color(s.r + (endValue.r - s.r) * p, s.g + (endValue.g - s.g) * p, s.b + (endValue.b - s.b) * p, s.a + (endValue.a - s.a) * p));
            }));
        }
    }
}
