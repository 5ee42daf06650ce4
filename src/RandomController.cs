using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Random draws of the world by purpose (RandomTag): each tag has its own stream from the world
/// seed, so draws for one purpose don't shift another's, and the settings may cap how many times
/// in a row a tag's draw fails.
/// </summary>
public class RandomController
{
    readonly Settings settings;
    readonly int seed;
    readonly Dictionary<string, Random> streams = new Dictionary<string, Random>();
    readonly Dictionary<string, int> failsInRow = new Dictionary<string, int>();

    public RandomController(Settings settings, int seed)
    {
        this.settings = settings ?? new Settings();
        this.seed = seed;
    }

    /// <summary>
    /// True with the given probability (0..1).
    /// </summary>
    public bool GetRandom(RandomTag tag, float probability)
    {
        var success = this.Stream(tag).NextDouble() < probability;
        int fails;
        this.failsInRow.TryGetValue(tag.name, out fails);
        var maxFails = this.settings.MaxFailsInRow(tag);
        if (!success && maxFails > 0 && fails >= maxFails)
        {
            success = true;
        }
        this.failsInRow[tag.name] = success ? 0 : fails + 1;
        return success;
    }

    /// <summary>
    /// One of the variants, drawn by their Probability weights.
    /// </summary>
    public T GetRandomCoin<T>(RandomTag tag, T[] variants) where T : IProbability
    {
        var total = variants.Sum(v => v.Probability);
        var roll = this.Stream(tag).NextDouble() * total;
        foreach (var variant in variants)
        {
            roll -= variant.Probability;
            if (roll < 0)
            {
                return variant;
            }
        }
        return variants[variants.Length - 1];
    }

    Random Stream(RandomTag tag)
    {
        Random stream;
        if (!this.streams.TryGetValue(tag.name, out stream))
        {
            // A stable hash of the name: the stream must be the same on every machine of a co-op game.
            var hash = 17;
            foreach (var c in tag.name)
            {
                hash = unchecked(hash * 31 + c);
            }
            stream = new StateRandom(unchecked(this.seed ^ hash), "RandomController." + tag.name);
            this.streams[tag.name] = stream;
        }
        return stream;
    }

    [Serializable]
    public class Settings
    {
        public List<TagRule> tags = new List<TagRule>();

        /// <summary>
        /// 0 when the tag has no cap.
        /// </summary>
        public int MaxFailsInRow(RandomTag tag)
        {
            var found = this.tags.Find(t => t.tag == tag);
            return found != null ? found.maxFailsInRow : 0;
        }
    }

    [Serializable]
    public class TagRule
    {
        public RandomTag tag;

        public int maxFailsInRow;
    }
}
