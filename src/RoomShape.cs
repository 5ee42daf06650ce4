using System;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// One room of a building on the grid: its border and tag, and the scene parents its floor, roof
/// and wall markers are built under.
/// </summary>
[Serializable]
public class RoomShape
{
    public GridShape border;
    public RoomTag tag;
    /// <summary>
    /// Index of the room's light layer, different from its neighbours' where possible.
    /// </summary>
    public int lightLayer;

    [NonSerialized]
    public RoomEntity entity;
    [NonSerialized]
    public GameObject floor;
    [NonSerialized]
    public GameObject roof;
    [NonSerialized]
    public GameObject walls;

    public RoomShape()
    {
        this.border = new GridShape();
    }

    public RoomShape(GridShape border, RoomTag tag)
    {
        this.border = border;
        this.tag = tag;
    }

    /// <summary>
    /// A random world point in the room, at least margin world units from its walls.
    /// </summary>
    public Vector3 GetRandomPointIn(Random rand, float margin)
    {
        var offset = Vector2.one * (margin / B.ABC.GridCellSize);
        return B.ABC.ToWorld(this.border.GetRandomPointIn(rand, offset));
    }

    public void ApplyOffset(Vector2Int offset)
    {
        this.border.ApplyOffset(offset);
    }
}
