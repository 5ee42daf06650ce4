using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;

/// <summary>
/// A zone in play: its buildings, the props outside them (lanterns, blockers on the way to the
/// next zone, entrances from the previous one and the rest), its anomaly and its QTE history.
/// </summary>
public class ZoneEntity : IUpdatable
{
    public bool fuelWasSpecified;

    public ZoneEntity(ZoneShape shape, AnomalyScale anomaly)
    {
        this.Shape = shape;
        shape.entity = this;
        this.Anomaly = anomaly;
        this.Buildings = new List<BuildingEntity>();
        this.OtherProps = new List<PropsEntity>();
        this.Lanterns = new List<PropsEntity>();
        this.Blockers = new List<PropsEntity>();
        this.Entrances = new List<PropsEntity>();
        this.QteController = new QTEController();
    }

    public ZoneShape Shape { get; private set; }
    public List<BuildingEntity> Buildings { get; private set; }
    public List<PropsEntity> OtherProps { get; private set; }
    public List<PropsEntity> Lanterns { get; private set; }
    public List<PropsEntity> Blockers { get; private set; }
    public List<PropsEntity> Entrances { get; private set; }
    public AnomalyScale Anomaly { get; private set; }
    public QTEController QteController { get; private set; }
    public BalanceObject ChoosenTargetBudget { get; set; }

    /// <summary>
    /// The rooms inside the zone's buildings.
    /// </summary>
    public List<RoomEntity> Rooms
    {
        get { return this.Buildings.SelectMany(building => building.Rooms).ToList(); }
    }

    /// <summary>
    /// The street room around each building.
    /// </summary>
    public IEnumerable<RoomEntity> StreetRooms
    {
        get { return this.Buildings.Select(building => building.StreetRoom).Where(room => room != null); }
    }

    public IEnumerable<RoomEntity> AllRooms
    {
        get { return this.Rooms.Concat(this.StreetRooms); }
    }

    public IEnumerable<PropsEntity> AllProps
    {
        get
        {
            return this.AllRooms.SelectMany(room => room.Props)
                .Concat(this.OtherProps)
                .Concat(this.Lanterns)
                .Concat(this.Blockers)
                .Concat(this.Entrances);
        }
    }

    /// <summary>
    /// Burns the fuel of the props outside the buildings' rooms; the rooms run with their
    /// buildings.
    /// </summary>
    public void UpdateTime(double time)
    {
        var props = this.StreetRooms.SelectMany(room => room.Props)
            .Concat(this.OtherProps)
            .Concat(this.Blockers)
            .Concat(this.Entrances);
        foreach (var fuel in props.OfType<FuelEntity>().ToList())
        {
            fuel.Update(time);
        }
    }
}
