/*
 * Menu button that marks selection with a pair of bracket images and pulls them toward the caption
 * while pressed by shrinking the layout spacing. Hovering selects it, clicking while active runs
 * the action set in Ctor, and toggling it active fades the content between full and half opacity.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonWithBrackets : MainMenuButton, IPointerExitHandler
{
	[SerializeField] private Image leftBracket;
	[SerializeField] private Image rightBracket;
	[SerializeField] private float clickedOffset = 8;
	[SerializeField] private float normalOffset = 16;
	
	[SerializeField] private HorizontalLayoutGroup layout;
	[SerializeField] private Text caption;
	[SerializeField] private GameObject content;

	private float leftStartPos;
	private float rightStartPos;
	private float leftBracketOffset;
	private float rightBracketOffset;
	
	private bool isPointerAbove = false;
	
	private void Start()
	{
		leftBracket.SetActive(false);
		rightBracket.SetActive(false);
	}

	public void Ctor(Action buttonClickAction)
	{
		clickAction = buttonClickAction;
	}

	private void Update()
	{
		// Spacing drops to clickedOffset while either mouse button is held over this button, or
		// while Space or Return is held wherever the pointer is; otherwise it returns to
		// normalOffset every frame.
		if ((Input.GetMouseButton(0) && isPointerAbove) || (Input.GetMouseButton(1) && isPointerAbove))
		{
			layout.spacing = clickedOffset;
		}
		else if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Return))
		{
			layout.spacing = clickedOffset;
		}
		else
		{
			layout.spacing = normalOffset;
		}
	}

	public override void SetActiveButton(bool active)
	{
		isActive = active;
		if (active)
		{
			content.DOFade(1, 0.1f);
		}
		else
		{
			content.DOFade(0.5f, 0.1f);
		}
	}
	
	public override void OnPointerEnter(PointerEventData eventData)
	{
		Select(true);
		isPointerAbove = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isPointerAbove = false;
	}

	private void ShowBrackets(bool state)
	{
		if (!isActive)
		{
			return;
		}
		
		leftBracket.SetActive(state);
		rightBracket.SetActive(state);
	}
	
	/// <summary>
	/// Selecting calls unselectedAction before playing the select sound; deselecting only hides the
	/// brackets and clears IsSelect.
	/// </summary>
	public override void Select(bool select = true)
	{
		if (select)
		{
			if (unselectedAction != null)
			{
				unselectedAction();
			}
			
			if(SelectSound != null)
			{
				SoundManager.StaticPlaySound (SelectSound);
			}
		}
		
		ShowBrackets(select);
		IsSelect = select;
	}

	public override void OnClick()
	{
		if(ClickSound != null)
		{
			SoundManager.StaticPlaySound (ClickSound);
		}

		if(clickAction != null)
		{
			clickAction();
		}

		// Resets the pressed spacing and hides the brackets right after the action runs.
		layout.spacing = normalOffset;
		ShowBrackets(false);
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (isActive)
		{
			OnClick();
		}
	}
}
