using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using Balance;
using UnityEngine.UI;
using Rand = UnityEngine.Random;
using UniLinq;


public class TaskLocator : MonoBehaviour 
{
	// Internal: All attached tasks for this locator
	protected List<TaskLocatorButton> buttonTasks = new List<TaskLocatorButton> ();
	// Exported: Moving time of the active task button
	[SerializeField] float moveTime = 0.33333334f;
	// Exported: moveOffset is the position of task locator with moved task when a player selects certain task. Expose it to adjust offset from an object to task.
	[SerializeField] Vector2 moveOffset;
	// Exported: Parent for TaskButtons, must have TaskLocatorRadialLayout - arranges task indicators radially.
	[SerializeField] protected GameObject content;
	// Exported: Masking resizer rectTransform
	[SerializeField] protected RectTransform resizer;
	// Exported: Contains fuel bar and logo
	[SerializeField] protected GameObject progressContent;
	// Exported: Whether to depict the task indicator when player is not owner of the locator object
	[SerializeField] bool showIgnoreLight;
	[SerializeField] float appearanceTime;
	// All tasks which will be added
	protected List<TaskInstance> newTasks;
	// Owner of the task locator
	protected ITaskHolder holder;
	// IProps of the tasks owner, if an owner is a prop entity
	protected IProps iprops;
	// Object for contouring on mouse over. Must be available for highlighter
	protected ContourHighlighter proxy;
	// Coroutine for appearance/disappearance of the locator
	Coroutine coroutine;
	// Task which must be started (clicked) as soon as the locator shows its tasks
	KeyValuePair<TaskInstance, Hero>? taskToStart = null;
	// Progress button - fuel indicator
	TaskLocatorButton progressButton = null;
	TaskLocatorButton ProgressButton {
		get {
			if(FuelHolder == null) {
				return null;
			}
			// Created once, lazily, on first access, and then reused. The null check above means
			// it is never built for holders without fuel.
			if(progressButton == null) {
				var icon = B.res.GetTaskIconResource(FuelHolder.IconTag);
				var button = (Instantiate(icon.animatedIcon ? B.gameSettings.resourcesSettings.prefabs.taskLocatorButtonAnimated.asset : B.gameSettings.resourcesSettings.prefabs.taskLocatorButton.asset) as TaskLocatorButton);
				button.SetParent(progressContent);
				button.Ctor(icon, holder.points, null, false);
				progressButton = button;
			}
			return progressButton;
		}
	}
	// Button of the task which is currently performed by a character
	TaskLocatorButton activeTaskButton;
	public IEnumerable<TaskLocatorButton> TaskButtons {
		get {
			return buttonTasks;
		}
	}

	// For internal usage
	TaskLocatorRadialLayout layout;

	// Label with the holder name
	PropsLabel propsLabel;

	public Vector3 MoveOffset {
		get {
			return moveOffset;
		}
		set {
			moveOffset = value;
		}
	}
		
	// Returns an active task
	public Task ActiveTask {
		get {
			return (activeTaskButton == null) ? null : activeTaskButton.CurrentTask.task;
		}
	}

	// Is active button moved to the target position
	public bool IsActiveButtonOnPlace {
		get {
			return HasActiveTask && activeTaskButton.transform.localPosition == activeButtonTarget;
		}
	}

	// Has selected (fired) task which must be moved
	public bool HasActiveTask {
		get {
			return (activeTaskButton != null);
		}
	}
	// Task locator will show tasks even there is no accessible tasks
	public bool ShouldShowAnyway { get; set; }

	// Collider whose center is used as the locator position
	public Collider positionCollider;

	// Target position of the active task button
	Vector3 activeButtonTarget;

	// Distance the active task button has to move to its target
	float moveDistance;

	// Initial distance of the layout
	float layoutDistance;

	// Is tasks contouring (highlight used to show tasks)
	bool isHighlighted;
	public bool IsHighlighted {
		get {
			return isHighlighted;
		}
		// The contour color is applied whenever the value changes, including when it is switched
		// off. The light contour is then reapplied only on switch-off.
		protected set {
			if(isHighlighted == value) {
				return;
			}
			isHighlighted = value;
			if(proxy != null) {
				proxy.ContourOn(B.gameSettings.visual.selection.HighlightColor, 0f, 0.25f);
			}
			if(proxy != null) {
				proxy.SetSeeThroughPermanentOn(value);
			}
			if(!value) {
				SetLightContour(lighting);
			}
		}
	}


