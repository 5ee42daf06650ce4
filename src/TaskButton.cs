using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Balance;

#if UNITY_EDITOR
	using UnityEditor;
#endif

public class TaskButton : MonoBehaviour
{
	[SerializeField]
	protected Button	button;

	[SerializeField]
	private Slider		slider;
	
	private float		clickTime;
	protected IEnumerable<InteractionPoint> points;
	public IEnumerable<InteractionPoint> Points
	{
		set
		{
			var specialPoints = value.Where(point => point.OnlyForTasks != null && point.OnlyForTasks.Length > 0);
			points = specialPoints.Where(point => point.OnlyForTasks.Contains(CurrentTask.task));
			if (!points.Any())
				points = value.Except(specialPoints);
		}
	}
	
	public bool Enable
	{
		get
		{
			return button.interactable;
		}
		set
		{
			button.interactable = value;
			if (button.targetGraphic != null)
				button.targetGraphic.raycastTarget = value;
		}
	}
	
	public Hero CurrentCharacter { get; set; }
	public TaskInstance CurrentTask { get; set; }

	public Button.ButtonClickedEvent OnClick
	{
		get { return button.onClick ; }
	}
	
	void Awake()
	{
		SetClickButtons((CustomButton)button);
		OnAwake();
	}

	protected virtual void OnAwake() {}

	protected void SetClickButtons(CustomButton customButton)
	{
		customButton.clickButtonsType = new List<PointerEventData.InputButton>()
		{
			PointerEventData.InputButton.Left, PointerEventData.InputButton.Right
		};
	}
	
	public void UpdateTask(bool showLightCondition = true, bool enable = true)
	{
		if (CurrentTask == null)
			return;
		
		Enable = enable;
		gameObject.SetActive(showLightCondition);
		
		UpdateSlider();
	}

	public void UpdateSlider(float value)
	{
		if (slider != null) 
			slider.value = value;
	}

	private void UpdateSlider()
	{
		if(CurrentCharacter == null)
		{
			UpdateSlider(0);
			return;
		}
		
		TaskInstance activeTask = CurrentCharacter.Entity.ActiveTask;
		if( activeTask == null || activeTask != CurrentTask)
		{
			CurrentCharacter = null;
			UpdateSlider(0);
			return;
		}

		if (!activeTask.lifeTime.Infinite)
			UpdateSlider((float)(activeTask.lifeTime.remainTime / activeTask.lifeTime.time));
	}
	
	public void Click(Hero hero = null, bool checkSamePos = false, bool sendClick = false)
	{
		if (SingletonComponent<InputController>.Instance != null)
		{
			if (checkSamePos && !SingletonComponent<InputController>.Instance.IsCameraOnSamePos)
				return;
		}

		var auto = hero == null;
		hero = hero ?? SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter;

		// Двойной клик по таску, которуй выполняет герой
		var sameTask = hero.Entity.PotentialTask == CurrentTask;
		var doublePress = Time.time - clickTime < SingletonComponent<InputController>.Instance.timeToCheckDoubleClick;
		clickTime = Time.time;

		if (doublePress)
		{
			if (sameTask)
				return;
		}

		if (hero.Entity.ActiveTask != null)
		{
			if (hero.Entity.ActiveTask == CurrentTask && hero.MakingDecision == null)
			{
				SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.doTaskClick);

				if (R.game.IsMultiPlayer)
				{
					if (hero.Entity.ActiveTask.lifeTime.remainTime < B.gameSettings.networkSettings.taskCancelRemainTime)
					{
						SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cantDoTaskClick);
						return;
					}
				}

				R.game.regime.StopTask(hero);
			}
			else
			{
				GlobalTextTooltip.ShowLocal(LC.T("hero_busy_description"), hero.IsLocalPlayer);
				SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cantDoTaskClick);
			}

			return;
		}

		if(hero.NetCtrl)
            if (hero.NetCtrl.HasTaskOnOtherClients())
            {
                R.game.regime.NetLog("Hero {0} is busy for other clients", hero.Entity.name);
                GlobalTextTooltip.ShowLocal(LC.T("hero_busy_description"), hero.IsLocalPlayer);
                SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cantDoTaskClick);
                return;
            }

		InputController.IsManualControl = false;
		
		if (points == null || !points.Any())
		{
			LogModule<LogModuleConfigs.Global>.e("Task is not reachable!");
			SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cantDoTaskClick);
			return;
		}

		if (CurrentTask.IsInProgress)
		{
			if (!sameTask)
				GlobalTextTooltip.ShowLocal(LC.T("task_in_progress_message"), hero.IsLocalPlayer);

			SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cantDoTaskClick);
			return;
		}
		
		if (CurrentTask.IsTaskHolderBlocked && CurrentTask.TaskHolder != hero.Entity)
		{
			GlobalTextTooltip.ShowLocal(LC.T("task_is_blocked"), hero.IsLocalPlayer);
			SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cantDoTaskClick);
			return;
		}

		if (hero == null || !CurrentTask.CanStart(hero.Entity))
		{
			GamePanelLog.PrintLocal(hero.IsLocalPlayer, CurrentTask.GetConditionsMessage(hero.Entity));
			SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cantDoTaskClick);
			return;
		}

		if (auto || sendClick)
		{
			if (MainMenuScene.MultiplayerSelected)
			{
				TaskData data = new TaskData(CurrentTask.task.name, CurrentTask.TaskHolder.name, CurrentTask.TaskHolder.GridPosition, false);
                NPC npc = CurrentTask.TaskHolder.InstanceGameObject.GetComponent<NPC>();
                if (CurrentTask.TaskHolder is CharacterEntity && npc != null)
                {
                    data.propsName = npc.Entity.NpcID;
                }
				R.game.regime.StartTask(hero, data);
			}
			else
			{
				SceneObj<CharacterMoveController>.SceneInstance.SortAndMoveToNearestPoints(points, CurrentTask, hero);
				hero.Entity.PotentialTask = CurrentTask;
			}
		}
		else
		{
			SceneObj<CharacterMoveController>.SceneInstance.SortAndMoveToNearestPoints(points, CurrentTask, hero);
			hero.Entity.PotentialTask = CurrentTask;
		}

		SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.doTaskClick);
	}
}
