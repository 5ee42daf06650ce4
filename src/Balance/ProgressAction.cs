/*
 * Interfaces for reacting to game progress. IProgressActions receives session-wide notifications
 * for data, time, quest, squad, task, item, day and anomaly changes, while an IProgressAction
 * refreshes its own state and may also take item changes. Outside the namespace, IProbability
 * exposes a float weight. ILifeTime tracks total, remaining, active and normalized time, moves
 * forward through Update and returns to its start through Reset, and ILifeTimeGetter creates new
 * instances.
 */
using Balance;

namespace Balance
{
    public interface IProgressAction
    {
        void OnUpdateState();
    }

    public interface IItemChangedAction : IProgressAction
    {
        void OnItemChanged(ItemInstance item, int amount, ItemChangedType type);
    }

    public interface IProgressActions
    {
        void OnGameDataChanged();
        void OnUpdateTime();
        void OnQuestChanged();
        void OnSquadChaned();
        void OnTaskChanged(TaskInstance task);
        void OnItemChanged(ItemInstance item, int amount, ItemChangedType type);
        void OnDayChanged();
        void OnAnomalyChanged();
    }
}

public interface IProbability
{
    float Probability { get; }
}

namespace Balance
{
    public interface ILifeTime
    {
        bool Infinite { get; }
        bool isCompleted { get; }
        /// <summary>
        /// NormalizedTime, remainTime and time can all be set, so an implementation must keep them
        /// consistent with one another.
        /// </summary>
        double NormalizedTime { get; set; }
        double remainTime { get; set; }
        double time { get; set; }
        double activeTime { get; }
        double prevActiveTime { get; }
        void Update(double dt);
        void Reset();
    }

    public interface ILifeTimeGetter
    {
        ILifeTime Create();
    }
}