	// Holder of the fuel: the anabiosis entity of a character or the holder itself
	public FuelEntity FuelHolder {
		get {
			return (holder is CharacterEntity) ? (holder as CharacterEntity).AnabiosisEntity : holder as FuelEntity;
		}
	}

	ZeroCounterTrigger lighting;
	public bool IsLight {
		get {
			return lighting;
		}
	}

	// Assigns the hero to the button of the given task
	public bool SetCurrentHero(TaskInstance task, Hero hero) {
		// Holders with an IntercomUI child report success without touching any button.
		if(holder.InstanceGameObject != null && holder.InstanceGameObject.GetComponentInChildren<IntercomUI>() != null)
			return true;
		
		RebuildTasks();
		// SingleOrDefault throws if more than one button holds the same task instance.
		TaskLocatorButton button = TaskButtons.SingleOrDefault (b => b.CurrentTask == task);
		if (button != null) {
			button.CurrentCharacter = hero;
			return true;
		}
		return false;
	}

	// Remembers the task to be started when the locator shows its tasks
	public void StartTask(TaskInstance task, Hero hero) {
		if(taskToStart == null) {
			taskToStart = new KeyValuePair<TaskInstance, Hero>(task, hero);
		}
	}

	public void ClickButton(TaskInstance task, Hero hero, bool sendClick = false) {
		TaskLocatorButton button;
		// The button for the pending task may not exist yet, so the current tasks are rebuilt;
		// RebuildTasks(List) appends the pending task to them.
		if(taskToStart != null && !buttonTasks.Any(b => b.CurrentTask == task)) {
			RebuildTasks(buttonTasks.Select(b => b.CurrentTask).ToList());
		}
		button = buttonTasks.Find(b => b.CurrentTask == task);
		if(button == null) {
			Logger.e("Button with requested task({0}) is not found!", task.task.name);
			return;
		}
		button.Click(hero, false, sendClick);
	}
		
	public void Attach(GameObject obj) {
		obj.SetParent(resizer);
	}

	public bool IsVisible(ITaskHolder holder) {
		var me = this.holder as CharacterEntity;
		var you = holder as CharacterEntity;
		// The same-room check is skipped only when both holders are characters and this one is an
		// NPC.
		if(me == null || you == null || !(me.Instance is NPC)) {
			if(!holder.IsInSameRoom(this.holder.room)) {
				return false;
			}
		}
		// Any wall between the two holders hides the target, unless the target is a window prop on
		// the same grid cell as the nearest wall.
		var w = ClosestWallBetween(this.holder.ColliderPos, holder.ColliderPos);
		if(w != null) {
			var ppe = holder as PropsEntity;
			return ppe != null && ppe.Props is WindowProps && B.ABC.ToGridInt(ppe.ColliderPos) == B.ABC.ToGridInt(w.transform.position);
		}
		return true;
	}

	/// <summary>
	/// A shared buffer lets the raycast avoid allocations. Hits beyond 100 are dropped.
	/// </summary>
	static RaycastHit[] wallHits = new RaycastHit[100];

	WallTile ClosestWallBetween(Vector3 start, Vector3 end) {
		WallTile wall = null;
		int count;
		float dist = float.MaxValue;
		Debug.DrawLine(start, end, Color.red);
		count = Physics.RaycastNonAlloc(start, (end - start).normalized, wallHits, (end - start).magnitude);
		for(int i = 0; i < count; ++i) {
			RaycastHit hit = wallHits[i];
			var w = hit.transform.gameObject.GetComponent<WallTile>();
			if(w != null && hit.distance < dist) {
				dist = hit.distance;
				wall = w;
			}
		}
		return wall;
	}

	// Rebuilds tasks in any case
	public void RebuildTasksAnyway(List<TaskInstance> tasks) {
		if(!RebuildTasks(tasks)) {
			// When RebuildTasks returns false, we must enforce to rebuild tasks if we have newTasks cached
			RebuildTasks();
		}
	}

	// Rebuilds cached tasks if there are any
	public void RebuildTasks() {
		if(newTasks == null) {
			return;
		}
		RebuildTasksInternal(newTasks);
		newTasks = null;
	}

