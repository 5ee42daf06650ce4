/*
 * Runs an anomaly character. Each time tick, the host picks which hero it chases and which task it
 * goes after, and one of three behaviour states steers its navigation agent. The CurrentBehaviour
 * property is the one switch between states: it calls OnExit on the old state and OnEnter on the
 * new one. PursuitHero hands off to PursuitTask when a target is available, and either state hands
 * off to LeaveSuffering when light or temperature hurts the NPC. UpdateTime recomputes
 * availableTarget before calling the state's Update, so states read a fresh target. Clients
 * receive the chosen hero, task and move points through SetPursuitHero, StartTask and
 * SetTargetPoint.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using DG.Tweening;
using UnityEngine;
using Balance;

public class NPC : Character
{
	/// <summary>
	/// Seconds used for the light and model fades in WaitForDisappearance, and as the Destroy delay
	/// when no Samples model is configured.
	/// </summary>
	[SerializeField]
	private float disappearanceFadeTime;

	/// <summary>
	/// True while hovering this NPC has slowed game time, so UpdateTimeScale changes the scale only
	/// when hovering starts or stops.
	/// </summary>
	private bool isTimeFreezed;
	/// <summary>
	/// Fear shown by a FearLess NPC that suffers: it fires the fear actions and picks the fear walk
	/// sound, but the NPC stays in its current state.
	/// </summary>
	private bool fakeFear;

	private float timeUnderLight;
	private float timeTemperature;
	/// <summary>
	/// Set in Init by exact comparison of the entity name against three fixed names. When true,
	/// HeroToPursuit changes are not broadcast and clients do not run PursuitHero.
	/// </summary>
	private bool isFlyingNPC;

	/// <summary>
	/// Optional component on the model; VisualizeLifetime does nothing when it is absent.
	/// </summary>
	private AnomalyLifetimeVisualizer visualizer;
	/// <summary>
	/// At most one interaction at a time: created in PursuitTask.StartTask, then completed or
	/// cancelled and cleared to null.
	/// </summary>
	private Balance.IHolderInteractionInstance holderInteraction;
	/// <summary>
	/// Copy of the behaviour's task list made in Init. List order is priority order, because
	/// SearchTasksByPriority returns the first task that has any holder.
	/// </summary>
	private List<Balance.NPCBehaviour.TaskDesc> tasks;
	/// <summary>
	/// Hero whose flashlight currently hits the NPC, set by SuffersUnderLight. While non-null it
	/// selects flashlight acceleration and gives LeaveSuffering a direction to flee from.
	/// </summary>
	private Hero heroLeaveFrom;
	/// <summary>
	/// Recomputed on every host UpdateTime and null when no holder qualifies; on clients TaskSync
	/// sets it.
	/// </summary>
	private NPCTarget availableTarget;

	/// <summary>
	/// Looping attack sound source; non-null means it is playing.
	/// </summary>
	private AudioSource attackSource;

	/// <summary>
	/// Created once in OnInitialize and reused, so each state keeps its own fields across switches.
	/// </summary>
	private IBehaviour pursuitHero;
	private IBehaviour pursuitTask;
	private IBehaviour leaveSuffering;
	private IBehaviour currentBehaviour;

	private IBehaviour CurrentBehaviour
	{
		get { return currentBehaviour; }
		// Assigning the same instance still runs OnExit then OnEnter. PursuitHero.Update relies on
		// this to re-run hero selection.
		set
		{
			if (currentBehaviour != null)
				currentBehaviour.OnExit();

			currentBehaviour = value;

			if (currentBehaviour != null)
				currentBehaviour.OnEnter();
		}
	}

	/// <summary>
	/// Read from Entity on every access, so Entity must be set before any member that uses it.
	/// </summary>
	private Balance.NPCBehaviour NpcBehaviour { get { return Entity.Description.Behaviour; } }

	private CharacterEntity HeroToPursuit
	{
		get { return Entity.HeroToPursuit; }
		// On a multiplayer host a change is sent by hero name, or an empty string for null; flying
		// NPCs do not send. The value is stored on Entity in every case.
		set
		{
			if (Entity.HeroToPursuit != value && !isFlyingNPC)
			{
				if (R.game.IsHost && R.game.IsMultiPlayer)
				{
					NetCtrl.SetPursuitHero(value != null ? value.name : string.Empty);
				}
			}

			Entity.HeroToPursuit = value;
		}
	}

	private bool FakeFear
	{
		get { return fakeFear; }
		// Only transitions fire actions: setting true twice fires OnEnterFear once.
		set
		{
			if (!fakeFear && value)
			{
				Entity.HandleAction(NpcBehaviour.OnEnterFear);
				Fear = true;
			}
			else if (fakeFear && !value)
			{
				Entity.HandleAction(NpcBehaviour.OnExitFear);
				Fear = false;
			}

			fakeFear = value;
		}
	}

	/// <summary>
	/// Base flag without the FearLess override, so fear set through FakeFear shows here even though
	/// Fear stays false.
	/// </summary>
	public bool IsRealFear { get { return base.Fear; } }

	public override bool UseSpeedModifier { get { return base.UseSpeedModifier && NpcBehaviour.UseSpeedModifier; } }

	/// <summary>
	/// A FearLess behaviour always reports false, whatever the base flag holds.
	/// </summary>
	public override bool Fear { get { return !NpcBehaviour.FearLess && base.Fear; } }

	public override bool IsSuffering { get { return CurrentBehaviour is LeaveSuffering; } }

	/// <summary>
	/// False whenever ShouldSpeedUpIndoor holds, meaning inside a room or close to a door.
	/// </summary>
	public override bool IsRunning { get { return base.IsRunning && !ShouldSpeedUpIndoor(); } }

	public SoundConfig CurrentWalk
	{
		get { return CurrentBehaviour is LeaveSuffering || FakeFear ? NpcBehaviour.FearSound : NpcBehaviour.WalkSound; }
	}

	public AudioSource WalkSource { get; set; }

	public bool AttackSound
	{
		// No-op when no attack sound is configured. A source is created only on the first true,
		// and its GameObject is destroyed on false; repeating the same value does nothing.
		set
		{
			if (NpcBehaviour.AttackSound == null)
				return;

			if (value && attackSource == null)
			{
				attackSource = AudioSourceCreator.Create3DAudioSource(gameObject);
				SingletonComponent<SoundManager>.Instance.PlaySound(attackSource, NpcBehaviour.AttackSound, true);
			}
			else if (!value && attackSource != null)
			{
				Destroy(attackSource.gameObject);
				attackSource = null;
			}
		}
	}

	/// <summary>
	/// Starting an attack takes effect only while not afraid, and stopping one only while afraid;
	/// the two other combinations are ignored.
	/// </summary>
	public void AttackHero(bool attack)
	{
		if (Fear && !attack)
		{
			SetAttackParams(false);
		}
		else if(!Fear)
		{
			if (attack)
			{
				SetAttackParams(true);
			}
		}
	}

	private void SetAttackParams(bool attack)
	{
		// Attacking forces fear on. When the attack ends, fear stays on only if the NPC is
		// suffering; every extra animator gets the same two flags.
		bool fear = attack || IsSuffering;
		Fear = fear;
		Attack = attack;
		AttackSound = attack;

		foreach (var animator in addAnimators)
		{
			animator.SetBool("fear", fear);
			animator.SetBool("attack", attack);
		}
	}

	/// <summary>
	/// Tasks are copied before initialisation so target searches can use them. With appearance,
	/// base.Init is deferred until the appearance animation ends.
	/// </summary>
	public override void Init(CharacterEntity entity, bool appearance = false)
	{
		tasks = new List<Balance.NPCBehaviour.TaskDesc>(entity.Description.Behaviour.Tasks);
		SetModel(entity);

		if (appearance)
			StartCoroutine(WaitForAppearance(entity, entity.Description.Behaviour));
		else
			base.Init(entity);

		isFlyingNPC = (entity.name == "Anomaly_2.1" || entity.name == "Anomaly_2.2" || entity.name == "Anomaly_2.3");
	}

	/// <summary>
	/// Registers the entity in the squad and marks it Appearing before the animation plays. The
	/// model light fades from zero back to its intensity over the first clip's length, and the
	/// coroutine waits until that state's normalizedTime reaches 1. Without an animator controller
	/// there is no wait.
	/// </summary>
	private IEnumerator WaitForAppearance(CharacterEntity entity, Balance.NPCBehaviour behaviour)
	{
		var currentZone = R.game.world.CurrentZone;
		var animator = Model.GetComponentInChildren<Animator>();
		R.game.world.squad.AddCharacter(entity);
		entity.Appearing = true;

		if (animator.runtimeAnimatorController != null)
		{
			var light = Model.GetComponentInChildren<Light>();
			var previousIntensity = light.intensity;
			light.intensity = 0.0f;
			light.DOIntensity(previousIntensity, animator.GetCurrentAnimatorClipInfo(0)[0].clip.length);

			if (behaviour.AppearanceSound != null)
				AudioSourceCreator.PlaySound(SingletonComponent<SoundManager>.Instance, gameObject, behaviour.AppearanceSound);

			yield return new WaitWhile(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		}

		// If the zone changed during the wait, or this is the final zone, the NPC is destroyed and
		// removed from the squad instead of being initialised.
		if (currentZone != R.game.world.CurrentZone || SingletonComponent<GameSessionControllersAggregator>.Instance.IsFinalZone)
		{
			Destroy(gameObject);
			R.game.world.squad.RemoveCharacter(entity);
		}
		else
		{
			base.Init(entity);
		}

        // In single player an NPC id is drawn from the squad here.
        if (!R.game.IsMultiPlayer)
        {
            Entity.NpcID = R.game.world.squad.SetIdNpc();
        }
	}

	/// <summary>
	/// Places this object at the entity's stored position and rotation, and parents a fresh model
	/// instance under modelHolder with zero local offset and rotation.
	/// </summary>
	private void SetModel(CharacterEntity entity)
	{
		transform.localPosition = entity.Transform.GetPosition();
		transform.localRotation = entity.Transform.GetRotation();
		Model = Instantiate(entity.Description.model.asset);
		Model.SetParent(modelHolder);
		Model.transform.localPosition = Vector3.zero;
		Model.transform.localEulerAngles = Vector3.zero;
	}

	/// <summary>
	/// A Time disappearance schedules Kill after LifeTime seconds; OnAnabiosis cancels it and also
	/// unsubscribes RestoreTime. Setting CurrentBehaviour last runs PursuitHero.OnEnter, which
	/// needs the agent and the states created above.
	/// </summary>
	protected override void OnInitialize(bool appearance)
	{
		if (NpcBehaviour.Disappearance == Balance.NPCBehaviour.DisappearanceType.Time)
			Invoke("Kill", NpcBehaviour.LifeTime);

		CreateEffectsApplier(gameObject, NpcBehaviour.CreateConfig(this));
		InputController.OnMouseClicked += RestoreTime;
		visualizer = Model.GetComponent<AnomalyLifetimeVisualizer>();
		pursuitHero = new PursuitHero(this);
		pursuitTask = new PursuitTask(this);
		leaveSuffering = new LeaveSuffering(this);
		Agent.enabled = false;
		Agent.enabled = true;
		CurrentBehaviour = pursuitHero;
	}

	/// <summary>
	/// Keeps the current hero unless it is null or fallen. Candidates are heroes with an instance
	/// that were not killed by an anomaly. The behaviour's selector narrows them only if it yields
	/// any, and then a non-fallen hero is picked with RandomAnomaly.
	/// </summary>
	private void ChooseHeroToPursuit()
	{
		if (HeroToPursuit != null && !HeroToPursuit.Instance.IsFallen)
			return;

		var values = R.game.world.squad.Heroes.Where(entity => entity.Instance != null && !entity.Instance.wasKilledByAnomaly);

		if (NpcBehaviour.HeroToPursuit == null)
		{
			LogModule<LogModuleConfigs.Global>.e("Random hero will be persecuted by an anomaly {0}, because selector is null!", Entity.Description.name);
		}
		else
		{

			var secondary = NpcBehaviour.HeroToPursuit.GetCharacters(R.game.world.squad.Heroes).Where(entity => entity.Instance != null && !entity.Instance.wasKilledByAnomaly);

			if (secondary.Any())
			{
				values = secondary;
			}
			else
			{
				LogModule<LogModuleConfigs.Global>.e("No suitable heroes found for anomaly {0} with selector {1}, random hero will be persecuted!", Entity.Description.name, NpcBehaviour.HeroToPursuit);
			}
		}

		HeroToPursuit = values.Where(hero => !hero.Instance.IsFallen).RandomChoice(R.game.world.RandomAnomaly);

		// Covers the case where no hero could be chosen; HeroToPursuit then stays null.
		if (HeroToPursuit == null)
		{
			LogModule<LogModuleConfigs.Global>.w("No matching heroes found at all");
			return;
		}
	}

	/// <summary>
	/// Client side: the hero is looked up by name, and List.Find yields null for an empty or
	/// unknown name. It is logged only when the pursued hero changes.
	/// </summary>
	public void SetPursuitHero(string heroName)
	{
		if (Entity == null)
		{
			LogModule<LogModuleConfigs.Global>.e("NPC not initalized");
			return;
		}

		var heroes = R.game.world.squad.Heroes.ToList();
		var hero = heroes.Find(h => h.name == heroName);

		if (HeroToPursuit != hero)
		{
			HeroToPursuit = hero;
			LogModule<LogModuleConfigs.Global>.i("{0} choose hero to pursuit: {1}", Entity.name, heroName);
		}
	}

	/// <summary>
	/// Used only with AlwaysPursuitTask. Among heroes that hold the task within
	/// PursuitHeroDistance, are in a safe room and are free, the nearest by squared distance
	/// becomes the target. If that is already the pursued hero, or no hero qualifies,
	/// ChooseHeroToPursuit decides instead.
	/// </summary>
	private void SearchForOtherHeroes(IEnumerable<Balance.Task> task)
	{
		if (!NpcBehaviour.AlwaysPursuitTask)
			return;

		var availableHeroes = R.game.world.squad.Heroes.Where(h => IsTargetSafeAndCloserHolder(h, task, NpcBehaviour.PursuitHeroDistance));

		if (availableHeroes.Any())
		{
			var closestHero = availableHeroes.FindMin(h => (h.Instance.transform.position - transform.position).sqrMagnitude);

			if (closestHero == HeroToPursuit)
			{
				ChooseHeroToPursuit();
				return;
			}

			LogModule<LogModuleConfigs.Global>.i("Anomaly {0} persecutes {1} instead of {2}, because he is too close.", Entity.name, closestHero == null ? "Nobody" : closestHero.Description.name, HeroToPursuit == null ? "Nobody" : HeroToPursuit.Description.name);
			HeroToPursuit = closestHero;
		}
		else
		{
			ChooseHeroToPursuit();
		}
	}

	/// <summary>
	/// Walks tasks in priority order. For each task it first refreshes the pursued hero, then
	/// prefers that hero as the only holder if it qualifies, otherwise any safe, free holder within
	/// the task's distance. Example: with tasks A (distance 5) and B (distance 10), no holder
	/// within 5 for A and one at 8 for B, it returns B's target. Returns null when nothing matches,
	/// but HeroToPursuit may still have changed.
	/// </summary>
	private NPCTarget SearchTasksByPriority()
	{
		for (int i = 0; i < tasks.Count; i++)
		{
			var target = Enumerable.Repeat(tasks[i].Task, 1);
			SearchForOtherHeroes(target);
			bool hasTarget = HeroToPursuit != null && HeroToPursuit.Instance && IsTargetSafeAndCloserHolder(HeroToPursuit, target, tasks[i].Distance);
			var holders = hasTarget ? Enumerable.Repeat<ITaskHolder>(HeroToPursuit, 1) : SearchForSafeTargetAndCloserHolder(target, tasks[i].Distance);

			if (holders.Any())
				return new NPCTarget(holders, tasks[i]);
		}

		return null;
	}

	private bool IsTargetSafeAndCloserHolder(ITaskHolder holder, IEnumerable<Balance.Task> task, float distance)
	{
		return IsTargetAndCloserHolder(holder, task, distance) && IsSafeTarget(holder.room) && IsHolderFree(holder);
	}

	private IEnumerable<ITaskHolder> SearchForSafeTargetAndCloserHolder(IEnumerable<Balance.Task> target, float distance)
	{
		return SearchForTargetAndCloserHolder(target, distance).Where(holder => IsSafeTarget(holder.room)).Where(IsHolderFree);
	}

	/// <summary>
	/// The first holder task with a potential in progress decides: the holder counts as free only
	/// if that task is this NPC's own potential task. A holder with none in progress is free.
	/// </summary>
	private bool IsHolderFree(ITaskHolder holder)
	{
		foreach (var task in holder.Tasks)
		{
			if (task.PotenialInProgress)
				return Entity.PotentialTask == task;
		}

		return true;
	}

	/// <summary>
	/// A null room, the building's street room, or a FearLess behaviour is always safe. Otherwise
	/// the room is unsafe when it is lit and the NPC is light sensitive, or when its temperature
	/// meets the behaviour's temperature condition and the NPC is temperature sensitive.
	/// </summary>
	private bool IsSafeTarget(RoomEntity room)
	{
		if (room != null && room.Building.StreetRoom != room && !NpcBehaviour.FearLess)
		{
			if (NpcBehaviour.LightSensitive && room.IsLightOn)
				return false;

			if (NpcBehaviour.TemperatureSensitive && NpcBehaviour.Temperature.IsMet(room.Temperature))
				return false;
		}

		return true;
	}

	private bool IsSafeTarget(Vector3 target)
	{
		var room = R.game.world.GetRoomByPoint(target, false);
		return IsSafeTarget(room);
	}

	private bool IsMouseOver()
	{
		return InputController.ObjectsUnderMouse.Contains(gameObject);
	}

	/// <summary>
	/// Does nothing while fallen or during a zone transition. Only the host searches for targets,
	/// and only while the agent is active. The host runs every state; clients run PursuitTask, and
	/// PursuitHero only for non-flying NPCs, so LeaveSuffering runs on the host alone.
	/// </summary>
	public override void UpdateTime(double time)
	{
		if (IsFallen || SceneObj<GamePanel>.SceneInstance.NextZoneTransition)
			return;

		if (Agent.isActiveAndEnabled && R.game.IsHost)
		{
			availableTarget = SearchTasksByPriority();
		}

		if (CurrentBehaviour != null)
		{
			if (R.game.IsHost || (CurrentBehaviour is PursuitTask || !isFlyingNPC && CurrentBehaviour is PursuitHero))
			{
				CurrentBehaviour.Update((float)time);
			}
		}
	}

	/// <summary>
	/// Per frame. Paths are updated only on the host once no path is pending, and the walk sound
	/// source is dropped whenever the state is neither Idle nor Busy.
	/// </summary>
	protected override void OnUpdate()
	{
		if (IsFallen || Entity == null) return;

		UpdateAcceleration();
		AgentControl();
		UpdateTimeScale();
		VisualizeLifetime();

		if (R.game.IsHost && Agent.enabled && !Agent.pathPending)
			UpdatePaths();

		if(CurrentState != CharacterState.StateType.Idle && CurrentState != CharacterState.StateType.Busy)
		{
			if (WalkSource != null)
			{
				Destroy(WalkSource.gameObject);
				WalkSource = null;
			}	
		}
	}

	/// <summary>
	/// Health fraction, for example 30 of 120 gives 0.25.
	/// </summary>
	private void VisualizeLifetime()
	{
		if (visualizer == null)
			return;

		var healthStat = Entity.stats[Balance.StatType.Health];
		visualizer.Visualize((float)(healthStat.value / healthStat.maxValue));
	}

	/// <summary>
	/// Flashlight acceleration overrides both the indoor and outdoor values while a flashlight hero
	/// is set. Indoors the agent turns at 360 degrees per second and stops exactly on its
	/// destination.
	/// </summary>
	private void UpdateAcceleration()
	{
		bool shouldSpeedUpIndoor = ShouldSpeedUpIndoor();

		if (heroLeaveFrom == null)
			Agent.acceleration = shouldSpeedUpIndoor ? NpcBehaviour.IndoorAcceleration : NpcBehaviour.OutdoorAcceleration;
		else
			Agent.acceleration = NpcBehaviour.FlashlightAcceleration;

		if (shouldSpeedUpIndoor)
		{
			Agent.angularSpeed = 360.0f;
			Agent.stoppingDistance = 0.0f;
		}
		else
		{
			Agent.angularSpeed = NpcBehaviour.AngularSpeed;
			Agent.stoppingDistance = NpcBehaviour.StoppingDistance;
		}
	}

	/// <summary>
	/// Always true inside a room. Outside a room it is true only with SpeedUpNearDoor, when the
	/// destination lies in a building room and any outside door of that building is within
	/// SpeedUpNearDoorDistance, for example a door 2.5 away with a limit of 3.
	/// </summary>
	private bool ShouldSpeedUpIndoor()
	{
		if (Entity.CurrentRoom != null)
			return true;
		if (!NpcBehaviour.SpeedUpNearDoor)
			return false;

		var room = R.game.world.GetRoomByPoint(Destination, false);

		if (room == null)
			return false;

		return room.Building.OutsideDoors.Any(d => Vector3.Distance(d.Instance.transform.position, transform.position) <= NpcBehaviour.SpeedUpNearDoorDistance);
	}

	/// <summary>
	/// The || skips the temperature check when light already hurts. A FearLess NPC only toggles
	/// FakeFear and returns false so the caller carries on; otherwise suffering switches to
	/// LeaveSuffering and returns true so the caller stops this update.
	/// </summary>
	bool Suffer()
	{
		var suffers = SuffersUnderLight() || SuffersTemperature();

		if (NpcBehaviour.FearLess)
		{
			FakeFear = suffers;
			return false;
		}

		if (suffers)
			CurrentBehaviour = leaveSuffering;

		return suffers;
	}

	/// <summary>
	/// Tests the NPC's XZ position against the hero's flashlight within FlashlightDistance, and
	/// also requires the hero to be visible to the Locator.
	/// </summary>
	private bool HeroWithFlashlight(CharacterEntity entity)
	{
		return entity.Instance.IsInFlashlight(new Vector2(transform.position.x, transform.position.z), NpcBehaviour.FlashlightDistance) && Locator.IsVisible(entity);
	}

	/// <summary>
	/// A lit room counts first and leaves heroLeaveFrom unchanged. Otherwise the first hero whose
	/// flashlight hits the NPC is used, and HeroLightAction fires only when that hero changes; no
	/// hit clears heroLeaveFrom.
	/// </summary>
	private bool SuffersUnderLight()
	{
		if (NpcBehaviour.LightSensitive)
		{
			if (Entity.CurrentRoom != null && Entity.CurrentRoom.IsLightOn)
				return true;

			var hero = R.game.world.squad.Heroes.FirstOrDefault(HeroWithFlashlight);

			if (hero != null)
			{
				if (heroLeaveFrom != (Hero)hero.Instance)
					hero.HandleAction(NpcBehaviour.HeroLightAction);

				heroLeaveFrom = (Hero)hero.Instance;
				return true;
			}

			heroLeaveFrom = null;
		}

		return false;
	}

	private bool SuffersTemperature()
	{
		return NpcBehaviour.TemperatureSensitive && NpcBehaviour.Temperature.IsMet(Entity.EnvironmentTemperature);
	}

	/// <summary>
	/// Single player only: hovering over the highlighted NPC slows time to the behaviour's
	/// TimeScale, and leaving restores 1. The flag is flipped after each call, so FreezeTime sees
	/// false and RestoreTime sees true.
	/// </summary>
	private void UpdateTimeScale()
	{
		if (R.game.IsMultiPlayer)
			return;

		bool mouseOverNPC = Locator.IsHighlighted && IsMouseOver();

		if (mouseOverNPC && !isTimeFreezed)
		{
			FreezeTime();
			isTimeFreezed = true;
		}
		else if (!mouseOverNPC && isTimeFreezed)
		{
			RestoreTime();
			isTimeFreezed = false;
		}
	}

	void FreezeTime()
	{
		if (isTimeFreezed)
			return;

		R.game.regime.ScaleTime(NpcBehaviour.TimeScale);
	}

	/// <summary>
	/// Also called from mouse clicks and OnAnabiosis; it does nothing unless a freeze is active.
	/// </summary>
	void RestoreTime()
	{
		if (!isTimeFreezed)
			return;

		R.game.regime.ScaleTime(1.0f);
	}

	/// <summary>
	/// Red shows the anomaly distance around the NPC, blue the pursuit distance around the hero,
	/// and green each task's distance around the NPC.
	/// </summary>
	protected override void DrawGizmos()
	{
		if (IsFallen || Entity == null)
			return;

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, NpcBehaviour.AnomalyDistance);

		if (HeroToPursuit != null)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(HeroToPursuit.InstancePos, NpcBehaviour.PursuitHeroDistance);
		}

		Gizmos.color = Color.green;

		foreach (var task in tasks)
		{
			Gizmos.DrawWireSphere(transform.position, task.Distance);
		}
	}

	/// <summary>
	/// Picks random cells of the building's border grid, shrunk by one step, and scales them by
	/// cell size to world XZ at height zero until a path can be prepared. With maxAttemptsCount 10,
	/// eleven points are tried before giving up without setting a path.
	/// </summary>
	void PursuitBuilding(BuildingShape building)
	{
		var grid = new GridShape(building.border);
		grid.Extrude(-1);

		var point = Vector3.zero;
		var attemptsCount = 0;

		do
		{
			var pos = grid.GetRandomPointOn(R.game.world.RandomAnomaly);
			point = new Vector3(pos.x, 0.0f, pos.y) * B.worldGeneration.ArcticBaseConfig.GridCellSize;

			if (attemptsCount > maxAttemptsCount)
			{
				LogModule<LogModuleConfigs.Global>.e("NPC pursuit building failed. Attempts count reached.");
				return;
			}

			attemptsCount++;
		}
		while (!PreparePaths(point, false));

		SetAgentNextPath();
	}

	/// <summary>
	/// Clients only. The field is set directly, so no OnExit or OnEnter runs; TaskSync then applies
	/// the networked target.
	/// </summary>
	public override void StartTask(TaskData taskData)
	{
		if (!R.game.IsHost)
		{
			currentBehaviour = pursuitTask;
			currentBehaviour.TaskSync(taskData);
		}
	}

	/// <summary>
	/// Clients only: moves toward the point received from the host.
	/// </summary>
	public override void SetTargetPoint(MoveData netData)
	{
		if (!R.game.IsHost)
		{
			PreparePaths(netData.mousePos, false);
			SetAgentNextPath();
		}
	}

	/// <summary>
	/// Ignored when the flashlight state is unchanged or the NPC is in another room; the Locator's
	/// lights follow the new state.
	/// </summary>
	public override void NotifyToSwitchOnOffFlashlight(RoomEntity room, bool isOn)
	{
		if (Entity.IsFhashlightOn == isOn)
			return;

		if (Entity.CurrentRoom == room)
		{
			Entity.IsFhashlightOn = isOn;

			if (isOn)
				Locator.AddLights();
			else
				Locator.RemoveLights();
		}
	}

	/// <summary>
	/// Clearing CurrentBehaviour runs the current state's OnExit, so a running task is stopped
	/// before disappearance.
	/// </summary>
	protected override void OnAnabiosis()
	{
		if (NpcBehaviour.Disappearance == Balance.NPCBehaviour.DisappearanceType.Time)
			CancelInvoke("Kill");

		StartCoroutine(WaitForDisappearance());
		InputController.OnMouseClicked -= RestoreTime;
		RestoreTime();
		CurrentBehaviour = null;
	}

	protected override void DestroySelf()
	{
		R.game.world.squad.RemoveCharacter(Entity);
	}

	/// <summary>
	/// The collider is disabled during the sequence. Once the current animation ends and no
	/// transition is running, the death trigger fires. Without Samples it waits for IsDead, fades
	/// out and destroys itself after the fade. With Samples it cross-fades into the new model, then
	/// restores the collider with radius 0.5 at the centre and rebuilds highlighter materials for
	/// the new renderers.
	/// </summary>
	IEnumerator WaitForDisappearance()
	{
		var collider = GetComponent<SphereCollider>();
		collider.enabled = false;

		if (NpcBehaviour.DisappearanceSound != null)
			AudioSourceCreator.PlaySound(SingletonComponent<SoundManager>.Instance, gameObject, NpcBehaviour.DisappearanceSound);

		yield return new WaitWhile(() => Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f || Animator.IsInTransition(0));

		Animator.SetTrigger("death");

		if (NpcBehaviour.Samples == null)
		{
			yield return new WaitUntil(() => IsDead);

			Model.GetComponentInChildren<Light>().DOIntensity(0.0f, disappearanceFadeTime);
			Model.DOFade(0.0f, disappearanceFadeTime);
			Destroy(gameObject, disappearanceFadeTime);
			yield break;
		}

		var newModel = Instantiate(NpcBehaviour.Samples.asset);
		newModel.SetParent(modelHolder);
		newModel.transform.localPosition = Vector3.zero;
		newModel.transform.localEulerAngles = Vector3.zero;
		// A zero-length fade hides the new model before the frame yield, so it appears only
		// through the fade.
		newModel.DOFade(0.0f, 0.0f);
		yield return null;

		newModel.DOFade(1.0f, disappearanceFadeTime);
		Model.GetComponentInChildren<Light>().DOIntensity(0.0f, disappearanceFadeTime);
		Model.DOFade(0.0f, disappearanceFadeTime);
		yield return new WaitForSeconds(disappearanceFadeTime);

		Model.SetActive(false);
		Model = newModel;
		collider.enabled = true;
		collider.radius = 0.5f;
		collider.center = Vector3.zero;

		GetComponent<HighlightingSystem.Highlighter>().ReinitMaterials();
	}

	/// <summary>
	/// Pairs a set of holders with a task description. Task wraps the single task in a one-element
	/// sequence to fit the holder search methods.
	/// </summary>
	private class NPCTarget
	{
		private KeyValuePair<IEnumerable<ITaskHolder>, Balance.NPCBehaviour.TaskDesc> target;

		public NPCTarget(IEnumerable<ITaskHolder> holders, Balance.NPCBehaviour.TaskDesc task)
		{
			target =  new KeyValuePair<IEnumerable<ITaskHolder>, Balance.NPCBehaviour.TaskDesc>(holders, task);
		}

		public bool Pursuit
		{
			get
			{
				return target.Value.Pursuit;
			}
		}

		public float PursuitTime
		{
			get
			{
				return target.Value.PursuitTime;
			}
		}

		public IEnumerable<ITaskHolder> Holders
		{
			get
			{
				return target.Key;
			}
		}

		public IEnumerable<Balance.Task> Task
		{
			get
			{
				return Enumerable.Repeat(target.Value.Task, 1);
			}
		}
	}

	/// <summary>
	/// True if any high-priority task has a safe, free holder within its distance; unlike
	/// SearchTasksByPriority, it does not prefer the pursued hero.
	/// </summary>
	bool HighPriorityTaskActivate()
	{
		foreach (var task in tasks.Where(t => t.highPriorityTask))
		{
			var target = Enumerable.Repeat(task.Task, 1);

			if (SearchForSafeTargetAndCloserHolder(target, task.Distance).Any())
			{
				return true;
			}
		}

		return false;
	}

	#region Behaviour

	/// <summary>
	/// Base for the three states. Only Update must be implemented; the other hooks default to
	/// empty.
	/// </summary>
	private abstract class IBehaviour
	{
		protected readonly NPC npc;
		
		public IBehaviour(NPC npc)
		{
			this.npc = npc;
		}

		public virtual void OnExit()
		{ }
		
		public virtual void OnEnter()
		{  }

		public abstract void Update(float time);

		public virtual void TaskSync(TaskData taskData)
		{  }
	}

	private class PursuitHero : IBehaviour
	{
		/// <summary>
		/// Set after a point near the hero is chosen. Once true, the next Update moves to
		/// PursuitTask if a target exists; OnEnter resets it.
		/// </summary>
		bool isHeroNear;

		public PursuitHero(NPC npc) : base(npc)
		{
		}

		public override void OnEnter()
		{
			npc.ChooseHeroToPursuit();
			npc.Agent.ResetPath();
			isHeroNear = false;
			LogModule<LogModuleConfigs.Global>.i("Anomaly {0} persecutes {1}.", npc.Entity.Description.name, npc.HeroToPursuit == null ? "Nobody" : npc.HeroToPursuit.Description.name);
		}

		public override void Update(float time)
		{
			// Order matters: suffering is checked first, then the switch to a task, then whether
			// the hero is still valid.
			if (npc.Suffer())
				return;

			if ((npc.HighPriorityTaskActivate() || isHeroNear || npc.NpcBehaviour.AlwaysPursuitTask) && npc.availableTarget != null)
			{
				npc.CurrentBehaviour = npc.pursuitTask;
				return;
			}

			if (npc.HeroToPursuit == null)
				return;

			// A missing or disconnected hero is cleared and the state is re-entered so OnEnter
			// picks another. A fallen hero only triggers re-entry, because ChooseHeroToPursuit
			// replaces fallen heroes.
			if (npc.HeroToPursuit.Instance == null || npc.HeroToPursuit.entityIsDisconected)
			{
				npc.HeroToPursuit = null;
				npc.CurrentBehaviour = npc.pursuitHero;
				return;
			}

			if (npc.HeroToPursuit.Instance.IsFallen)
			{
				npc.CurrentBehaviour = npc.pursuitHero;
				return;
			}

			// When the destination lies in the hero's room, it must be within PursuitHeroDistance
			// of the hero, compared as squares: with a distance of 4, a destination 3 away gives 9
			// < 16 and is kept. The current path stays while it matches, is safe and is not yet
			// reached.
			bool destinationInside = R.game.world.GetRoomByPoint(npc.Destination, true) == npc.HeroToPursuit.CurrentRoom;
			bool distanceMatch = !destinationInside ||
			                     (npc.Destination - npc.HeroToPursuit.InstancePos).sqrMagnitude <
			                     npc.NpcBehaviour.PursuitHeroDistance*npc.NpcBehaviour.PursuitHeroDistance;
			bool safeTarget = !destinationInside || npc.IsSafeTarget(npc.HeroToPursuit.CurrentRoom);

			if (distanceMatch && safeTarget && !npc.IsTargetReached(true))
				return;

			if (!safeTarget)
			{
				// The hero's room is unsafe, so the NPC roams to a random spot in that building
				// instead.
				npc.PursuitBuilding(npc.HeroToPursuit.CurrentRoom.Building.Shape);
				return;
			}

			// Points are taken at a random angle and at a distance from twice the hero's agent
			// radius up to that plus radius: with radius 0.5 and PursuitHeroDistance 4, that is 1
			// to 5 units. The host draws from the shared RandomAnomaly, while clients use a fresh
			// System.Random.
			Vector3 point = Vector3.zero;
			var attemptsCount = 0;
			var heroPos = npc.HeroToPursuit.InstancePos;
			float radius = npc.NpcBehaviour.PursuitHeroDistance;
			int lastAttempt = 2;

			var random = R.game.IsHost ? R.game.world.RandomAnomaly : new System.Random();

			do
			{
				float angle = Mathf.PI * 2.0f * random.NextFloat();
				Vector3 dir = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
				float dist = npc.HeroToPursuit.Instance.Agent.radius * 2.0f + random.NextFloat() * radius;
				point = heroPos + dir * dist;

				// After the first round of attempts fails, one more round centred on the NPC
				// itself with half the radius is tried; if that also fails, the update gives up.
				if (attemptsCount > npc.maxAttemptsCount)
				{
					if (lastAttempt == 0 || npc.Entity == null)
					{
						LogModule<LogModuleConfigs.Global>.e("LeaveSuffering in update max attempts count reached.");
						return;
					}

					LogModule<LogModuleConfigs.Global>.e("LeaveSuffering HACK try to move in random position.");
					attemptsCount = 0;
					heroPos = npc.Entity.InstancePos;
					lastAttempt = 0;
					radius = radius/2;
				}

				attemptsCount++;
			}
			while (!npc.IsSafeTarget(point) || !npc.PreparePaths(point, false));

			npc.SetAgentNextPath();

			// Measured from the NPC's current position, not from the new point.
			isHeroNear = (npc.transform.position - npc.HeroToPursuit.InstancePos).sqrMagnitude <= npc.NpcBehaviour.PursuitHeroDistance * npc.NpcBehaviour.PursuitHeroDistance;
		}
	}

	private class LeaveSuffering : IBehaviour
	{	
		public LeaveSuffering(NPC npc) : base(npc)
		{
		}

		/// <summary>
		/// The setter stores the new state before OnEnter, so IsSuffering is already true here:
		/// SetAttackParams(false) turns attack off but leaves fear on.
		/// </summary>
		public override void OnEnter()
		{
			npc.SetAttackParams(false);
			npc.Agent.ResetPath();
			npc.Entity.HandleAction(npc.NpcBehaviour.OnEnterFear);
			LogModule<LogModuleConfigs.Global>.i("Anomaly {0} suffers!", npc.Entity.Description.name);
		}

		public override void OnExit()
		{
			npc.Fear = false;
			npc.Entity.HandleAction(npc.NpcBehaviour.OnExitFear);
		}

		/// <summary>
		/// Acts only once the current target is reached. Temperature inside a room sends the NPC to
		/// a random spot in the building. Light from a lit room, with no flashlight hero, does the
		/// same. A flashlight makes it flee away from that hero. With neither, it returns to
		/// PursuitHero.
		/// </summary>
		public override void Update(float time)
		{
			if (!npc.IsTargetReached(true))
				return;

			if (npc.SuffersTemperature() && npc.Entity.CurrentRoom != null)
			{
				npc.PursuitBuilding(npc.Entity.CurrentRoom.Building.Shape);
			}
			else if (npc.SuffersUnderLight())
			{
				if (npc.heroLeaveFrom == null)
				{
					npc.PursuitBuilding(npc.Entity.CurrentRoom.Building.Shape);
				}
				else
				{
					Vector3 dir = npc.heroLeaveFrom.transform.position - npc.transform.position;
					dir.y = 0;
					dir.Normalize();

					Vector3 point = Vector3.zero;
					float angle = 0f;
					int executionCounter = 0;
					int attemptsCount = 0;

					// The first RetreatAngleAttempts + 1 tries use angle 0, straight away from the
					// hero. After that the angle widens by RetreatAngleStep per try, up to 180.
					// With 3 attempts and a step of 30, tries 1 to 4 use 0, try 5 uses 30 and try
					// 10 reaches 180. The rotation is applied to dir on every try, so turns
					// accumulate. Failures are counted only once the angle reaches 180.
					do
					{
						if (executionCounter++ > npc.NpcBehaviour.RetreatAngleAttempts)
						{
							angle = Mathf.Clamp(angle + npc.NpcBehaviour.RetreatAngleStep, 0.0f, 180.0f);
						}

						var angleRad = R.game.world.HostRandom.NextFloat() * angle * Mathf.Deg2Rad;
						int sign = R.game.world.HostRandom.Next() % 2 != 0 ? -1 : 1;
						// Rotates dir in the XZ plane by angleRad in the chosen direction.
						var x = dir.x * Mathf.Cos(angleRad) + dir.z * sign * Mathf.Sin(angleRad);
						var z = dir.x * -sign * Mathf.Sin(angleRad) + dir.z * Mathf.Cos(angleRad);
						dir = new Vector3(x, 0, z); // randomized direction

						// Retreat length is uniform between RetreatDistance.min and max; the point
						// lies behind the NPC relative to dir.
						var distance = npc.NpcBehaviour.RetreatDistance.min + (npc.NpcBehaviour.RetreatDistance.max - npc.NpcBehaviour.RetreatDistance.min) * R.game.world.RandomAnomaly.NextFloat();
						point = npc.transform.position - dir * distance;

						if (angle >= 180.0f)
						{
							if(attemptsCount++ > npc.maxAttemptsCount)
							{
								LogModule<LogModuleConfigs.Global>.e("NPC pursuit building failed. Attempts count reached.");
								return;
							}
						}
					}
					while (!npc.IsSafeTarget(point) || !npc.PreparePaths(point, false));
					npc.SetAgentNextPath();
				}
			}
			else
			{
				npc.CurrentBehaviour = npc.pursuitHero;
			}
		}
	}

	private class PursuitTask : IBehaviour
	{
		/// <summary>
		/// pursuitTime is the countdown for a remembered target, target the chosen holder,
		/// pursuitTask the target kept after availableTarget disappears, currentTask the running
		/// task, and previousTarget the holder position last pathed to.
		/// </summary>
		private float pursuitTime;
		private ITaskHolder target;
		private NPCTarget pursuitTask;
		private TaskInstance currentTask;
		private Vector3 previousTarget;

		public PursuitTask(NPC npc) : base(npc)
		{
		}

		/// <summary>
		/// Stops a running task and clears the target, TargetPoint and PotentialTask, so
		/// re-entering starts from nothing.
		/// </summary>
		public override void OnExit()
		{
			pursuitTask = null;
			if (currentTask != null)
				StopTask();

			ResetTarget();
		}

		public override void OnEnter()
		{
			LogModule<LogModuleConfigs.Global>.i("Anomaly {0} found some task.", npc.Entity.Description.name);
		}

		IEnumerable<ITaskHolder> SingleCollection(ITaskHolder holder)
		{
			yield return holder;
		}

		/// <summary>
		/// The holder is a character when the props name resolves to one, otherwise the holders at
		/// the grid position. The task description is matched by task name.
		/// </summary>
		public override void TaskSync(TaskData taskData)
		{
			var taskName = taskData.taskName;
			var propsName = taskData.propsName;
			Vector2Int gridPosition = taskData.gridPosition;

			IEnumerable<ITaskHolder> holders;
			ITaskHolder holderCharacter;

			if (npc.HolderIsCharacter(propsName, out holderCharacter))
				holders = SingleCollection(holderCharacter);
			else
				holders = R.game.world.GetHolderByPoint(gridPosition);

			var task = npc.tasks.Find(t => t.Task.name == taskData.taskName);
			pursuitTask = new NPCTarget(holders, task);
			npc.availableTarget = pursuitTask;
			SetTarget(pursuitTask.Holders, pursuitTask.Task);
		}

		/// <summary>
		/// A running task only waits for completion. Otherwise the state tries to start or retarget
		/// once no path is pending, then re-paths if the holder moved.
		/// </summary>
		public override void Update(float time)
		{
			if (npc.Suffer())
				return;

			if (currentTask != null)
			{
				CompleteTask();
			}
			else if (!npc.Agent.pathPending)
			{
				StartTaskOrSetTarget(time);
			}

			RebuildPathIfNeeded();
		}

		/// <summary>
		/// When the host search found nothing but a target is remembered, it is kept only while
		/// time remains and its holder is still a safe, free candidate. The distance passed is the
		/// square root of float.MaxValue, so range does not exclude it. The countdown drops by time
		/// on every call: PursuitTime 5 with ticks of 1 ends after five ticks without a fresh
		/// target. No target returns the NPC to PursuitHero.
		/// </summary>
		private void SetTarget(float time)
		{
			var currentTarget = npc.availableTarget;

			if (currentTarget == null && pursuitTask != null)
			{
				var values =  npc.SearchForSafeTargetAndCloserHolder(pursuitTask.Task, Mathf.Sqrt(float.MaxValue));
				values = values.Where(holder => holder == target);

				if ((pursuitTime -= time) <= 0 || !values.Any())
				{
					LogModule<LogModuleConfigs.Global>.e("Anomaly {0} stops pursuit of task {1}.", npc.Entity.Description.name, pursuitTask.Task.Single().name);
					pursuitTask = null;
				}

				currentTarget = pursuitTask;
			}

			if (currentTarget == null)
			{
				npc.CurrentBehaviour = npc.pursuitHero;
			}
			else
			{
				SetTarget(currentTarget.Holders, currentTarget.Task);

				if (currentTarget.Pursuit)
				{
					// A fresh target restarts the pursuit's countdown; the pursued one keeps counting down.
					if (currentTarget == npc.availableTarget)
						pursuitTime = currentTarget.PursuitTime;
					pursuitTask = currentTarget;
				}
				else
					pursuitTask = null;
			}
		}

		/// <summary>
		/// Re-paths straight to the holder when it has moved since the last path and the task
		/// cannot yet be done from here, stopping any active task first. If SetDestination fails,
		/// the NPC falls back to PursuitHero. Vector3 equality in Unity is approximate.
		/// </summary>
		private void RebuildPathIfNeeded()
		{
			if (target == null || target.InstancePos == previousTarget || npc.CanPerformTaskAtDistance())
				return;

			if (npc.Entity.ActiveTask != null)
				StopTask();

			if(npc.Agent.SetDestination(target.InstancePos))
				previousTarget = target.InstancePos;
			else
				npc.CurrentBehaviour = npc.pursuitHero;
		}

		/// <summary>
		/// Leaving the state runs OnExit, which still sees currentTask and sends a stop action for
		/// it after completion.
		/// </summary>
		private void CompleteTask()
		{
			if (!currentTask.IsCompleted)
				return;

			LogModule<LogModuleConfigs.Global>.i("Anomaly {0} complete task {1}.", npc.Entity.Description.name, currentTask.task.name);

			if (npc.holderInteraction != null)
			{
				npc.holderInteraction.Complete();
				LogModule<LogModuleConfigs.Global>.i("Anomaly {0} complete interaction.", npc.Entity.Description.name);
				npc.holderInteraction = null;
			}

			if (npc.NpcBehaviour.DisappearanceTasks != null && npc.NpcBehaviour.DisappearanceTasks.Contains(currentTask.task))
				npc.Kill();

			npc.CurrentBehaviour = npc.pursuitHero;
		}

		/// <summary>
		/// A task starts when a target is set, nothing is active and the potential task's holder is
		/// visible, either from within task distance (after halting) or at the target point.
		/// Otherwise the host retargets.
		/// </summary>
		private void StartTaskOrSetTarget(float time)
		{
			if (target != null && npc.Entity.ActiveTask == null && npc.Entity.PotentialTask != null && npc.Locator.IsVisible(npc.Entity.PotentialTask.TaskHolder))
			{
				if (npc.CanPerformTaskAtDistance())
				{
					npc.Agent.ResetPath();
					OnReachedInteractionPoint();
					return;
				}

				if (npc.IsTargetReached(true))
				{
					OnReachedInteractionPoint();
					return;
				}
			}

			if (R.game.IsHost)
			{
				SetTarget(time);
			}
		}

		private void OnReachedInteractionPoint()
		{
			currentTask = npc.Entity.PotentialTask;
			StartTask();
			npc.PrepareTaskAnimations();
		}

		/// <summary>
		/// ActiveTask is read after StartTaskAction is handled. Interactions are tried in order,
		/// and the first one that returns an instance is used.
		/// </summary>
		private void StartTask()
		{
			LogModule<LogModuleConfigs.Global>.i("Anomaly {0} starts task {1}.", npc.Entity.Description.name, currentTask.task.name);
			npc.Entity.HandleAction(new Balance.StartTaskAction(currentTask));

			if (npc.NpcBehaviour.Interactions == null || npc.NpcBehaviour.Interactions.Length == 0)
				return;

			var task = npc.Entity.ActiveTask.TaskHolder;

			for (int i = 0; npc.holderInteraction == null && i < npc.NpcBehaviour.Interactions.Length; i++)
			{
				npc.holderInteraction = npc.NpcBehaviour.Interactions[i].CreateInstance(task, npc);
			}

			if (npc.holderInteraction != null)
			{
				npc.holderInteraction.Start();
				LogModule<LogModuleConfigs.Global>.i("Anomaly {0} interacts with {1}.", npc.Entity.Description.name, task.name);
			}
		}

		/// <summary>
		/// The interaction is cancelled before the stop action. currentTask must be set for the log
		/// line.
		/// </summary>
		private void StopTask()
		{
			if (npc.holderInteraction != null)
			{
				npc.holderInteraction.Cancel();
				LogModule<LogModuleConfigs.Global>.i("Anomaly {0} stops interact.", npc.Entity.Description.name);
				npc.holderInteraction = null;
			}

			npc.Entity.HandleAction(new Balance.StopTaskAction());
			LogModule<LogModuleConfigs.Global>.i("Anomaly {0} stops task {1}.", npc.Entity.Description.name, currentTask.task.name);
			currentTask = null;
		}

		/// <summary>
		/// Clears both this state's target and the entity's, so the next SetTarget treats any
		/// holder as new.
		/// </summary>
		private void ResetTarget()
		{
			currentTask = null;
			target = null;
			npc.TargetPoint = null;
			npc.Entity.PotentialTask = null;
		}

		/// <summary>
		/// Ignored while a task runs or when there are no holders. The nearest holder is used only
		/// if it offers one of the tasks. A new holder gets an interaction point, which also starts
		/// the path, and a potential task. The same holder gets a potential task again if it lost
		/// one. The host broadcasts only when a potential task was newly set.
		/// </summary>
		private void SetTarget(IEnumerable<ITaskHolder> holders, IEnumerable<Balance.Task> tasks)
		{
			if (holders == null || !holders.Any() || npc.Entity.ActiveTask != null)
				return;

			bool beginTask = false;

			ITaskHolder holder = holders.FindMin(h => (npc.transform.position - h.InstancePos).sqrMagnitude);

			if (!holder.Tasks.Any(task => tasks.Contains(task.task)))
				return;

			if (target != holder)
			{
				target = holder;
				previousTarget = target.InstancePos;
				npc.TargetPoint = GetTargetPoint(target.points);
				npc.Entity.PotentialTask = target.Tasks.Find(task => tasks.Contains(task.task));
				LogModule<LogModuleConfigs.Global>.i("Anomaly {0} sets target {1} with task {2}.", npc.Entity.Description.name, target.name, npc.Entity.PotentialTask.task.name);
				beginTask = true;
			}
			else if (npc.Entity.PotentialTask == null && target != null)
			{
				npc.Entity.PotentialTask = target.Tasks.Find(task => tasks.Contains(task.task));
				LogModule<LogModuleConfigs.Global>.i("Anomaly {0} sets target {1} with task {2}.", npc.Entity.Description.name, target.name, npc.Entity.PotentialTask.task.name);
				beginTask = true;
			}

			if (R.game.IsHost)
			{
				if (beginTask)
				{
					TaskData taskData = new TaskData(npc.Entity.PotentialTask.task.name, target.name, target.GridPosition, false);
					R.game.regime.StartTask(npc, taskData);
				}
			}
		}

		/// <summary>
		/// Tries interaction points nearest first and keeps the first that can be pathed to. For
		/// points 2, 5 and 9 away where the path to 2 fails, it returns the one 5 away. Returns
		/// null if none works.
		/// </summary>
		private InteractionPoint GetTargetPoint(IEnumerable<InteractionPoint> points)
		{
			var sortedPoints = points.OrderBy(point => (point.transform.position - npc.transform.position).sqrMagnitude).ToList();

			for (int i = 0; i < sortedPoints.Count; i++)
			{
				var point = sortedPoints[i].transform.position;

				if (npc.PreparePaths(point, false))
				{
					npc.SetAgentNextPath();
					return sortedPoints[i];
				}
			}

			return null;
		}
	}

#endregion
}
