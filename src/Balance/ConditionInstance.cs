namespace Balance
{
    /// <summary>
    /// A condition bound to a game session (made by IConditionGetter.Create), asked whether it holds.
    /// </summary>
    public abstract class ConditionInstance
    {
        public abstract bool IsMet { get; }
    }
}