	// Forcely or conditionally rebuilds tasks. Forcely if can build immediately.
	public bool RebuildTasks(List<TaskInstance> tasks) {
		// The pending task is appended so its button exists when ClickButton runs for it. Note
		// that this changes the caller's list.
		if(taskToStart != null) {
			if(!tasks.Contains(taskToStart.Value.Key)) {
				tasks.Add(taskToStart.Value.Key);
			}
		}
		// While hidden or not meant to show, the list is cached in newTasks and built later by
		// RebuildTasks() from Work. Only the last cached list is kept.
		if(!resizer.gameObject.activeInHierarchy || !ShouldShowButton()) {
			newTasks = tasks;
			// Even if we don't build tasks, refresh light glow
			SetLightContour(lighting);
			return false;
		}
		RebuildTasksInternal(tasks);
		return true;
	}

	void RebuildTasksInternal(List<TaskInstance> tasks) {

		if(propsLabel != null) {
			propsLabel.SetText(holder.labelName);
		}
		foreach(var a in buttonTasks) {
			Destroy(a.gameObject);
		}

		content.transform.DestroyAllChildren(false);
		if(progressContent != null) {
			progressContent.transform.DestroyAllChildren(false);
		}

		// Add tasks
		tasks = tasks ?? new List<TaskInstance>();
		buttonTasks = new List<TaskLocatorButton>(tasks.Count);
		for(int i = 0; i < tasks.Count; i++) {
			var task = tasks[i];

			if(task.task.AnomalyTask)
				continue;

			// Instantiate
			var buttonTask = Instantiate(task.AnimatedIcon != null ? B.gameSettings.resourcesSettings.prefabs.taskLocatorButtonAnimated.asset : B.gameSettings.resourcesSettings.prefabs.taskLocatorButton.asset) as TaskLocatorButton;
			buttonTask.SetParent(content);
			buttonTask.transform.rotation = content.transform.parent.rotation;
			var iconInfo = new TaskLocatorButton.TaskIconInfo() {
				texture = task.AnimatedIcon,
				icon = task.Icon,
				invertedIcon = task.InvertedIcon,
				disabledIcon = task.DisabledIcon,
				epicIcon = task.EpicIcon
			};
			buttonTask.Ctor(iconInfo, holder.points, tasks[i], true);
			buttonTasks.Add(buttonTask);
		}
		SetLightContour(lighting);
	}

	/// <summary>
	/// lighting is a counter; the glow contour follows whether it is nonzero. Each AddLights must
	/// be balanced by a RemoveLights.
	/// </summary>
	public void AddLights() {
		lighting ++;
	}

	public void AddLights(int delta) {
		if(delta > 0) {
			for(var i = 0; i < delta; i++) {
				lighting ++;
			}
		} else {
			// A delta of zero does nothing; a negative delta decrements |delta| times.
			for(var i = 0; i < Mathf.Abs(delta); i++) {
				lighting --;
			}
		}
	}

	public void RemoveLights() {
		lighting --;
	}

	public void RefreshContour() {
		SetLightContour(lighting);
	}

	public void Init(ITaskHolder entity, List<TaskInstance> tasks, ObjectHighlight proxy, IProps ip = null) {
		holder = entity;
		iprops = ip;
		lighting = new ZeroCounterTrigger(SetLightContour);
		RebuildTasks(tasks);
		// The layout is looked up after RebuildTasks, so that call must not need it. It cannot,
		// because the resizer is still inactive at this point and the call only caches.
		layout = GetComponentInChildren<TaskLocatorRadialLayout>(true);
		layoutDistance = layout.distance;
		normalScale = resizer.transform.localScale;
		resizer.gameObject.SetActive(false);
		// The resizer is moved under the shared locators parent, so it outlives this object's
		// hierarchy. OnDestroy destroys it explicitly.
		resizer.transform.SetParent(GamePanel.SceneInstance.locatorsParent);
		// Scale and rotation are reset after reparenting so the prefab's own local scale is kept.
		resizer.transform.localScale = normalScale;
		resizer.transform.localRotation = Quaternion.identity;
		SetProxy(proxy);

		if(entity is PropsEntity) {
			propsLabel = Instantiate(B.res.prefabs.PropsLabelPrefab.asset);
			propsLabel.Ctor(entity.labelName, content.GetComponent<TaskLocatorRadialLayout>(), ((PropsEntity)entity).Props.labelDirectionLeft, ((PropsEntity)entity).Props.labelDirectionBottom);

			propsLabel.SetParent(resizer);
			propsLabel.transform.SetAsFirstSibling();
			propsLabel.SetActive(false);
			if(((PropsEntity)entity).Props.AlwaysHighlight) {
				AddLights();
			}
		}

	}
	public void SetProxy(ObjectHighlight proxy = null) {
		this.proxy = proxy as ContourHighlighter;
	}

