// Stand-in for DOTween (DG.Tweening): tweens and sequences interpolated on the engine's frame loop, with eases and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InCubic,
        OutCubic,
        InQuart,
        InQuint,
        OutQuad,
        InOutQuad,
        OutSine,
        InOutSine
    }

    public abstract class Tween
    {
        internal float Delay;
        internal Ease EaseType = Ease.OutQuad;
        internal TweenCallback OnStartCallback;
        internal TweenCallback OnCompleteCallback;
        internal bool Active = true;
        internal bool Playing = true;
        internal bool Nested;
        internal float Position;
        internal bool Completed;
        internal object Target;
        private bool _started;

        internal abstract float Duration { get; }

        internal float FullDuration => Delay + Duration;

        // Moves the tween to a time on its own clock (delay included), starting and completing it when reached.
        internal void Goto(float time)
        {
            if (!Active || Completed || time < Delay)
            {
                return;
            }
            if (!_started)
            {
                _started = true;
                Begin();
                OnStartCallback?.Invoke();
            }
            Apply(Math.Min(time, FullDuration) - Delay);
            if (time >= FullDuration && Active)
            {
                Completed = true;
                OnCompleteCallback?.Invoke();
            }
        }

        protected abstract void Begin();

        protected abstract void Apply(float elapsed);

        protected float Progress(float elapsed)
        {
            float t = Duration > 0f ? Math.Min(elapsed / Duration, 1f) : 1f;
            switch (EaseType)
            {
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InQuart: return t * t * t * t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;

        // begin reads the start value when the tween starts and returns the setter for an eased progress 0..1.
        internal Tweener(float duration, Func<Action<float>> begin)
        {
            _duration = duration;
            _begin = begin;
        }

        internal override float Duration => _duration;

        protected override void Begin() => _apply = _begin();

        protected override void Apply(float elapsed) => _apply(Progress(elapsed));
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _children = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        internal float LastStart { get; private set; }

        internal override float Duration
        {
            get
            {
                float duration = 0f;
                foreach (KeyValuePair<float, Tween> child in _children)
                {
                    duration = Math.Max(duration, child.Key + child.Value.FullDuration);
                }
                return duration;
            }
        }

        internal Sequence Insert(float start, Tween tween)
        {
            tween.Nested = true;
            _children.Add(new KeyValuePair<float, Tween>(start, tween));
            LastStart = start;
            return this;
        }

        protected override void Begin()
        {
        }

        protected override void Apply(float elapsed)
        {
            float time = Duration * Progress(elapsed);
            foreach (KeyValuePair<float, Tween> child in _children.ToArray())
            {
                if (time >= child.Key)
                {
                    child.Value.Goto(time - child.Key);
                }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static DOTweenUpdater _updater;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(duration, () =>
            {
                float start = getter();
                return p => setter(start + (endValue - start) * p);
            }));
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Add(new Tweener(duration, () =>
            {
                Color start = getter();
                return p => setter(new Color(start.r, start.g, start.b, start.a + (endValue - start.a) * p));
            }));
        }

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>
        /// A tween matches only when the target it was given through SetTarget equals the argument,
        /// and it is stopped where it stands without being completed. DOTween's Kill also matches a
        /// tween's id, and it can complete the tweens it kills.
        /// </summary>
        public static int Kill(object target)
        {
            int killed = 0;
            foreach (Tween tween in Tweens.ToArray())
            {
                if (tween.Active && Equals(tween.Target, target))
                {
                    tween.Kill();
                    killed++;
                }
            }
            return killed;
        }

        // Registers a new tween with the hidden updater, creating the updater again when the engine has destroyed it.
        internal static T Add<T>(T tween) where T : Tween
        {
            if (_updater == null)
            {
                Tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _updater = go.AddComponent<DOTweenUpdater>();
            }
            Tweens.Add(tween);
            return tween;
        }

        // A failing tween is killed and logged, so a destroyed target does not stop the other tweens.
        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in Tweens.ToArray())
            {
                if (!tween.Active || tween.Nested || !tween.Playing)
                {
                    continue;
                }
                tween.Position += deltaTime;
                try
                {
                    tween.Goto(tween.Position);
                }
                catch (Exception e)
                {
                    tween.Active = false;
                    Debug.LogWarning("DOTween: a tween was killed after an error: " + e);
                }
                if (tween.Completed)
                {
                    tween.Active = false;
                }
            }
            Tweens.RemoveAll(tween => !tween.Active || tween.Nested);
        }
    }

    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update() => DOTween.Step(Time.deltaTime);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.Target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnStartCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.Duration, t);

        public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.LastStart, t);

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Append(new Sequence().OnComplete(callback));
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.Playing = true;
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.Playing = false;
            }
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.Active)
            {
                if (complete)
                {
                    t.Goto(t.FullDuration);
                }
                t.Active = false;
            }
        }

        /// <summary>
        /// Here completing always kills the tween as well. In DOTween, a tween whose autoKill has
        /// been turned off stays alive after Complete.
        /// </summary>
        public static void Complete(this Tween t) => t.Kill(true);

        public static bool IsActive(this Tween t) => t != null && t.Active;

        public static bool IsPlaying(this Tween t) => t != null && t.Active && t.Playing && !t.Completed;
    }
}
