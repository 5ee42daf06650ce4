// Stand-in for the engine's UniLinq: forwards to System.Linq.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Enumerable;

namespace UniLinq
{
    public static class Enumerable
    {
        public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.All(source, predicate);
        public static bool Any<T>(this IEnumerable<T> source) => L.Any(source);
        public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.Any(source, predicate);
        public static IEnumerable<T> AsEnumerable<T>(this IEnumerable<T> source) => L.AsEnumerable(source);
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> first, IEnumerable<T> second) => L.Concat(first, second);
        public static bool Contains<T>(this IEnumerable<T> source, T value) => L.Contains(source, value);
        public static int Count<T>(this IEnumerable<T> source) => L.Count(source);
        public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.Count(source, predicate);
        public static T ElementAtOrDefault<T>(this IEnumerable<T> source, int index) => L.ElementAtOrDefault(source, index);
        public static IEnumerable<T> Except<T>(this IEnumerable<T> first, IEnumerable<T> second) => L.Except(first, second);
        public static T First<T>(this IEnumerable<T> source) => L.First(source);
        public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.First(source, predicate);
        public static T FirstOrDefault<T>(this IEnumerable<T> source) => L.FirstOrDefault(source);
        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.FirstOrDefault(source, predicate);
        public static T Last<T>(this IEnumerable<T> source) => L.Last(source);
        public static T LastOrDefault<T>(this IEnumerable<T> source) => L.LastOrDefault(source);
        public static IEnumerable<TResult> OfType<TResult>(this IEnumerable source) => L.OfType<TResult>(source);
        public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) => L.OrderBy(source, keySelector);
        public static IOrderedEnumerable<T> ThenBy<T, TKey>(this IOrderedEnumerable<T> source, Func<T, TKey> keySelector) => L.ThenBy(source, keySelector);
        public static IEnumerable<T> Repeat<T>(T element, int count) => L.Repeat(element, count);
        public static IEnumerable<T> Reverse<T>(this IEnumerable<T> source) => L.Reverse(source);
        public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) => L.Select(source, selector);
        public static IEnumerable<TResult> SelectMany<T, TResult>(this IEnumerable<T> source, Func<T, IEnumerable<TResult>> selector) => L.SelectMany(source, selector);
        public static T Single<T>(this IEnumerable<T> source) => L.Single(source);
        public static T Single<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.Single(source, predicate);
        public static T SingleOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.SingleOrDefault(source, predicate);
        public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector) => L.Sum(source, selector);
        public static IEnumerable<T> Take<T>(this IEnumerable<T> source, int count) => L.Take(source, count);
        public static T[] ToArray<T>(this IEnumerable<T> source) => L.ToArray(source);
        public static Dictionary<TKey, TElement> ToDictionary<T, TKey, TElement>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<T, TElement> elementSelector) => L.ToDictionary(source, keySelector, elementSelector);
        public static List<T> ToList<T>(this IEnumerable<T> source) => L.ToList(source);
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.Where(source, predicate);
    }
}
