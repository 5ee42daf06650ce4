/*
 * Holds the madness tiers a character can receive and picks one by weighted random choice.
 * MadListForCount maps how many madnesses a character already has to a tier. ChooseMadness filters
 * that tier by existing effects and each config's restrictions, and GetProbability supplies the
 * weight for each remaining entry.
 */
using FullInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
    public class MadnessManagerConfig : BalanceObject<MadnessManagerConfig>
    {
        public class MadnessProbabilityMultiplicator
        {
            public Madness madness;
            public float multiplicator;
        }
        public class MadnessConfig
        {

            public Madness madness;
            public float probability;
            public float appliedTimesProbabilityDecrease = .5f;
            public IMadnessRestriction[] restrictions;
            public MadnessProbabilityMultiplicator[] multiplicators;

            public float GetProbability(CharacterEntity context)
            {
                float res = probability;

                // Example: probability 0.4, one multiplicator of 2 whose madness the character
                // has, and this madness applied twice with the default decrease of 0.5 give 0.4 ×
                // 2 × 0.5² = 0.2. A madness never applied keeps the factor 1.
                var applicableMultiplicators = multiplicators.Where(m => context.HasEffect(m.madness));
                foreach (var mul in applicableMultiplicators)
                {
                    res *= mul.multiplicator;
                }

                int appliedTimes = context.EffectAppliedTimes.GetOrDefault(madness, 0);
                res *=Mathf.Pow(appliedTimesProbabilityDecrease, appliedTimes);

                return res;
            }
            public bool CanApply(CharacterEntity context, Madness madness)
            {
                // An empty restrictions array allows the madness.
                return restrictions.All(r => r.CanApply(context, madness));

            }
        }

        [SerializeField]
        MadnessConfig[] madnesses, madnessesSecond, madnessesThird;

        public IEnumerable<MadnessConfig> AllMadnesses
        {
            get
            {
                return (madnesses ?? new MadnessConfig[0]).Concat(madnessesSecond ?? new MadnessConfig[0]).Concat(madnessesThird ?? new MadnessConfig[0]);
            }
        }

        public MadnessConfig[] MadListForCount(int madCount)
        {
            // Count 0 returns madnesses as stored, counts 1 and 2 fall back to an empty array when
            // unset, and any other count returns null.
            switch (madCount)
            {
                case 0:
                    return madnesses;
                case 1:
                    return madnessesSecond ?? new MadnessConfig[0];
                case 2:
                    return madnessesThird ?? new MadnessConfig[0];
                default:
                    return null;
            }
        }

        public MadnessConfig ChooseMadness(IEnumerable<MadnessConfig> madList, CharacterEntity context, bool hostRandom = false)
        {
            var applicableMadnesses = madList.Where(m => !context.HasEffect(m.madness) && m.CanApply(context, m.madness));

            // hostRandom selects R.game.world.HostRandom instead of the regime's logic random.
            var random = !hostRandom ? R.game.regime.GetLogicRandom() : R.game.world.HostRandom;
            var res = applicableMadnesses.RandomChoiceProbability(random, m => m.GetProbability(context));
            LogModule<LogModuleConfigs.Global>.i("Randomly chosen madness {0}", res.madness.AccessName); 
            return res;
        }
        public Madness ChooseRandomMadness(CharacterEntity context)
        {
            return R.game.regime.ChooseRandomMandess(context);
        }
    }
}
