using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// A building on the grid: its outline, its rooms, and the doors that join them. A door whose roomB
/// is null leads outside. The whole base uses one too, with the zones' doors and no rooms of its own.
/// </summary>
[Serializable]
public class BuildingShape
{
    public GridShape border;
    public List<RoomShape> rooms = new List<RoomShape>();
    public List<DoorShape> roomConections = new List<DoorShape>();
    public List<WindowShape> windows = new List<WindowShape>();
    /// <summary>
    /// The ring of street around the building, the shape of its street room.
    /// </summary>
    public RoomShape street;
    public BuildingTag tag;
    public Texture2D texture;
    public ZoneShape zone;

    [NonSerialized]
    public BuildingEntity entity;

    [NonSerialized]
    public GameObject walls;

    public BuildingShape()
    {
        this.border = new GridShape();
    }

    public BuildingShape(GridShape border)
    {
        this.border = border;
    }

    public IEnumerable<DoorShape> InsideDoorShapes
    {
        get { return this.roomConections.Where(door => door.roomB != null); }
    }

    public void ApplyOffset(Vector2Int offset)
    {
        this.border.ApplyOffset(offset);
        foreach (var room in this.rooms)
        {
            room.ApplyOffset(offset);
        }
        if (this.street != null)
        {
            this.street.ApplyOffset(offset);
        }
        foreach (var door in this.roomConections)
        {
            door.gridPosition += offset;
        }
        for (int i = 0; i < this.windows.Count; i++)
        {
            var window = this.windows[i];
            window.position += offset;
            this.windows[i] = window;
        }
    }
}
