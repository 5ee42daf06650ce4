/*
 * Represents one building as a list of rooms, plus door and window views filtered from those
 * rooms' props. Update first recomputes the heat and cold each room receives from the other rooms,
 * then updates every room.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Balance;

public class BuildingEntity
{
    public BuildingEntity()
    {
        Rooms = new List<RoomEntity>();
    }

    public String Name { get; set; }
    public BuildingShape Shape { get; set; }
    public ArcticBaseEntity ArcticBase { get; set; }
    public RoomEntity StreetRoom { get; set; }
    public List<RoomEntity> Rooms { get; private set; }
    public BuildingTemplateBudget CustomBudget { get; set; }

    public IEnumerable<DoorEntity> OutsideDoors
    {
        get
        {
            // A door whose Shape has no roomB opens to the outside. Props with DoorProps are cast
            // to DoorEntity, and a failed cast yields null.
            var doors = Rooms.SelectMany(r => r.Props.FindAll(prop => prop.Props is DoorProps && (prop as DoorEntity).Shape.roomB == null));
            foreach (var d in doors)
            {
                yield return d as DoorEntity;
            }
        }
    }

    public IEnumerable<DoorEntity> AllDoors
    {
        get
        {
            var doors = Rooms.SelectMany(r => r.Props.FindAll(prop => prop.Props is DoorProps));
            foreach (var d in doors)
            {
                yield return d as DoorEntity;
            }
        }
    }

    public IEnumerable<PropsEntity> Windows
    {
        get
        {
            return Rooms.SelectMany(r => r.Props.FindAll(prop => prop.Props is WindowProps));
        }
    }

    /// <summary>
    /// Yields nothing when the room does not belong to this building. Otherwise it yields doors on
    /// either side of that room.
    /// </summary>
    public IEnumerable<DoorEntity> GetDoorsForRoom(RoomEntity room)
    {
        if (Rooms.Contains(room))
        {
            foreach (var door in AllDoors)
            {
                if ((door.Shape.roomA == room.Shape) || (door.Shape.roomB == room.Shape))
                {
                    yield return door;
                }
            }
        }
    }

    public void SyncState()
    {
        foreach (var r in Rooms)
        {
            r.SyncState();
        }
    }

    public void Update(double time)
    {
        NormalizeTemperature();
        foreach (var r in Rooms)
        {
            r.Update(time);
        }
    }

    /// <summary>
    /// The received values are reset, then every room with nonzero heat or freeze pushes to every
    /// other room. Received heat is the maximum of the others' heat, and received freeze is the
    /// minimum. Because freeze starts at 0, only negative freeze values register. For example, with
    /// heat A=5, B=3 and C=0, C receives 5, A receives 3 and B receives 5. A room never receives
    /// from itself.
    /// </summary>
    public void NormalizeTemperature()
    {
        foreach (var room1 in Rooms)
        {
            room1.HeatRecieveTemperature = 0;
            room1.FreezeRecieveTemperature = 0;
        }

        foreach (var room1 in Rooms)
        {
            var heatTemperature = room1.HeatTemperature;
            var freezeTemperature = room1.FreezeTemperature;
            if (heatTemperature == 0 && freezeTemperature == 0)
                continue;
            foreach (var room2 in Rooms)
            {
                if (room1 == room2)
                    continue;
                room2.HeatRecieveTemperature = Mathf.Max(room2.HeatRecieveTemperature, heatTemperature);
                room2.FreezeRecieveTemperature = Mathf.Min(room2.FreezeRecieveTemperature, freezeTemperature);
            }
        }
    }

    public string PrintInfo()
    {
        var s = "\n[Building] ";
        s += Name;
        s += "\nRooms " + Rooms.Count;
        foreach (var room in Rooms)
        {
            s += "\n\t" + room.PrintInfo();
        }
        s += "\n";

        return s;
    }

    /// <summary>
    /// Returns the neighbor coefficient when the two rooms are directly connected, in either order.
    /// Any other pair in the building gets the in-building coefficient.
    /// </summary>
    float GetTemperatureTransferMultiplier(RoomEntity r1, RoomEntity r2)
    {
        foreach(var rc in Shape.roomConections)
        {
            if(rc.roomA == r1.Shape && rc.roomB == r2.Shape
                || rc.roomA == r2.Shape && rc.roomB == r1.Shape)
            {
                return B.worldGeneration.ArcticBaseConfig.Temperature.PassHeatNeighborCoeff;
            }
        }
        return B.worldGeneration.ArcticBaseConfig.Temperature.PassHeatInBuildingCoeff;
    }
}
