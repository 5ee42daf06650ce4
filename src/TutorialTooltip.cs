/*
 * Places a translated tutorial bubble on screen and keeps it there every frame. The first Ctor
 * attaches it to a UI object and copies that object's position. The props overload hangs it under
 * the game panel's tutorial parent and projects a world position instead. SetPivot aligns the
 * bubble and shows the one arrow matching the pivot. OnClick reports the key and hides the bubble.
 */
using Balance;
using FullInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialTooltip : BaseBehavior
{
	//////tooltip text
	[SerializeField] private Text text;

	//////tooltip button
	[SerializeField] private Button button;

	//////tooltip button parent
	[SerializeField] private GameObject buttonParent;

	//////tooltip props
	[SerializeField] private IProps props;

	/////tooltup translate key;
	[SerializeField] private string key;

	/////object the tooltip follows
	[SerializeField] private GameObject attachTo;

	////position offset
	public Vector3 offset;

	public Vector3 screenOffset;

	/// <summary>
	/// Pairs an arrow object with the pivot combination under which SetPivot shows it.
	/// </summary>
	private class Arrow
	{
		public GameObject obj;
		public DescriptionToolTip.PivotHorizontalType horizontal;
		public DescriptionToolTip.PivotVerticalType vertical;
	}

	[SerializeField] private Arrow[] arrows;

	/// <summary>
	/// Walks up from go and returns the first object that has a Canvas, which may be go itself. It
	/// returns null when no ancestor has one.
	/// </summary>
	private static GameObject GetRootCanvas(GameObject go)
	{
		if (go.GetComponent<Canvas>() != null)
		{
			return go;
		}
		if (!go.transform.parent)
		{
			return null;
		}
		return GetRootCanvas(go.transform.parent.gameObject);
	}

	public static TutorialTooltip Ctor(GameObject parent, string key, bool showButton, Vector3 offset)
	{
		var clone = Instantiate(B.res.prefabs.TutorialTooltip.asset);
		clone.attachTo = parent;

		// Moved under the canvas found above and set last, so it draws over that canvas's other
		// children.
		clone.transform.SetParent(GetRootCanvas(parent));
		clone.transform.SetAsLastSibling();

		clone.text.text = key.T();
		clone.key = key;

		clone.buttonParent.SetActive(showButton);

		clone.offset = offset;
		return clone;
	}

	/// <summary>
	/// With props set, UpdatePostion follows the props in world space rather than the attach
	/// object.
	/// </summary>
	public static TutorialTooltip Ctor(IProps props, string key, bool showButton, Vector3 offset, Vector3 screenOffset)
	{
		var obj = TutorialTooltip.Ctor(GamePanel.SceneInstance.tutorialParent, key, showButton, offset);
		obj.props = props;
		obj.screenOffset = screenOffset;
		return obj;
	}

	public void OnClick()
	{
		TutorialDialogClicked.DialogClicked(key);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// For props, the world position gets the global dialog offset plus offset, and screenOffset is
	/// turned into a world direction by the main camera. The sum is then converted to screen
	/// coordinates. Otherwise the attach object's position is copied as is.
	/// </summary>
	private void UpdatePostion()
	{
		if (props != null)
		{
			var pos = this.props.transform.position;
			pos += B.gameSettings.visual.tooltip.DialogOffset + this.offset;
			pos += Camera.main.transform.TransformDirection(this.screenOffset);
			transform.position = Camera.main.WorldToScreenPoint(pos);
		}
		else if (attachTo != null)
		{
			transform.position = attachTo.transform.position;
		}

		// Rotation is cleared every frame so the bubble stays upright.
		transform.localEulerAngles = Vector3.zero;
	}

	void Update ()
	{
		UpdatePostion();
	}
	
	public void SetPivot(DescriptionToolTip.PivotHorizontalType h, DescriptionToolTip.PivotVerticalType v)
	{
		DescriptionToolTip.SetPivot(gameObject.transform as RectTransform, h, v);
		foreach (var arrow in arrows)
		{
			if (arrow.obj == null)
			{
				continue;
			}
			// Only an arrow whose horizontal and vertical pivots both match is active; null
			// entries are skipped.
			arrow.obj.SetActive(arrow.horizontal == h && arrow.vertical == v);
		}
	}
}
