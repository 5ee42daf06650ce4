using System;
using UnityEngine;

/// <summary>
/// A one-cell door on the wall segment that starts at gridPosition. anchor is the wall's side of
/// roomA; roomB is null for a door leading outside. angle turns the door mesh along its wall, the
/// anchor's angle plus 90. blockerWidth and blockerHeight size the blocker of a door between zones.
/// </summary>
[Serializable]
public class DoorShape
{
    public RoomShape roomA;
    public RoomShape roomB;
    public GridAnchor anchor;
    public float angle;
    public Vector2Int gridPosition;
    public int blockerWidth;
    public int blockerHeight;

    public DoorShape(RoomShape roomA, RoomShape roomB, Vector2Int gridPosition, GridAnchor anchor)
    {
        this.roomA = roomA;
        this.roomB = roomB;
        this.gridPosition = gridPosition;
        this.anchor = anchor;
        this.angle = (GridShape.GridAnchorToAngle(anchor) + 90f) % 360f;
    }

    /// <summary>
    /// True when the door joins the two rooms, in either order.
    /// </summary>
    public bool IsSame(RoomShape a, RoomShape b)
    {
        return (this.roomA == a && this.roomB == b) || (this.roomA == b && this.roomB == a);
    }
}
