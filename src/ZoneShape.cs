using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// One zone of the base: its outline (shape), the buildings in it and the lanes between them.
/// Inspection parents what is shown while the zone is current, hiddenZoneInspection what is shown
/// while it is not.
/// </summary>
[Serializable]
public class ZoneShape
{
    public RoomShape shape;
    public List<BuildingShape> buildings = new List<BuildingShape>();
    public List<List<Vector2Int>> Lanes = new List<List<Vector2Int>>();
    public Balance.ArcticZoneConfig config;

    [NonSerialized]
    public ZoneEntity entity;

    [NonSerialized]
    public GameObject Inspection;
    [NonSerialized]
    public GameObject hiddenZoneInspection;

    public ZoneShape()
    {
        this.shape = new RoomShape();
    }

    public ZoneShape(GridShape border)
    {
        this.shape = new RoomShape(border, null);
    }

    public IEnumerable<DoorShape> doors
    {
        get { return this.buildings.SelectMany(building => building.roomConections); }
    }

    public IEnumerable<WindowShape> Windows
    {
        get { return this.buildings.SelectMany(building => building.windows); }
    }
}
