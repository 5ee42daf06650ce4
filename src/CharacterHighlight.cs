/*
 * Drives a hero's outline on top of ContourHighlighter. Hovering turns the contour on, and leaving
 * turns it off unless the hero is fallen or selected. Each frame, Update casts the hero's capsule
 * toward the camera and, once its fade-out pass is done, switches to the SelectionGlow colour when
 * a WallTile is in the way. CharacterSelected resets that pass. Init must run before Update,
 * because it fetches the CapsuleCollider and Hero that the other methods read.
 */
using UnityEngine;

public class CharacterHighlight : ContourHighlighter
{
	CapsuleCollider controller;
	Hero character;

	private bool fadeOutShown;

	protected override void OnHighlightOn()
	{
		base.OnHighlightOn();
		if (this.character.IsFallen)
		{
			return;
		}
		this.SetContourOn();
	}

	protected override void OnHighlightOff()
	{
		base.OnHighlightOff();
		if (this.character.IsFallen || character.IsThisSelected)
		{
			return;
		}
		if (!base.IsMouseOver)
		{
			// Clearing contourByTime lets the SetContourOff below take effect, since ContourOff
			// ignores calls while a timed contour is running.
			this.contourByTime = false;
		}
		this.SetContourOff();
	}

	public override void Init()
	{
		base.Init();
		this.controller = base.GetComponent<CapsuleCollider>();
		this.character = base.GetComponent<Hero>();
	}

	private void Start()
	{
		highlighter.occluder = true;
	}

	private void Update()
	{
		if (!this.character.IsSelectable)
		{
			this.SetContourOff();
			return;
		}
		// The contour is left as it is while this is the highlighted object without a hover, while
		// a timed contour runs, or while the hero is fallen.
		if ((this.Highlighted && !base.IsMouseOver) || this.contourByTime || this.character.IsFallen)
		{
			return;
		}
		// Vector3.back rotated by the camera's rotation points from the scene toward the camera,
		// so the cast finds geometry between the hero and the viewer.
		Vector3 rayDirection = Camera.main.transform.rotation * Vector3.back;
		Vector3 point = this.controller.transform.position + this.controller.center;
		// The capsule's two sphere centres sit height/2 − radius below and above its centre;
		// height 2 and radius 0.5 put them 0.5 below and 0.5 above.
		point.y -= this.controller.height / 2f - this.controller.radius;
		Vector3 point2 = this.controller.transform.position + this.controller.center;
		point2.y += this.controller.height / 2f - this.controller.radius;
		RaycastHit[] array = Physics.CapsuleCastAll(point, point2, this.controller.radius, rayDirection);
		int i = 0;
		// The wall test only runs after the fade-out pass. Any WallTile hit shows the
		// SelectionGlow contour with no timer (time 0) and ends the frame.
		while (i < array.Length && this.fadeOutShown)
		{
			if (array[i].transform.gameObject.GetComponent<WallTile>() != null)
			{
				this.ContourOn(B.gameSettings.visual.selection.SelectionGlow, 0f, B.gameSettings.visual.selection.HighlightCharacterFadeIn);
				return;
			}
			i++;
		}
		// The first Update after a reset fades the contour out once and marks the pass as done.
		if (!this.fadeOutShown)
		{
			SetContourOff();

            this.fadeOutShown = true;
			return;
		}
		if (character.IsThisSelected)
		{
			SetContourOn();
		}
	}

	public void CharacterSelected(bool selected)
	{
		// Resetting the flag makes the next Update run its fade-out pass before the wall check.
		fadeOutShown = false;
		SetSeeThroughPermanentOn(selected);
		if (selected)
		{
			if ((IsContourOn || (IsMouseOver && selected)))
			{
				SetContourOff();
			}
			else
			{
				SetContourOn();
			}
		}
		else
		{
			// When the hero is deselected under the mouse, the contour stays on and the pass is
			// marked done, so Update does not clear it.
			if (IsMouseOver)
			{
				SetContourOn();
				fadeOutShown = true;
			}
		}
	}

	void SetContourOn()
	{
		// When HeroSelectedContourTime is above zero, this locks the contour, and later ContourOn
		// and ContourOff calls are ignored until TimeIsUp.
		this.ContourOn(B.gameSettings.visual.selection.HighlightCharacterColor, B.gameSettings.visual.selection.HeroSelectedContourTime, B.gameSettings.visual.selection.HighlightCharacterFadeIn);
	}

	void SetContourOff()
	{
		this.ContourOff(B.gameSettings.visual.selection.HeroSelectedContourTime, B.gameSettings.visual.selection.HighlightCharacterFadeOut);
	}
}
