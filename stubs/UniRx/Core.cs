// Stand-in for UniRx: Unit, subjects and disposables, handing on to System.Reactive.
using System;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    public sealed class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> _subject = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.Dispose();
    }

    public sealed class ReplaySubject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.ReplaySubject<T> _subject;

        public ReplaySubject()
        {
            _subject = new System.Reactive.Subjects.ReplaySubject<T>();
        }

        public ReplaySubject(int bufferSize)
        {
            _subject = new System.Reactive.Subjects.ReplaySubject<T>(bufferSize);
        }

        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.Dispose();
    }

    public sealed class AsyncSubject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.AsyncSubject<T> _subject = new System.Reactive.Subjects.AsyncSubject<T>();

        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.Dispose();
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = RxDisposable.Empty;

        public static IDisposable Create(Action dispose) => RxDisposable.Create(dispose);
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, UnityEngine.GameObject gameObject) where T : IDisposable
        {
            if (!gameObject)
            {
                disposable.Dispose();
                return disposable;
            }
            ObservableLifetime.Of(gameObject).Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, UnityEngine.Component component) where T : IDisposable
        {
            return component ? disposable.AddTo(component.gameObject) : disposable.AddTo((UnityEngine.GameObject)null);
        }
    }
}
