using System;
using System.Collections.Generic;
using System.Linq;

namespace JalveTec.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// return the subset of items that pass the condition, given an external collection  
        /// </summary>
        /// <typeparam name="TA"></typeparam>
        /// <typeparam name="TB"></typeparam>
        /// <param name="source"></param>
        /// <param name="other"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static IEnumerable<TA> WhereOtherHasMatchingItem<TA, TB>(this IEnumerable<TA> source,
            IEnumerable<TB> other,
            Func<TA, TB, bool> condition
        )
        {
            // Deferred. other is enumerated again for each source item (n times m checks), and an
            // empty other yields an empty result.
            return source.Where(i => other.Any(o => condition(i, o)));
        }

        /// <summary>
        /// return the subset of items that does not pass the condition, given an external collection  
        /// </summary>
        /// <typeparam name="TA"></typeparam>
        /// <typeparam name="TB"></typeparam>
        /// <param name="source"></param>
        /// <param name="other"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static IEnumerable<TA> WhereOtherHasNoMatchingItem<TA, TB>(this IEnumerable<TA> source,
            IEnumerable<TB> other,
            Func<TA, TB, bool> condition
        )
        {
            // All is true on an empty sequence, so an empty other returns every source item.
            return source.Where(i => other.All(o => !condition(i, o)));
        }

        /// <summary>
        /// perform action for all items in a list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="action"></param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // A null action does nothing at all. A null source throws. Unlike Where, this runs
            // immediately.
            if (action == null)
                return;

            foreach (T item in source)
            {
                action(item);
            }
        }
    
        public static bool IsNullOrEmpty<T>(this ICollection<T> source) => source == null || source.Count == 0;
    }
}
