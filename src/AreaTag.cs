/// <summary>
/// Three tags an area can carry: mirrored, not mirrored or removable.
/// </summary>
public enum AreaTag
{
    Mirrored,
    NotMirrored,
    Removable
}
