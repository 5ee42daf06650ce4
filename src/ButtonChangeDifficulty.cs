/*
 * Difficulty choice button whose hover state recolours its name and description, shows its header,
 * and resets every sibling in otherButtons so only one entry looks highlighted. Clicks play the
 * click sound and run the action passed to Ctor; while the button is inactive, clicks and hover
 * changes are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonChangeDifficulty : MainMenuButton
{
	public Text nameDifficulty;
	public Text descriptionDifficulty;
	public ButtonChangeDifficulty[] otherButtons;
	public GameObject header;
	public Color defaultNameColor = new Color(0f, 233f, 252f, 255f);
	public Color defaultDescColor = new Color(0f, 233f, 252f, 255f);
	public Color activeNameColor = new Color(255f, 255f, 255f, 255f);
	public Color activeDescColor = new Color(255f, 255f, 255f, 255f);

	public void Awake ()
	{
		nameDifficulty.color = defaultNameColor;
		descriptionDifficulty.color = defaultDescColor;
		header.SetActive (false);
	}

	public void Ctor(Action buttonClickAction)
	{
		clickAction = buttonClickAction;
	}
	
	public override void OnPointerClick(PointerEventData eventData)
	{
		if (!isActive)
		{
			return;
		}

		OnClick();
	}

	public override void OnClick()
	{
		if (!isActive)
		{
			return;
		}

		if(ClickSound != null)
		{
			SoundManager.StaticPlaySound (ClickSound);
		}

		if(clickAction != null)
		{
			clickAction();
		}
	}

	public override void OnPointerEnter(PointerEventData eventData = null)
	{
		if (!isActive)
		{
			return;
		}

		nameDifficulty.color = activeNameColor;
		descriptionDifficulty.color = activeDescColor;

		header.SetActive (true);

		for (var i = 0; i < otherButtons.Length; i++)
		{
			otherButtons[i].OnPointerExit ();
		}

		IsSelect = true;
	}

	/// <summary>
	/// Parameterless; sibling buttons call it from OnPointerEnter to return this one to the default
	/// colours, hide its header and clear IsSelect.
	/// </summary>
	public void OnPointerExit()
	{
		if (!isActive)
		{
			return;
		}

		nameDifficulty.color = defaultNameColor;
		descriptionDifficulty.color = defaultDescColor;

		header.SetActive (false);
		IsSelect = false;
	}

	public override void SetActiveButton(bool active)
	{
		isActive = active;
		var imgs = GetComponentsInChildren<GrayImageUI>();
		foreach (var varImg in imgs)
		{
			varImg.IsGray = !active;
			nameDifficulty.color = Color.gray;
			descriptionDifficulty.color = Color.gray;
		}

		// Disabling also hides the header, so a greyed button never looks hovered.
		if(!active)
		{
			header.SetActive (false);
		}
	}
}
