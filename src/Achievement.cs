/*
 * Describes an achievement as a balance object with a set of conditions and a set of story event
 * actions. Each condition answers whether it is met for a given SDK and exposes its threshold
 * value and tracked stat. The stat condition reads its stat from the SDK and tests it with a
 * serialized integer comparator.
 */
using System;
using FullInspector;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Achievement: Balance.BalanceObject<Achievement>
{
    public interface IAchCondition
    {
        bool IsCompleted(SDK sdk);

        int GetConditionValue();
        PlayerStatTag GetStat();
    }

    public IAchCondition[] Conditions { get; private set; }

    /// <summary>
    /// Statistics
    /// </summary>
    [Serializable]
    class StatCondition: IAchCondition
    {
        [SerializeField]
        Comparator<int> comparator;

        [SerializeField]
        private PlayerStatTag stat;

        /// <summary>
        /// Returns true if conditions is completed
        /// </summary>
        public bool IsCompleted(SDK sdk)
        {
            return comparator.IsMet(sdk.GetStat(stat));
        }

        public int GetConditionValue()
        {
            return comparator.value;
        }

        public PlayerStatTag GetStat()
        {
            return stat;
        }
    }

    public IStoryEventAction[] Actions { get; private set; }

}