	void OnEnable() {
		coroutine = StartCoroutine(Work());
	}

	void OnDisable() {
		if(bestMouseOverLocator == this)
			bestMouseOverLocator = null;
		if(resizer != null)
			resizer.gameObject.SetActive(false);
		IsHighlighted = false;
	}
	void OnDestroy() {
		if(resizer != null) {
			Destroy(resizer.gameObject);
		}
		buttonTasks.Clear();
	}

	/// <summary>
	/// Determines whether should locator show task(not fuel) or not
	/// </summary>
	/// <returns><c>true</c> if should location show task; otherwise, <c>false</c>.</returns>
	protected bool ShouldShowButton() {
		if(taskToStart != null || ShouldShowAnyway) {
			return true;
		}
		if(!HasTasks()) {
			return false;
		}

		var lastActiveButton = activeTaskButton;
		// The active button is the first one with an assigned character whose task lifetime is
		// still above zero, so it is recomputed every call and drops to null once the task
		// expires.
		activeTaskButton = buttonTasks.Find(x => x.CurrentCharacter != null && x.CurrentTask.lifeTime.time > 0);

		// When locator turns into active task locator (Has been launched by character) – move to button
		if(lastActiveButton == null && activeTaskButton != null) {
			resizer.transform.SetAsLastSibling();
			activeButtonTarget = MoveOffset;
			// MoveTowards in ShowTaskIndicator steps moveDistance / moveTime per second, so the
			// trip takes about moveTime seconds. For example, a distance of 60 with moveTime 0.333
			// moves about 180 units per second.
			moveDistance = (activeTaskButton.transform.localPosition - activeButtonTarget).magnitude;
		}

		if(CharacterMoveController.SceneInstanceSilent == null) {
			Logger.e("Task locator invalid usage {0} with task {1}", name, (activeTaskButton == null) ? "empty" : activeTaskButton.CurrentTask.task.name);
			return false;
		}

		bool localPlayerControll = CharacterMoveController.SceneInstance.CurrentCharacter != null;
		bool onWorkAndNextZoneLoading = !R.game.scheduler.IsStopped() || GamePanel.SceneInstance.NextZoneTransition;

		// An active task keeps the locator shown regardless of pointer or light. Otherwise it
		// needs a controlled character, a running scheduler or zone transition, lighting or
		// showIgnoreLight, and a pointer over the proxy or this highlighted locator.
		return activeTaskButton != null ||
			localPlayerControll && 
				onWorkAndNextZoneLoading && 
				((lighting || showIgnoreLight) && ((proxy != null && proxy.IsMouseOver) || (IsHighlighted && IsMouseOver())));
	}

	public bool HasTasks() {
		return buttonTasks.Count != 0 || newTasks != null && newTasks.Count != 0;
	}

	public void UpdateLight() {
		SetLightContour(lighting);
	}

	/// <summary>
	/// The highlight contour takes precedence, so nothing changes while highlighted. Among the
	/// rest, no tasks wins over the target color, which wins over the light glow.
	/// </summary>
	private void SetLightContour(bool light) {
		if(!IsHighlighted && proxy != null) {
			if(!HasTasks()) {
				proxy.ContourOff( 0f, 0.25f);
			} else if(holder.IsTarget) {
				proxy.ContourOn(B.gameSettings.visual.selection.TargetPropContour, 0f, 0.25f);
			} else if(light) {
				proxy.ContourOn(B.gameSettings.visual.selection.LightGlow, 0f, 0.25f);
			} else {
				proxy.ContourOff(0f, 0.25f);
			}
		}
	}

	// World position of the task holder used to place the locator
	public Vector3 GetTaskPosition() {
		var c = positionCollider;
		if(c == null && proxy != null) {
			c = proxy.GetComponent<Collider>();
		}
		return (c == null) ? transform.parent.position : c.bounds.center;
	}
	protected void SetPosition() {
		resizer.transform.position = Camera.main.WorldToScreenPoint(GetTaskPosition());
	}

