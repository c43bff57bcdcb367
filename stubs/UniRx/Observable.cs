// Stand-in for UniRx: the operators the game calls, handing on to System.Reactive; time and frames run on FrameScheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;
using RxSubscribe = System.ObservableExtensions;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) => Rx.Defer(observableFactory);
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, FrameScheduler.Instance);
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, FrameScheduler.Instance);

        public static IObservable<long> EveryUpdate() => Rx.Create<long>(observer =>
        {
            long frame = 0;
            return FrameDispatcher.Instance.Add(0f, 0f, () => observer.OnNext(frame++));
        });

        public static IObservable<T> Concat<T>(params IObservable<T>[] sources) => Rx.Concat(sources);
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Concat(seconds.Prepend(first));
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Merge(seconds.Prepend(first));
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);

        public static IDisposable Subscribe<T>(this IObservable<T> source) => RxSubscribe.Subscribe(source);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => RxSubscribe.Subscribe(source, onNext);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            RxSubscribe.Subscribe(source, onNext, onError);

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) => Rx.Defer(() =>
        {
            onSubscribe();
            return source;
        });

        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> onError)
            where TException : Exception => Rx.Catch<T, TException>(source, e =>
        {
            onError(e);
            return Rx.Empty<T>();
        });

        // Once the source completes, continues with the sequence made from its last value (nothing if it had none).
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) =>
            Rx.SelectMany(Rx.TakeLast(source, 1), selector);

        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other) => source.ContinueWith(_ => other);

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);
        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source) => Rx.LastOrDefaultAsync(source);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Rx.ObserveOn(source, FrameScheduler.Instance);
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) => Rx.SubscribeOn(source, FrameScheduler.Instance);

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component component) =>
            Rx.TakeUntil(source, Rx.Defer(() => ObservableLifetime.Of(component.gameObject).Disabled));

        // Resubscribes to the source each time it completes, while the component is enabled and active.
        public static IObservable<T> RepeatUntilDisable<T>(this IObservable<T> source, Component component) =>
            Rx.TakeUntil(Rx.Concat(WhileEnabled(source, component)), Rx.Defer(() => ObservableLifetime.Of(component.gameObject).Disabled));

        private static IEnumerable<IObservable<T>> WhileEnabled<T>(IObservable<T> source, Component component)
        {
            while (component && (component is Behaviour behaviour ? behaviour.isActiveAndEnabled : component.gameObject.activeInHierarchy))
            {
                yield return source;
            }
        }

        public static IObservable<Unit> ToObservable(this IEnumerator coroutine) =>
            Rx.Create<Unit>(observer => FrameDispatcher.Instance.Run(coroutine, observer, () => Unit.Default));

        public static IObservable<T> AsAsyncOperationObservable<T>(this T operation) where T : AsyncOperation =>
            Rx.Create<T>(observer => FrameDispatcher.Instance.Run(WaitUntilDone(operation), observer, () => operation));

        private static IEnumerator WaitUntilDone(AsyncOperation operation)
        {
            while (!operation.isDone)
            {
                yield return null;
            }
        }

        // The current value at once, then each change seen on a frame; completes when a watched engine object is destroyed.
        public static IObservable<TProp> ObserveEveryValueChanged<TSource, TProp>(this TSource source, Func<TSource, TProp> property)
            where TSource : class =>
            Rx.DistinctUntilChanged(Rx.Select(Rx.TakeWhile(Rx.StartWith(EveryUpdate(), -1L),
                _ => !(source is UnityEngine.Object unityObject) || unityObject), _ => property(source)));

        public static IObservable<Unit> OnClickAsObservable(this Button button) => Rx.Create<Unit>(observer =>
        {
            UnityEngine.Events.UnityAction click = () => observer.OnNext(Unit.Default);
            button.onClick.AddListener(click);
            return Disposable.Create(() => button.onClick.RemoveListener(click));
        });

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) => Rx.Create<bool>(observer =>
        {
            observer.OnNext(toggle.isOn);
            UnityEngine.Events.UnityAction<bool> change = observer.OnNext;
            toggle.onValueChanged.AddListener(change);
            return Disposable.Create(() => toggle.onValueChanged.RemoveListener(change));
        });
    }
}
