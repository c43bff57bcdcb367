using System;
using System.Linq;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public static class ObservableSequenceExtensions
    {
        /// <summary>
        /// Runs the cold source count times, one run after another; a count of 0 completes at once.
        /// </summary>
        public static IObservable<T> ToConcatSequence<T>(this IObservable<T> source, int count)
        {
            return Observable.Concat(Enumerable.Repeat(source, count).ToArray());
        }

        /// <summary>
        /// The condition is read at subscription: when false the sequence completes empty.
        /// </summary>
        public static IObservable<T> ToConditionalSequence<T>(this IObservable<T> source, Func<bool> condition)
        {
            return Observable.Create<T>(observer => (condition() ? source : Observable.Empty<T>()).Subscribe(observer));
        }
    }
}