	/// <summary>
	/// Determines whether this instance should show either task or fuel indicator, or none of them.
	/// </summary>
	/// <returns><c>true</c> if should show; otherwise, <c>false</c>.</returns>
	bool ShouldShow() {
		return ShouldShowButton() || ShouldShowFuel();
	}

	bool ShouldShowFuel() {
		return (FuelHolder != null && FuelHolder.ShouldShowProgress());
	}

	public bool IsMouseOver() {
		return bestMouseOverLocator == this;
	}

	static float bestMouseOverDistance = 0f;
	static TaskLocator bestMouseOverLocator;

	// Picks the locator closest to the mouse among those whose layout radius contains it
	void Update() {
		if(resizer && resizer.gameObject.activeInHierarchy && layout != null) {
			// The hover radius reaches half a layout step past the icon ring. For example, a
			// Radius of 80 with distance 40 gives 100.
			var maxRadius = layout.Radius + layout.distance/2f;
			RectTransform localRectTransform = (RectTransform)this.layout.gameObject.transform;
			var localMousePosition = localRectTransform.InverseTransformPoint(Input.mousePosition);
			// Depth is dropped so that only the on-screen distance counts.
			localMousePosition.z = 0;
			var dist = localMousePosition.magnitude;
			if(bestMouseOverLocator != this) {
				if(dist < maxRadius) {
					if(bestMouseOverLocator == null || dist < bestMouseOverDistance) {
						bestMouseOverLocator = this;
						bestMouseOverDistance = dist;
					}
				}
			} else {
				if(dist >= maxRadius) {
					bestMouseOverLocator = null;
				} else {
					bestMouseOverDistance = dist;
				}
			}
		} else {
			if(bestMouseOverLocator == this) {
				bestMouseOverLocator = null;
			}
		}
	}

	void LateUpdate() {
		if(resizer.gameObject.activeInHierarchy) {
			SetPosition();
		}
	}

	void Appear() {
		IsHighlighted = true;
		resizer.gameObject.SetActive(true);
		// Starts fully transparent; buttons are disabled here and faded in by EnableButton.
		resizer.gameObject.DOFade(0, 0);
		buttonTasks.ForEach((TaskLocatorButton button) => {
			EnableButton(button, false);
		});
	}

	void EnableButton(TaskLocatorButton button, bool enable) {
		button.SetActive(enable);
		button.Enable = enable;
		if(enable) {
			button.gameObject.DOFade(1, B.gameSettings.visual.taskLocators.fadeInTime);
		}
	}

	void ShowFuelIndicator() {
		var currentFuel = FuelHolder.NormalizeFuel;

		progressContent.SetActive(true);
		content.SetActive(false);

		ProgressButton.UpdateSlider(currentFuel);

		ProgressButton.UpdateButton(null, FuelHolder.IsWorking());

		if(propsLabel != null) {
			propsLabel.SetActive(false);
		}
		if(ProgressButton.Animator.isInitialized) {
			ProgressButton.MoveUp(this.holder is CharacterEntity);
		}
	}

	void ShowTaskIndicator() {
		progressContent.SetActive(false);
		content.SetActive(true);
		bool unknownEquipmentExist = false;

		// While a task is active, the radial layout is turned off so the active button can be
		// moved by hand.
		layout.enabled = activeTaskButton == null;
		layout.distance = layoutDistance;
		foreach (TaskLocatorButton button in buttonTasks) {
			bool unknownEquipment = button.UnknownEquipmentRequire;
			// Only the first visible button that requires unknown equipment is shown; later ones
			// are hidden.
			if(!button.ShouldShow() || (unknownEquipmentExist && unknownEquipment)) {
				button.SetActive(false);
			} else {
				button.SetActive(true);
				if(button.CurrentTask.task.IconScale > 1f) {
					// A large icon widens the ring spacing by its scale and is moved to the first
					// sibling. For example, a base distance of 40 and IconScale 1.5 gives 60.
					layout.distance = Mathf.Max(layout.distance, layoutDistance * button.CurrentTask.task.IconScale);
					button.gameObject.transform.SetAsFirstSibling();
				}
				unknownEquipmentExist |= unknownEquipment;

				if(!layout.enabled) {
					button.UpdateTask(activeTaskButton == button);
					if(activeTaskButton == button && button.Animator.isInitialized) {
						button.transform.localPosition = Vector3.MoveTowards (button.transform.localPosition, activeButtonTarget, (moveDistance / moveTime) * Time.deltaTime);
					}
				} else {
					button.UpdateTask(IsHighlighted && ((proxy != null && proxy.IsMouseOver) || (IsMouseOver()) || button.CurrentCharacter != null));
				}
				button.UpdateButton ((activeTaskButton == button) ? button.CurrentCharacter : CharacterMoveController.SceneInstance.CurrentCharacter);
				if(button.Animator.isInitialized) {
					button.MoveUp(button == activeTaskButton);
				}
			}
		}
		if(propsLabel != null) {
			propsLabel.SetActive(true);
		}
	}

