using System;
using System.Collections.Generic;

public static class ProbabilityExtensions
{
    /// <summary>
    /// An element chosen with chance proportional to its Probability, drawn from random or, without
    /// one, from UnityRandom.
    /// </summary>
    public static T RandomChoiceProbability<T>(this IEnumerable<T> source, Random random = null) where T : IProbability
    {
        return source.RandomChoiceProbability(random, x => x.Probability);
    }
}
