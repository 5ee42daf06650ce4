using System.Collections.Generic;
using UnityEngine;

public static class DoorShapeExtensions
{
    /// <summary>
    /// True when a door sits on the wall segment starting at gridPosition on the same wall line,
    /// seen from either side.
    /// </summary>
    public static bool HasDoorWithSameAnchor(this IEnumerable<DoorShape> doors, Vector2Int gridPosition, GridAnchor anchor)
    {
        foreach (var door in doors)
        {
            if (door.gridPosition == gridPosition && GridShape.IsSameAnchor(door.anchor, anchor))
            {
                return true;
            }
        }
        return false;
    }
}
