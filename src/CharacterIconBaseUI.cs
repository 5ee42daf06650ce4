/*
 * Keeps a hero's portrait, task icon, progress bars and cancel button in step with that hero's
 * state on every frame. UpdateIcon decides between a task view and a walk, run or idle gait view,
 * applies overrides for fallen, dead, mad and anabiosis heroes, and starts a red-back blink while
 * health is low. Clicking the portrait or double-clicking it reports a hero selection to the
 * InputController. The shared coroutine fields track the current blink run, so only one red-back
 * blink is active at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Balance;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterIconBaseUI : MonoBehaviour
{
    [SerializeField]
    protected DescriptionToolTip taskDescription;

    [SerializeField]
    protected Slider taskProgress;

    [SerializeField]
    protected Slider taskProgressAnimated;

    [SerializeField]
    protected Image taskIcon;

    [SerializeField]
    protected Image disconnectedImage;

    [SerializeField]
    protected RawImageAnimator taskIconAnimated;

    [SerializeField]
    protected Image taskInvertedIcon;

    [SerializeField]
    protected Button characterButton;

    [SerializeField]
    protected RawImageAnimator anabiosisIcon;

    [SerializeField]
    private Image anabiosisSlider;

    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Button cancelButtonAnimated;

    [SerializeField]
    protected GameObject charactersRedBack;

	/// <summary>
	/// Health strictly below this value counts as an alarm; with the default of 10, a health of 9.5
	/// alarms and 10 does not.
	/// </summary>
	[SerializeField]
	protected float alarmHealthValue = 10f;

    protected ObjectHighlight characterHighlighter;

    protected Coroutine coroutine;

    protected Coroutine characterBlinking;

    [HideInInspector]
    public bool isDisconnected;

    [HideInInspector]
    public bool isLoadingScene;

    public Hero CurrentCharacter { get; protected set; }

    public Sprite Icon { set{ characterButton.image.sprite = value; } }

    public bool IsMouseOverTaskButton { get; set; }

    public bool IsMouseOverHeroButton { get; set; }

    public bool IsPointerDownHero { get; set; }

    protected virtual void Awake()
	{
		InputController.OnDoubleClick += OnDoubleClick;
	}

    protected virtual void OnDestroy()
	{
		InputController.OnDoubleClick -= OnDoubleClick;
	}

    protected virtual void Update()
	{
		UpdateIcon();
		// The double-click flag survives only while the pointer stays on the portrait with the
		// left button held.
		if (!IsMouseOverHeroButton || !Input.GetMouseButton(0))
		{
			IsPointerDownHero = false;
		}
		// While that flag holds, the hero that is already selected is reported as selected again
		// on every frame.
		if (IsMouseOverHeroButton && IsPointerDownHero && CurrentCharacter == InputController.CurrentCharacter)
		{
			InputController.CharacterSelected(CurrentCharacter);
		}
	}

    private void OnDoubleClick()
	{
		IsPointerDownHero = true;
	}

    public void StopTaskAction()
	{
		SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.doTaskClick);
		R.game.regime.StopTask(CurrentCharacter);
	}

    protected void SetHeroButton(Hero hero)
	{
		Icon = (Sprite)hero.Entity.Description.icon;
		characterButton.onClick.RemoveAllListeners();
		characterButton.onClick.AddListener(delegate
		{
			SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
			// A click reselects the hero only when another hero is current, except in multiplayer,
			// where every click reselects.
			if (InputController.CurrentCharacter != hero || (R.game != null && R.game.IsMultiPlayer))
			{
				InputController.CharacterSelected(hero);
			}
		});
	}

    protected void UpdateIcon()
    {
	    if (isLoadingScene)
		{
			return;
		}
		if (isDisconnected)
		{
			disconnectedImage.SetActive(isDisconnected);
			return;
		}
		TaskInstance activeTask = CurrentCharacter.Entity.PotentialTask;
		// The gait view is used when there is no potential task, when it is not in progress, or
		// when it cannot be cancelled while another task is active.
		if (activeTask == null || !activeTask.PotenialInProgress || (!activeTask.task.CanCancel && CurrentCharacter.Entity.ActiveTask != null))
		{
			UpdateGaitIcon();
		}
		else
		{
			UpdateTaskIcon(activeTask);
		}
		Task potentialItemToUse = CurrentCharacter.Entity.PotentialItemToUse;
		if (potentialItemToUse != null)
		{
			// A pending item use replaces whatever animated icon the task or gait branch set
			// above.
			UpdateAnimatedTaskIcon(potentialItemToUse.AnimatedIcon.texture, potentialItemToUse.AnimatedIcon.framesPerSecond);
		}
		if (CurrentCharacter.IsFallen)
		{
			taskProgress.SetActive(false);
			taskProgressAnimated.SetActive(false);
		}
		// The blink starts with switchOff false, so the red back stays lit after the run ends, for
		// as long as the alarm lasts.
		if (HeroAlarmHealth() && characterBlinking == null && !CurrentCharacter.IsFallen && CurrentCharacter.isActiveAndEnabled)
		{
			characterBlinking = StartCoroutine(CharacterIconBlinking(switchOff: false));
		}
		// A hero that has been disabled loses its blink state and its red back, which lets a new
		// blink start once it is enabled again.
		if (characterBlinking != null && !CurrentCharacter.isActiveAndEnabled)
		{
			GamePanel.SceneInstance.StopBlinking(coroutine);
			charactersRedBack.SetActive(value: false);
			characterBlinking = null;
		}
		// The dead icon takes precedence; a living hero shows the madness icon whenever any effect
		// is Madness.
		if (CurrentCharacter.IsDead)
		{
			characterButton.image.sprite = B.gameSettings.visual.CharacterSetting.DeadCharacterIcon.asset;
		}
		else
		{
			bool flag = CurrentCharacter.Entity.Effects.Any((EffectInstance effect) => effect.effect is Madness);
			characterButton.image.sprite = (Sprite)(flag ? CurrentCharacter.Entity.Description.madnessIcon : CurrentCharacter.Entity.Description.icon);
		}
		anabiosisIcon.SetActive(CurrentCharacter.IsInAnabiosis);
		anabiosisSlider.SetActive(CurrentCharacter.Entity.AnabiosisEntity != null);
		// This guards the AnabiosisEntity read, because the line above shows the slider only when
		// that entity exists.
		if (anabiosisSlider.isActiveAndEnabled)
		{
			anabiosisSlider.fillAmount = CurrentCharacter.Entity.AnabiosisEntity.NormalizeFuel;
		}
		bool num = IsMouseOverTaskButton;
		// With an active task, cancelling needs hover, no pending decision and a cancellable task;
		// without one, it needs hover and a potential task. The button is also hidden while
		// paused.
		num = ((CurrentCharacter.Entity.ActiveTask != null) ? (num & (CurrentCharacter.MakingDecision == null && CurrentCharacter.Entity.ActiveTask.task.CanCancel)) : (num & (activeTask != null)));
		cancelButtonAnimated.SetActive(num && !GamePanel.ActivePause);
	}

    protected bool HeroAlarmHealth(Hero hero = null)
	{
		// This falls back to the displayed hero when no other hero is passed in.
		hero = hero ?? CurrentCharacter;
		return hero.Entity.stats[StatType.Health].value < alarmHealthValue;
	}

    public void UpdateAnimatedTaskIcon(Texture texture, float framesPerSecond)
	{
		taskProgressAnimated.SetActive(true);
		taskProgress.SetActive(false);
		taskIconAnimated.SetActive(true);
		taskIconAnimated.SetTexture(texture, framesPerSecond);
	}

    private void UpdateTaskIcon(TaskInstance activeTask)
	{
		if (activeTask.AnimatedIcon != null)
		{
			UpdateAnimatedTaskIcon(activeTask.AnimatedIcon.texture, activeTask.AnimatedIcon.framesPerSecond);
		}
		else
		{
			taskProgressAnimated.SetActive(false);
			taskProgress.SetActive(true);
			taskIcon.SetActive(true);
			taskIcon.sprite = activeTask.Icon;
		}
		taskDescription.Text = activeTask.task.FullDescription;
		taskProgressAnimated.GetComponent<DescriptionToolTip>().Text = activeTask.task.Caption;
		taskInvertedIcon.sprite = activeTask.InvertedIcon;
		taskProgress.maxValue = 1f;
		taskProgress.value = taskProgress.maxValue;
		// Infinite tasks keep the static bar full at 1. Example: time 10 and remainTime 4 give a
		// static bar of 1 - 0.4 = 0.6, which fills as time passes, or an animated bar of 0.4,
		// which drains.
		if (!activeTask.lifeTime.Infinite)
		{
			if (activeTask.AnimatedIcon == null)
			{
				taskProgress.value = 1f - (float)(activeTask.lifeTime.remainTime / activeTask.lifeTime.time);
			}
			else
			{
				taskProgressAnimated.value = (float)(activeTask.lifeTime.remainTime / activeTask.lifeTime.time);
			}
		}
	}

    private void UpdateGaitIcon()
	{
		if (CurrentCharacter.Ammo.CurrentToolWeapon != null)
		{
			taskIcon.SetActive(true);
			taskIcon.sprite = CurrentCharacter.Ammo.CurrentToolWeapon.Icon;
			taskDescription.Text = CurrentCharacter.Ammo.CurrentToolWeapon.FullDescription;
		}
		else
		{
			// With no tool in hand, the animated bar shows a run, walk or idle animation, checked
			// in that order.
			taskDescription.TextLocalizationKey = "EmptyTaskHand";
			taskProgressAnimated.GetComponent<DescriptionToolTip>().TextLocalizationKey = "EmptyTaskHand";
			taskProgress.gameObject.SetActive(false);
			taskProgressAnimated.SetActive(true);
			if (CurrentCharacter.IsRunning)
			{
				KeyValuePair<AssetRef<Sprite>, float> runCharacterIcon = B.gameSettings.visual.CharacterSetting.RunCharacterIcon;
				taskIconAnimated.SetTexture(runCharacterIcon.Key.asset.texture, runCharacterIcon.Value);
			}
			else if (CurrentCharacter.Goes)
			{
				KeyValuePair<AssetRef<Sprite>, float> walkCharacterIcon = B.gameSettings.visual.CharacterSetting.WalkCharacterIcon;
				taskIconAnimated.SetTexture(walkCharacterIcon.Key.asset.texture, walkCharacterIcon.Value);
			}
			else
			{
				KeyValuePair<AssetRef<Sprite>, float> idleCharacterIcon = B.gameSettings.visual.CharacterSetting.IdleCharacterIcon;
				taskIconAnimated.SetTexture(idleCharacterIcon.Key.asset.texture, idleCharacterIcon.Value);
			}
		}
		// Both bars are reset to their minimum, so no task progress shows in the gait view.
		taskProgress.value = taskProgress.minValue;
		taskProgressAnimated.value = taskProgressAnimated.minValue;
	}

    protected IEnumerator CharacterIconBlinking(bool switchOff = true)
    {
	    // Any earlier blink run is stopped first, so two runs never drive the red back at once.
	    if (coroutine != null)
		{
			GamePanel.SceneInstance.StopBlinking(coroutine);
		}
		charactersRedBack.SetActive(value: true);
		coroutine = GamePanel.SceneInstance.StartBlinking(Enumerable.Repeat(charactersRedBack, 1));
		yield return coroutine;
		// switchOff decides whether the red back stays visible once the blink run finishes;
		// clearing characterBlinking allows the next blink to start.
		charactersRedBack.SetActive(!switchOff);
		characterBlinking = null;
	}

    public void BlinkRedBack(bool switchOff)
	{
		// If a blink is already running, the request is ignored.
		if (characterBlinking == null)
		{
			characterBlinking = StartCoroutine(CharacterIconBlinking(switchOff));
		}
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
	    // Fallen heroes never take or clear the highlight from hover.
	    if (!CurrentCharacter.IsFallen)
	    {
		    InputController.HighlightedObject = characterHighlighter;
	    }
	}

    public void OnPointerExit(PointerEventData eventData)
    {
	    if (!CurrentCharacter.IsFallen)
    	{
		    InputController.HighlightedObject = null;
	    }
	}
}
