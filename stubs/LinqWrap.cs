// Stand-in for the LinqWrap package: the extension methods that src/ calls, handed on to
// System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LinqWrap
{
    public static class LinqWrapExtensions
    {
        public static T FirstOrDefault<T>(this IEnumerable<T> source)
        {
            return Enumerable.FirstOrDefault(source);
        }

        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.FirstOrDefault(source, predicate);
        }

        public static T LastOrDefault<T>(this IEnumerable<T> source)
        {
            return Enumerable.LastOrDefault(source);
        }

        public static T Last<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return Enumerable.Last(source, predicate);
        }

        public static IEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return Enumerable.OrderBy(source, keySelector);
        }
    }
}
