/// <summary>
/// None is 0 and the default; the directions then run Right, Down, Left, Up, from 1 to 4, and Center is 5.
/// </summary>
public enum GridAnchor
{
    None = 0,
    Right = 1,
    Down = 2,
    Left = 3,
    Up = 4,
    Center = 5
}

public struct OutsideWall
{
    public int cellId;
    public GridAnchor anchor;
}
