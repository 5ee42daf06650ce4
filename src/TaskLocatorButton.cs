using System.Collections.Generic;
using Balance;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Task icon around a task locator. It shows the task's normal icon when the hero can start it,
/// the disabled icon when not, and the inverted icon while its hero performs it; the epic
/// animation replaces the normal one on a target holder. Without a task it is the locator's fuel
/// indicator, normal while the holder works.
/// </summary>
public class TaskLocatorButton : TaskButton
{
    public class TaskIconInfo
    {
        public AnimatedTexture texture;

        public Sprite icon;

        public Sprite invertedIcon;

        public Sprite disabledIcon;

        public AnimatedTexture epicIcon;
    }

    private const string MoveUpParameter = "MoveUp";

    [SerializeField]
    private Image icon;

    [SerializeField]
    private RawImageAnimator animatedIcon;

    [SerializeField]
    private Animator animator;

    private TaskIconInfo iconInfo;

    private Sprite shownSprite;

    private AnimatedTexture shownTexture;

    public Animator Animator
    {
        get { return this.animator; }
    }

    /// <summary>
    /// The task needs equipment the squad has never found and does not show it as a plain item.
    /// </summary>
    public bool UnknownEquipmentRequire
    {
        get
        {
            if (this.CurrentTask == null)
            {
                return false;
            }
            Task task = this.CurrentTask.task;
            return task.EquipmentRequired && task.WhatEquipment != null && !task.ShowEquipmentAsItem && !R.game.world.squad.KnownEquipment.Contains(task.WhatEquipment);
        }
    }

    public void Ctor(ResourceSettings.TaskIconResource resource, IEnumerable<InteractionPoint> points, TaskInstance task, bool clickable)
    {
        TaskIconInfo info = new TaskIconInfo
        {
            texture = B.res.GetAnimatedButton(resource.tag),
            icon = resource.icon.asset,
            invertedIcon = resource.invertedIcon.asset,
            disabledIcon = resource.disabledIcon.asset,
            epicIcon = B.res.GetTaskEpicIcon(resource.tag)
        };
        this.Ctor(info, points, task, clickable);
    }

    public void Ctor(TaskIconInfo iconInfo, IEnumerable<InteractionPoint> points, TaskInstance task, bool clickable)
    {
        this.iconInfo = iconInfo;
        // Points filters by the current task, so the task is set first.
        this.CurrentTask = task;
        if (task != null)
        {
            this.Points = points;
        }
        this.button.interactable = clickable;
        if (clickable)
        {
            this.OnClick.AddListener(() => this.Click());
        }
        this.UpdateButton(null, task == null);
    }

    public bool ShouldShow()
    {
        return this.CurrentTask == null || this.CurrentTask.enabled && !this.CurrentTask.IsCompleted;
    }

    /// <summary>
    /// hero is the one the icon is shown for; without a task, enabled tells whether the fuel holder
    /// works.
    /// </summary>
    public void UpdateButton(Hero hero, bool enabled = true)
    {
        if (this.CurrentTask == null)
        {
            this.Show(enabled ? this.iconInfo.icon : this.iconInfo.disabledIcon, enabled ? this.iconInfo.texture : null);
            return;
        }
        if (hero != null && hero == this.CurrentCharacter && hero.Entity.ActiveTask == this.CurrentTask)
        {
            this.Show(this.iconInfo.invertedIcon, null);
        }
        else if (hero == null || this.UnknownEquipmentRequire || !this.CurrentTask.CanStart(hero.Entity))
        {
            this.Show(this.iconInfo.disabledIcon, null);
        }
        else
        {
            bool epic = this.iconInfo.epicIcon != null && this.CurrentTask.TaskHolder != null && this.CurrentTask.TaskHolder.IsTarget;
            this.Show(this.iconInfo.icon, epic ? this.iconInfo.epicIcon : this.iconInfo.texture);
        }
    }

    public void MoveUp(bool up)
    {
        this.animator.SetBool(MoveUpParameter, up);
    }

    /// <summary>
    /// The button is back in its place once it is not raised and no transition runs.
    /// </summary>
    public bool IsReturned()
    {
        return !this.animator.isInitialized || !this.animator.GetBool(MoveUpParameter) && !this.animator.IsInTransition(0);
    }

    /// <summary>
    /// An animation, when given and the button has an animated icon, is played instead of the
    /// sprite. Only a change restarts it.
    /// </summary>
    private void Show(Sprite sprite, AnimatedTexture texture)
    {
        bool animated = texture != null && this.animatedIcon != null;
        if (animated)
        {
            if (texture != this.shownTexture)
            {
                this.animatedIcon.SetTexture(texture.texture, texture.framesPerSecond);
            }
            this.shownTexture = texture;
            this.shownSprite = null;
        }
        else
        {
            if (sprite != this.shownSprite)
            {
                this.icon.sprite = sprite;
            }
            this.shownSprite = sprite;
            this.shownTexture = null;
        }
        if (this.animatedIcon != null)
        {
            this.animatedIcon.SetActive(animated);
        }
        this.icon.SetActive(!animated);
    }
}
