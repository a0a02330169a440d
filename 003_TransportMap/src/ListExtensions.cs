/*
 * Adds DistinctBy for any sequence. It yields each element whose key has not been seen yet,
 * keeping the first occurrence and the original order, and it works lazily as the sequence is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TransportMap
{
    public static class ListExtensions
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                // keySelector runs twice for each new element. For example, keys 1, 2, 1 yield
                // only the first two elements.
                if (seenKeys.Contains(keySelector(element)))
                    continue;
                seenKeys.Add(keySelector(element));
                yield return element;
            }
        }
    }
}
