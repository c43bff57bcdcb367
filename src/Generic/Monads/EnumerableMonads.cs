using System;
using System.Collections.Generic;

namespace DRARITEC.Generic.Monads
{
    public static class EnumerableMonads
    {
        /// <summary>
        /// Calls the action on each element in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
