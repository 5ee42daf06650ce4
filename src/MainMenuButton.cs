/*
 * Base class for menu buttons driven by Unity pointer events. Subclasses implement the enter and
 * click handlers, and Init stores the two sounds and the unselect callback those handlers use.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class MainMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler {
    public AudioClip ClickSound { get; set; }
    public AudioClip SelectSound { get; set; }

    public bool IsSelect { get; protected set; }
    public bool IsActive {
        get { return isActive; }
    }

    protected System.Action unselectedAction;
    protected System.Action clickAction;
    /// <summary>
    /// Buttons start active. IsActive only reads this field, and because the field is protected,
    /// only subclasses can change it.
    /// </summary>
    protected bool isActive = true;

    public void Init(AudioClip clickSound, AudioClip selectSound, System.Action UnselectAction) {
        ClickSound = clickSound;
        SelectSound = selectSound;
		unselectedAction = UnselectAction;
    }

    //Control Element input events
    public abstract void OnPointerEnter(PointerEventData eventData = null);

    public abstract void OnPointerClick(PointerEventData eventData = null);

    public virtual void Select(bool select) { }

    public virtual void OnClick() { }

    public virtual void SetActiveButton(bool active) { }
}
