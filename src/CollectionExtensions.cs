using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// List-style helpers for arrays and other sequences.
/// </summary>
public static class CollectionExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    public static T Find<T>(this IEnumerable<T> source, Predicate<T> match)
    {
        foreach (T item in source)
        {
            if (match(item))
            {
                return item;
            }
        }
        return default(T);
    }

    public static T[] FindAll<T>(this T[] array, Predicate<T> match)
    {
        return Array.FindAll(array, match);
    }

    public static List<T> FindAll<T>(this IEnumerable<T> source, Predicate<T> match)
    {
        List<T> result = new List<T>();
        foreach (T item in source)
        {
            if (match(item))
            {
                result.Add(item);
            }
        }
        return result;
    }

    public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> match)
    {
        int index = 0;
        foreach (T item in source)
        {
            if (match(item))
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// The first element with the smallest key; default when the sequence is empty.
    /// </summary>
    public static T FindMin<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) where TKey : IComparable<TKey>
    {
        T best = default(T);
        TKey bestKey = default(TKey);
        bool found = false;
        foreach (T item in source)
        {
            TKey itemKey = key(item);
            if (!found || itemKey.CompareTo(bestKey) < 0)
            {
                best = item;
                bestKey = itemKey;
                found = true;
            }
        }
        return best;
    }

    /// <summary>
    /// A uniformly chosen element, drawn from random or, without one, from UnityRandom; default
    /// when the sequence is empty.
    /// </summary>
    public static T RandomChoice<T>(this IEnumerable<T> source, Random random = null)
    {
        IList<T> list = source as IList<T> ?? source.ToList();
        if (list.Count == 0)
        {
            return default(T);
        }
        int index = random != null ? random.Next(list.Count) : UnityRandom.Range(0, list.Count);
        return list[index];
    }

    /// <summary>
    /// An element chosen with chance proportional to its probability; default when the sequence
    /// is empty or all probabilities are zero.
    /// </summary>
    public static T RandomChoiceProbability<T>(this IEnumerable<T> source, Random random, Func<T, float> probability)
    {
        List<KeyValuePair<T, float>> weighted = source.Select(x => new KeyValuePair<T, float>(x, probability(x))).ToList();
        float total = weighted.Sum(x => x.Value);
        if (total <= 0f)
        {
            return default(T);
        }
        float roll = (random != null ? (float)random.NextDouble() : UnityRandom.value) * total;
        foreach (KeyValuePair<T, float> pair in weighted)
        {
            if (pair.Value <= 0f)
            {
                continue;
            }
            roll -= pair.Value;
            if (roll < 0f)
            {
                return pair.Key;
            }
        }
        return weighted.Last(x => x.Value > 0f).Key;
    }

    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
    {
        TValue value;
        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }

    /// <summary>
    /// True when source holds every element of items.
    /// </summary>
    public static bool ContainsRange<T>(this IEnumerable<T> source, IEnumerable<T> items)
    {
        return !items.Except(source).Any();
    }

    public static bool IsIntersect<T>(this IEnumerable<T> first, IEnumerable<T> second)
    {
        return first.Intersect(second).Any();
    }

    /// <summary>
    /// A new array: the elements of array followed by element.
    /// </summary>
    public static T[] AddElementToTail<T>(this T[] array, T element)
    {
        T[] result = new T[array.Length + 1];
        array.CopyTo(result, 0);
        result[array.Length] = element;
        return result;
    }
}
