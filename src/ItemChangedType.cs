/// <summary>
/// What happened to an item, as reported to IProgressActions.OnItemChanged.
/// </summary>
public enum ItemChangedType
{
    Add,
    Use,
    SetForUse,
    Lock,
    Unlock
}
