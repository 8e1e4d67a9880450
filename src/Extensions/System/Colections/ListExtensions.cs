/*
 * Loop-based versions of List<T> methods that work on arrays and any other IList<T>; each walks
 * the items in order and returns at the first hit where it can.
 */
using System;
using System.Collections.Generic;

namespace Extensions.System.Colections
{
    public static class ListExtensions
    {
        public static bool ContainsDuplicates<T>(this IList<T> list)
        {
            // Uses T's default equality comparer and returns true at the first repeat, so [1, 2,
            // 1, 3] stops at the third item; an empty list gives false.
            var seen = new HashSet<T>();
            foreach (var item in list)
            {
                if (!seen.Add(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A new list with the converter applied to each item, in order.
        /// </summary>
        public static IList<TResult> ConvertItems<T, TResult>(this IList<T> list, Func<T, TResult> converter)
        {
            // The capacity is set to the source count, since each item adds exactly one result.
            var result = new List<TResult>(list.Count);
            foreach (var item in list)
            {
                result.Add(converter(item));
            }
            return result;
        }

        /// <summary>
        /// The first item matching, or default(T) when none does, as List.Find.
        /// </summary>
        public static T Find<T>(this IList<T> list, Predicate<T> match)
        {
            foreach (var item in list)
            {
                if (match(item))
                {
                    return item;
                }
            }
            // This is null for reference types and 0 for int, so a matching item equal to
            // default(T) looks the same as no match.
            return default(T);
        }

        public static bool Exists<T>(this IList<T> list, Predicate<T> match)
        {
            foreach (var item in list)
            {
                if (match(item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
