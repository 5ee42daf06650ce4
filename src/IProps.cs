/*
 * Base component for interactive props. It holds a bounds collider and a task locator, exposes the
 * prop's position and whether its room is available, and leaves entity binding, interaction
 * points, task updates and availability to subclasses. A state change is routed by name to a
 * GameObjectStateController on the same object, and the task locator is then refreshed with that
 * state's tasks. Interaction points are gathered from the children once, and a single point is
 * created at the local origin when none exist.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using Balance;

public abstract class IProps : BaseBehavior, ITaskLocatorHolder
{
    [SerializeField]
    protected BoxCollider bounds;

    public TaskLocator Locator
    {
        get;
        protected set;
    }

    public BoxCollider Bounds
    {
        get
        {
            return this.bounds;
        }
    }

    public bool IsRoomAvailable
    {
        get
        {
            // A prop with no room counts as available.
            return this.Room == null || this.Room.IsAvailable;
        }
    }

    public Vector3 Position
    {
        get
        {
            return base.transform.position;
        }
    }

    public abstract ITaskHolder Holder
    {
        get;
    }

    public abstract RoomEntity Room { get; }

    public abstract PropsEntity BaseEntity { get; }

    public abstract bool IsAvailable { get; set; }

    protected InteractionPoint[] interactionPoints;

    protected void UpdateInteractionPoints()
    {
        // The scan runs only once per instance, so children added later are not picked up.
        // Inactive children are included.
        if (this.interactionPoints == null)
        {
            this.interactionPoints = base.GetComponentsInChildren<InteractionPoint>(true);
            if (this.interactionPoints.Length == 0)
            {
                GameObject gameObject = new GameObject();
                gameObject.name = "InteractionPoint";
                gameObject.transform.SetParent(base.transform);
                gameObject.transform.localPosition = Vector3.zero;
                InteractionPoint item = gameObject.AddComponent<InteractionPoint>();
                this.interactionPoints = new InteractionPoint[]
                {
                    item
                };
            }
        }
    }

    public InteractionPoint[] GetAllInteractionPoints()
    {
        this.UpdateInteractionPoints();
        return this.interactionPoints;
    }

    public abstract void Init(PropsEntity entity);

    public abstract InteractionPoint[] GetInteractionPoints();

    public abstract Type GetEntityType();

    /// <summary>
    /// Ignored outside play mode. The visual state is applied by name first, then the task locator
    /// is updated with that state's tasks.
    /// </summary>
    public void SetState(StatePropEntity.State state, bool force = false)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        this.SetState(state.Name, force);
        this.UpdateTaskLocator(state.TaskInstances);
    }

    public void SetState(string stateName, bool force = false)
    {
        // A null or empty name returns silently, with no controller call and no log.
        if (string.IsNullOrEmpty(stateName))
        {
            return;
        }
        GameObjectStateController component = base.GetComponent<GameObjectStateController>();
        if (component != null)
        {
            component.SetState(stateName, force);
        }
        else
        {
            LogModule<LogModuleConfigs.Global>.e("Object {0} does not have GameObjectStateController, but state {1} is assigned", new object[]
            {
                base.name,
                stateName
            });
        }
    }

    /// <summary>
    /// Editor button. If interactionPoints was already filled, the new point is not included in it.
    /// </summary>
    [InspectorButton]
    private void AddInteractionPoint()
    {
        GameObject gameObject = new GameObject("InteractionPoint");
        gameObject.AddComponent<InteractionPoint>();
        gameObject.SetParent(base.transform);
        gameObject.transform.localPosition = Vector3.zero;
    }

    public abstract void UpdateTaskLocator(List<TaskInstance> tasks);

    protected virtual void OnChangeBounds(BoxCollider oldBounds, BoxCollider newBounds)
    {
    }

    public void SetBounds(BoxCollider newBounds)
    {
        // Returning early on the same collider means OnChangeBounds runs only on a real change. It
        // receives the old collider before the field is replaced.
        if (bounds == newBounds)
            return;
        OnChangeBounds(bounds, newBounds);
        bounds = newBounds;
    }
}