	IEnumerator WaitForButtonAppearance() {
		yield return new WaitForSeconds(B.gameSettings.visual.taskLocators.constAppearDelay + Rand.value * B.gameSettings.visual.taskLocators.randomAppearDelay);
	}

    IEnumerator WaitForActiveButtonReturns()
    {
        foreach (var button in buttonTasks)
        {
            if (button.Animator.isInitialized) button.MoveUp(false);
        }

        while (!AreAllButtonsReturned())
        {
            yield return null;
        }
    }

	bool AreAllButtonsReturned() {
		bool isReturned = true;
		// Walks buttons in order and stops at the first one whose IsReturned is false; an empty
		// list counts as all returned.
		for(int i = 0; i < buttonTasks.Count && isReturned; isReturned &= buttonTasks[i].IsReturned(), i++);
		return isReturned;
	}

	Vector3 normalScale;

	/// <summary>
	/// Each cycle waits for a reason to show, fades in, keeps updating while shown, waits for moved
	/// buttons to return, then fades out and hides.
	/// </summary>
	IEnumerator Work() {
		while(true) {
			yield return null;
			// A single frame is yielded each loop, so this check runs once per frame.
			if(!ShouldShow()) {
				continue;
			}
			if(ShouldShowButton() && !ShouldShowFuel()) {
				RebuildTasks();
			}
			// With no buttons and no fuel there is nothing to display, so the cycle does not
			// start.
			if(buttonTasks.Count == 0 && !ShouldShowFuel()) {
				continue;
			}
			Appear ();
			yield return null;

			bool unknowEquipExist = false;
			for(int i = 0; i < buttonTasks.Count; i++) {
				if(!buttonTasks[i].ShouldShow()) continue;
				bool unknownEquipRequire = buttonTasks[i].UnknownEquipmentRequire;
				bool known = !(unknowEquipExist && unknownEquipRequire);
				unknowEquipExist |= unknownEquipRequire;
				// While a task is active, only that task's button is enabled for the fade-in.
				if(activeTaskButton == null || activeTaskButton == buttonTasks[i]) {
					EnableButton(buttonTasks[i], known);
				}
			}
			bool enableFuel = true;
			while(ShouldShow()) {
				bool taskIndicator = ShouldShowButton();
				if(taskIndicator) {
					if(taskToStart != null) {
						// The pending task is clicked on the first shown frame and then cleared,
						// so it fires once.
						ClickButton(taskToStart.Value.Key, taskToStart.Value.Value);
						taskToStart = null;
					}
					RebuildTasks();
					ShowTaskIndicator();
				} else {
					yield return WaitForActiveButtonReturns();
				}

				if(!taskIndicator && ShouldShowFuel()) {
					ShowFuelIndicator();
					if(enableFuel) {
						enableFuel = false;
						// The progress button is toggled off and on once per appearance, which
						// restarts its object's OnEnable handling.
						ProgressButton.gameObject.SetActive(false);
						ProgressButton.gameObject.SetActive(true);
					}
				}
				yield return null;
			}
			yield return WaitForActiveButtonReturns();
			IsHighlighted = false;
			resizer.gameObject.DOFade(0, B.gameSettings.visual.taskLocators.fadeOutTime);
			// The wait matches the fade time, so the resizer is hidden only after the fade
			// finishes.
			yield return new WaitForSeconds(B.gameSettings.visual.taskLocators.fadeOutTime);
			resizer.gameObject.SetActive(false);
			if(propsLabel != null) {
				propsLabel.SetActive(false);
			}
		}
	}
}
