/*
 * Lazily yields every ordered selection of count items from a sequence. Each result is the chosen
 * first item followed by a permutation of the rest.
 */
using System.Collections.Generic;

public class PermuteUtils
{
    /// <summary>
    /// For {a,b,c} and count 2, the results are ab, ac, ba, bc, ca, cb. Count 0 yields one empty
    /// sequence, and a count larger than the list yields nothing. Items are skipped by position, so
    /// the list is enumerated many times and repeated values give repeated results.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> Permute<T>(IEnumerable<T> list, int count)
    {
        if (count == 0)
        {
            yield return new T[0];
        }
        else
        {
            int startingElementIndex = 0;
            foreach (T startingElement in list)
            {
                IEnumerable<T> remainingItems = AllExcept(list, startingElementIndex);

                foreach (IEnumerable<T> permutationOfRemainder in Permute(remainingItems, count - 1))
                {
                    yield return Concat(new T[] { startingElement }, permutationOfRemainder);
                }
                startingElementIndex++;
            }
        }
    }

    public static IEnumerable<T> Concat<T>(IEnumerable<T> a, IEnumerable<T> b)
    {
        foreach (T item in a)
        {
            yield return item;
        }
        foreach (T item in b)
        {
            yield return item;
        }
    }

    /// <summary>
    /// Yields every item except the one at position indexToSkip, counting from 0.
    /// </summary>
    public static IEnumerable<T> AllExcept<T>(IEnumerable<T> input, int indexToSkip)
    {
        int index = 0;
        foreach (T item in input)
        {
            if (index != indexToSkip) yield return item;
            index++;
        }
    }
}
