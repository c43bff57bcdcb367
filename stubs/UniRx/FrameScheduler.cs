// Stand-in for UniRx's main-thread dispatcher: runs Rx work on the engine's frame loop, by scaled Time.time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    internal sealed class FrameDispatcher : MonoBehaviour
    {
        private static FrameDispatcher _instance;
        private readonly List<Work> _work = new List<Work>();

        public static FrameDispatcher Instance
        {
            get
            {
                if (!_instance)
                {
                    var host = new GameObject("UniRxFrameDispatcher");
                    DontDestroyOnLoad(host);
                    _instance = host.AddComponent<FrameDispatcher>();
                }
                return _instance;
            }
        }

        // Runs action on the first frame at least delay seconds from now; with a period, again every period seconds (0: every frame).
        public IDisposable Add(float delay, float? period, Action action)
        {
            var work = new Work { Due = Time.time + delay, Period = period, Action = action };
            _work.Add(work);
            return work;
        }

        // Runs routine as a coroutine, then hands result to the observer; an exception thrown by the routine goes to OnError.
        public IDisposable Run<T>(IEnumerator routine, IObserver<T> observer, Func<T> result)
        {
            var cancel = new BooleanDisposable();
            StartCoroutine(Guard(routine, observer, result, cancel));
            return cancel;
        }

        private static IEnumerator Guard<T>(IEnumerator routine, IObserver<T> observer, Func<T> result, BooleanDisposable cancel)
        {
            while (!cancel.IsDisposed)
            {
                bool running;
                try
                {
                    running = routine.MoveNext();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    yield break;
                }
                if (!running)
                {
                    observer.OnNext(result());
                    observer.OnCompleted();
                    yield break;
                }
                yield return routine.Current;
            }
        }

        private void Update()
        {
            float now = Time.time;
            var due = _work.Where(w => !w.Disposed && w.Due <= now).OrderBy(w => w.Due).ToList();
            _work.RemoveAll(w => w.Disposed || (w.Due <= now && w.Period == null));
            foreach (var work in due)
            {
                if (work.Disposed)
                {
                    continue;
                }
                if (work.Period != null)
                {
                    work.Due += work.Period.Value;
                }
                try
                {
                    work.Action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private sealed class Work : IDisposable
        {
            public float Due;
            public float? Period;
            public Action Action;
            public bool Disposed;

            public void Dispose() => Disposed = true;
        }
    }

    internal sealed class FrameScheduler : IScheduler, ISchedulerPeriodic, IStopwatchProvider, IServiceProvider
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();

        /// <summary>
        /// Now counts Time.time seconds from DateTimeOffset's minimum at offset zero, so it reads
        /// game time and not clock time, whereas UniRx's main-thread scheduler reports the current
        /// UTC time.
        /// </summary>
        public DateTimeOffset Now => new DateTimeOffset(TimeSpan.FromSeconds(Time.time).Ticks, TimeSpan.Zero);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var work = FrameDispatcher.Instance.Add(Seconds(dueTime), null, () => inner.Disposable = action(this, state));
            return StableCompositeDisposable.Create(work, inner);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action) =>
            FrameDispatcher.Instance.Add(Seconds(period), Seconds(period), () => state = action(state));

        public IStopwatch StartStopwatch() => new Stopwatch(Time.time);

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;

        private static float Seconds(TimeSpan time) => Math.Max(0f, (float)time.TotalSeconds);

        private sealed class Stopwatch : IStopwatch
        {
            private readonly float _start;

            public Stopwatch(float start)
            {
                _start = start;
            }

            public TimeSpan Elapsed => TimeSpan.FromSeconds(Time.time - _start);
        }
    }

    // Hidden component that ties subscriptions to a GameObject's lifetime and reports its disabling.
    internal sealed class ObservableLifetime : MonoBehaviour
    {
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private Subject<Unit> _disabled;

        public static ObservableLifetime Of(GameObject gameObject)
        {
            var lifetime = gameObject.GetComponent<ObservableLifetime>();
            return lifetime ? lifetime : gameObject.AddComponent<ObservableLifetime>();
        }

        public void Add(IDisposable disposable) => _disposables.Add(disposable);

        public IObservable<Unit> Disabled => _disabled ?? (_disabled = new Subject<Unit>());

        private void OnDisable() => _disabled?.OnNext(Unit.Default);

        private void OnDestroy()
        {
            _disabled?.OnCompleted();
            var disposables = _disposables.ToArray();
            _disposables.Clear();
            foreach (var disposable in disposables)
            {
                disposable.Dispose();
            }
        }
    }
}
