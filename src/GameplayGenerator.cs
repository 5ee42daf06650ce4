using System.Collections.Generic;
using System.Linq;
using Balance;
using DungeonArchitect;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Fills a laid-out zone with props: doors on the door shapes, windows, the blocker before the next
/// zone and the entrance from the previous one, furniture in the rooms, and the tasks the zone's
/// task tables give each prop. Places the squad at the start of the first zone.
/// </summary>
public class GameplayGenerator
{
    readonly ArcticBaseEntity world;
    readonly ArcticBaseConfig config;
    readonly PMRandom als;
    readonly ShapeGenerator shapeGenerator;

    public GameplayGenerator(ArcticBaseEntity world, ArcticBaseConfig config, PMRandom als, ShapeGenerator shapeGenerator)
    {
        this.world = world;
        this.config = config;
        this.als = als;
        this.shapeGenerator = shapeGenerator;
    }

    public void Generate(ZoneEntity zone, Random rand)
    {
        var zoneConfig = zone.Shape.config;
        zone.ChoosenTargetBudget = zoneConfig.TargetBudgets[rand.Next(zoneConfig.TargetBudgets.Count)];
        foreach (var building in zone.Buildings)
        {
            foreach (var door in building.Shape.roomConections)
            {
                var props = door.roomB == null ? zoneConfig.OutsideDoor : zoneConfig.InsideDoor;
                var entity = new DoorEntity(props, door);
                entity.Tasks.AddRange(props.tasks.Select(task => new TaskInstance(task, entity)));
                Place(entity, door.gridPosition, door.anchor);
                entity.room = door.roomA.entity;
                entity.room.Props.Add(entity);
            }

            foreach (var window in building.Shape.windows)
            {
                var entity = CreateEntity(zoneConfig.Window);
                Place(entity, window.position, window.anchor);
                var inside = entity.Position - (Vector2)GridShape.GridAnchorToDirection(window.anchor) * 0.5f;
                entity.room = building.Rooms.First(room => room.Shape.border.ContainsPoint(inside));
                entity.room.Props.Add(entity);
            }

            foreach (var room in building.Rooms)
            {
                this.Furnish(zone, room, zoneConfig, rand);
            }
        }

        foreach (var door in this.world.shape.shape.InsideDoorShapes)
        {
            if (door.roomA == zone.Shape.shape)
            {
                var blocker = CreateEntity(zoneConfig.Blocker);
                Place(blocker, door.gridPosition, door.anchor);
                zone.Blockers.Add(blocker);
            }
            else if (door.roomB == zone.Shape.shape)
            {
                var entrance = CreateEntity(zoneConfig.Entrance);
                Place(entrance, door.gridPosition, GridShape.ReversedAnchor(door.anchor));
                zone.Entrances.Add(entrance);
            }
        }

        var tables = zoneConfig.TaskTables.Select(table => new TaskProbabilityContainer(table)).ToList();
        foreach (var props in zone.AllProps)
        {
            foreach (var table in tables.Where(table => table.IsMet(props)))
            {
                props.Tasks.AddRange(table.GetTasks(props).Select(task => new TaskInstance(task, props)));
            }
        }

        // The chosen budget's items go into the loot of random tasks of the kinds the budget names.
        foreach (var budget in ((ItemBudgetTable)zone.ChoosenTargetBudget).GenerateItems(rand, this.world.squad.Heroes.Count))
        {
            var tasks = zone.AllProps.SelectMany(props => props.Tasks).Where(task => budget.tasks != null && budget.tasks.Any(t => t.task == task.task)).ToList();
            for (int count = budget.count; count > 0 && tasks.Count > 0;)
            {
                var task = tasks[rand.Next(tasks.Count)];
                var range = budget.tasks.First(t => t.task == task.task).amount;
                var amount = Mathf.Min(count, rand.Next(range.min, range.max + 1));
                task.CustomPostAction = task.CustomPostAction ?? new ComplexAction();
                task.CustomPostAction.AddAction(new AddSpecificItemsAction(new[] { new ItemInstance(budget.item, amount) }));
                count -= Mathf.Max(amount, 1);
            }
        }
    }

    /// <summary>
    /// Puts the squad's heroes side by side on the street at the start of the zone.
    /// </summary>
    public void PlaceSquad(ZoneEntity zone)
    {
        var street = zone.Shape.Lanes[0];
        var heroes = this.world.squad.Heroes;
        for (int i = 0; i < heroes.Count; i++)
        {
            var cell = street[Mathf.Min(1 + i, street.Count - 1)];
            heroes[i].SetEntityPos(this.config.ToWorld(cell + new Vector2(0.5f, 0.5f)));
        }
    }

    /// <summary>
    /// The entity class a props kind plays as. A prop with states has the tasks of its current
    /// state, any other the tasks of its kind.
    /// </summary>
    public static PropsEntity CreateEntity(CommonProps props)
    {
        var fuel = props as FuelProps;
        if (fuel == null && props.states != null && props.states.Length > 0)
        {
            return new StatePropEntity(props);
        }

        PropsEntity entity;
        if (fuel == null)
        {
            entity = new PropsEntity(props);
        }
        else if (fuel.Kind == FuelProps.FuelKind.Generator)
        {
            entity = new GeneratorEntity(fuel);
        }
        else if (fuel.Kind == FuelProps.FuelKind.Furnace)
        {
            entity = new FurnaceEntity(fuel);
        }
        else
        {
            entity = new FuelEntity(fuel);
        }
        entity.Tasks.AddRange(props.tasks.Select(task => new TaskInstance(task, entity)));
        return entity;
    }

    /// <summary>
    /// Stands a prop in the middle of the wall segment starting at gridPosition, turned along the
    /// wall like the wall markers.
    /// </summary>
    static void Place(PropsEntity entity, Vector2Int gridPosition, GridAnchor anchor)
    {
        var along = GridShape.GridAnchorToDirection(anchor).x != 0 ? new Vector2(0f, 0.5f) : new Vector2(0.5f, 0f);
        entity.Position = (Vector2)gridPosition + along;
        entity.Anchor = anchor;
        entity.Angle = GridShape.GridAnchorToAngle(anchor) + 90f;
    }

    /// <summary>
    /// Stands each furniture kind the room's tag calls for at free random points of the room, a
    /// cell clear of the walls, turned as the kind allows; a kind placed once a zone is left out
    /// where the zone already holds it, its place drawn all the same.
    /// </summary>
    void Furnish(ZoneEntity zone, RoomEntity room, ArcticZoneConfig zoneConfig, Random rand)
    {
        foreach (var furniture in zoneConfig.Furniture.Where(f => f.roomTag == null || f.roomTag == room.Tag))
        {
            int count = rand.Next(furniture.minCount, furniture.maxCount + 1);
            for (int i = 0; i < count; i++)
            {
                var entity = CreateEntity(furniture.props);
                entity.Position = room.Shape.border.GetRandomPointIn(rand, Vector2.one);
                if (furniture.props.RotateFurniture)
                {
                    var step = furniture.props.RotationStep > 0 ? furniture.props.RotationStep : 90;
                    var steps = (int)(furniture.props.MaxAngle / step);
                    entity.Angle = rand.Next(-steps, steps + 1) * step;
                }
                if (furniture.oncePerZone && zone.AllProps.Any(props => props.Props == furniture.props))
                {
                    continue;
                }
                entity.room = room;
                room.Props.Add(entity);
            }
        }
    }
}
