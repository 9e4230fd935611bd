using System;
using System.Collections.Generic;

namespace ZentaNor.LDService.SyncService.Utils
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items in their order, each key taken once (the first item with it).
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (keys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
