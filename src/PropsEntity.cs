using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;

/// <summary>
/// A prop in the base: its kind, where it stands on the grid (Position in cells, Angle in degrees
/// about up, Anchor the wall side it leans on), its room and its tasks. Instance is the scene
/// object once created.
/// </summary>
public class PropsEntity : ITaskHolder
{
    [FullInspector.NotSerialized]
    IProps instance;

    public PropsEntity()
    {
        this.Tasks = new List<TaskInstance>();
    }

    public PropsEntity(CommonProps props) : this()
    {
        this.Props = props;
    }

    public CommonProps Props { get; set; }
    public RoomEntity room { get; set; }
    public Vector2 Position { get; set; }
    public float Angle { get; set; }
    public GridAnchor Anchor { get; set; }
    public List<TaskInstance> Tasks { get; set; }
    public bool IsBlocked { get; set; }
    public bool IsTarget { get; set; }

    public IProps Instance
    {
        get { return this.instance; }
    }

    public IEnumerable<TaskTag> taskTags
    {
        get { return this.Props.taskTags; }
    }

    public string name
    {
        get { return this.Props.name; }
    }

    public string labelName
    {
        get { return this.Props.name; }
    }

    public string caption
    {
        get { return this.Props.name; }
    }

    public InteractionPoint[] points
    {
        get { return this.instance.GetInteractionPoints(); }
    }

    public Vector3 InstancePos
    {
        get { return this.instance != null ? this.instance.transform.position : B.ABC.ToWorld(this.Position); }
    }

    /// <summary>
    /// The centre of the prop's bounds, or its position without bounds.
    /// </summary>
    public Vector3 ColliderPos
    {
        get
        {
            if (this.instance == null || this.instance.Bounds == null)
            {
                return this.InstancePos;
            }
            return this.instance.Bounds.transform.TransformPoint(this.instance.Bounds.center);
        }
    }

    public GameObject InstanceGameObject
    {
        get { return this.instance != null ? this.instance.gameObject : null; }
    }

    public TaskLocator Locator
    {
        get { return this.instance != null ? this.instance.Locator : null; }
    }

    public Vector2Int GridPosition
    {
        get { return new Vector2Int(Mathf.FloorToInt(this.Position.x), Mathf.FloorToInt(this.Position.y)); }
    }

    public bool IsInSameRoom(RoomEntity room)
    {
        return this.room == room;
    }

    public void OnTaskCompleted(TaskInstance instance)
    {
        if (this.Tasks.Remove(instance) && this.instance != null)
        {
            this.instance.UpdateTaskLocator(this.Tasks);
        }
    }

    /// <summary>
    /// Builds the scene object from the props' prefab at the entity's place and binds it.
    /// </summary>
    public virtual GameObject CreateInstance()
    {
        var go = Object.Instantiate(this.Props.prefab, B.ABC.ToWorld(this.Position), Quaternion.AngleAxis(this.Angle, Vector3.up));
        this.Attach(go.GetComponent<IProps>());
        return go;
    }

    /// <summary>
    /// Binds the scene object made for this entity and gives it the locator of its tasks.
    /// </summary>
    void Attach(IProps instance)
    {
        this.instance = instance;
        instance.Init(this);
        instance.UpdateTaskLocator(this.Tasks);
    }

    public virtual void OnInstanceAvailable(bool available)
    {
    }

    /// <summary>
    /// The items the prop's tasks give when done; lootableOnly leaves out tasks that aren't
    /// Lootable.
    /// </summary>
    public IEnumerable<ItemInstance> LootItemInstances(bool lootableOnly)
    {
        return this.Tasks.Where(task => !lootableOnly || task.task.Lootable).SelectMany(task => task.Loot);
    }

    /// <summary>
    /// Removes the prop from its room or zone and destroys its scene object.
    /// </summary>
    public void DestroyProps()
    {
        if (this.room != null)
        {
            this.room.Props.Remove(this);
        }
        else
        {
            R.game.world.CurrentZone.OtherProps.Remove(this);
        }
        if (this.instance != null)
        {
            Object.Destroy(this.instance.gameObject);
            this.instance = null;
        }
    }

    /// <summary>
    /// Places a new prop of the given kind where the holder is, in the holder's room, with all the
    /// tasks of its kind, and builds its scene object.
    /// </summary>
    public static PropsEntity CreateAndAttach(CommonProps props, ITaskHolder holder)
    {
        var entity = new PropsEntity(props);
        entity.Position = B.ABC.ToGrid(holder.InstancePos);
        entity.room = holder.room;
        if (entity.room != null)
        {
            entity.room.Props.Add(entity);
        }
        else
        {
            R.game.world.CurrentZone.OtherProps.Add(entity);
        }
        entity.Tasks.AddRange(props.AllTasks.Select(task => new TaskInstance(task, entity)));
        entity.CreateInstance();
        return entity;
    }
}
