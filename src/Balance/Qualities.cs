/*
 * Builds condition instances for a session environment, and reports whether all of an owner's
 * conditions are met.
 */
namespace Balance
{
    public interface IConditionGetter
    {
        ConditionInstance Create(IGameSessionEnvironment env);
    }

    public interface IConditionOwner
    {
        bool IsAllMet { get; }
    }
}
