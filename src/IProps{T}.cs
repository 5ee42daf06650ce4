/*
 * Binds a prop's scene object to its typed entity and keeps the object's visibility, task locator
 * and highlight outline in step with that entity. Init runs once per instance: it sets the entity,
 * hooks up child interface panels and any pouch pool, merges static meshes, then matches
 * availability to the room. UpdateTaskLocator creates the task locator on first need and rebuilds
 * it afterwards. When the locator is first created, it attaches the contour highlighter to the
 * current bounds and lets a RoomSituationObserver hand over the light changes it queued while no
 * locator existed.
 */
using System;
using UnityEngine;
using System.Linq;
using FullInspector;
using Balance;
using Task = Balance.Task;

[InspectorCollapsedByDefault]
public abstract class IProps<T> : IProps where T : PropsEntity
{
	[NotSerialized]
	public T Entity { get; private set; }

	public override PropsEntity BaseEntity
	{
		get { return Entity; }
	}

	public override ITaskHolder Holder
	{
		get { return Entity; }
	}

	public override RoomEntity Room
	{
		get { return Entity != null ? Entity.room : null; }
	}

	public override bool IsAvailable
	{
		get
		{
			return gameObject.activeInHierarchy;
		}
		set
		{
			// Setting the same value again does nothing, so the locator, light and entity
			// callbacks fire only on a real change.
			if (value == gameObject.activeInHierarchy)
			{
				return;
			}

			if (value)
			{
				// The locator is refreshed before the object becomes active, and its light is
				// updated only after activation.
				UpdateTaskLocator(Entity.Tasks);
			}
			gameObject.SetActive(value);
			if (value && Locator != null)
			{
				Locator.UpdateLight();
			}
			Entity.OnInstanceAvailable(value);
		}
	}

	public override System.Type GetEntityType()
	{
		return typeof(T);
	}

	public override InteractionPoint[] GetInteractionPoints()
	{
		UpdateInteractionPoints();
		// Points on inactive child objects are dropped, so a disabled point is never offered for
		// interaction.
		return interactionPoints.FindAll(point => point.gameObject.activeInHierarchy);
	}

	void Combine()
	{
		var props = Entity.Props;

		if (!props.AvoidCombineMesh)
		{
			if (!(props is LanternProps))
			{
				// Meshes are merged only for plain props: no AvoidCombineMesh flag, not a lantern,
				// no states and no tasks. Each of those cases needs its child renderers kept
				// apart.
				if (!(props.states != null && props.states.Length > 0))
				{
					if (props.AllTasks.Any() == false)
					{
						// The merged mesh is stored on the shared props definition, so the first
						// instance builds it and later instances of the same props reuse it.
						if (props.combinedMesh == null)
						{
							props.combinedMesh = CombineChildren.Combine(gameObject);
						}
						CombineChildren.Apply(props.combinedMesh, gameObject, false, props.castShadow ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off);
					}
				}
			}
		}
	}

	public override void Init(PropsEntity entity)
	{
		// An entity already assigned is kept, so a repeated Init with another entity does not
		// rebind the instance.
		Entity = Entity ?? (T)entity;
		// A keypad or recipe board on the prop knows its prop before it wakes and makes its password.
		GetComponentsInChildren<PropsInterfaceUI>(true).ForEach(ui => { ui.Ctor(this); ui.SetActive(true); });
		// A pouch holds its items in a pool of its own, which the prop's entity owns.
		var pouch = GetComponent<ItemsPoolComponent>();
		if (pouch != null)
			pouch.Ctor(new ItemsPool(pouch.Capacity), entity.caption, entity);

		Combine();

		OnInit();
	}

	public override void UpdateTaskLocator(System.Collections.Generic.List<TaskInstance> tasks)
	{
		// An empty task list only rebuilds an existing locator and never creates one. Fuel
		// entities are the exception: they get a locator even with no tasks.
		if (tasks.Count == 0 && !(Entity is FuelEntity))
		{
			if (Locator != null)
			{
				Locator.RebuildTasksAnyway(tasks);
			}
			return;
		}

		if (Locator == null)
		{
			Profile.Interval("locator = Instantiate");
			Locator = Instantiate(B.res.prefabs.taskLocator.asset);
			Locator.SetParent(this);
			Profile.Interval("locator.Init");
			Locator.Init(Entity, tasks, null, this);
			// The new locator is not yet linked to a highlighter, so one is attached to the
			// current bounds.
			ChangeBounds(null, bounds);
			var observer = GetComponent<RoomSituationObserver>();
			if (observer != null)
			{
				observer.UpdateLighting();
			}
		}
		else
		{
			Profile.Interval("locator.RebuildTasks");
			Locator.RebuildTasks(tasks);
		}
		Profile.IntervalEnd();
	}

	protected virtual void OnInit()
	{
		// A window keeps its own availability. Every other prop in a room copies the room's
		// availability.
		if (Room != null)
		{
			if (!(Entity.Props is WindowProps))
			{
				IsAvailable = Room.IsAvailable;
			}
		}
	}

	void ChangeBounds(BoxCollider oldBounds, BoxCollider newBounds)
	{
		ContourHighlighter highlighter = null;
		if (oldBounds != null)
		{
			// Any outline left on the old bounds object is removed so it does not stay behind
			// after the bounds change.
			var highlighterOld = oldBounds.gameObject.GetComponent<ContourHighlighter>();
			if (highlighterOld != null)
			{
				Destroy(highlighterOld);
			}
		}
		if (newBounds != null)
		{
			highlighter = newBounds.gameObject.AddComponent<ContourHighlighter>();
			highlighter.Init();
		}
		if (Locator != null)
		{
			// When there are no new bounds, the locator receives a null highlighter.
			Locator.SetProxy(highlighter);
		}
	}

	protected override void OnChangeBounds(BoxCollider oldBounds, BoxCollider newBounds)
	{
		if (Entity != null)
		{
			UpdateTaskLocator(Entity.Tasks);
		}
		ChangeBounds(oldBounds, newBounds);
	}
}
