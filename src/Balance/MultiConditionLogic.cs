namespace Balance
{
    /// <summary>
    /// How a multi-condition joins its conditions: any of them or all of them.
    /// </summary>
    public enum MultiConditionLogic
    {
        Any,
        All
    }
}
