/*
 * While the pointer is over this UI element, swaps the system cursor for cursorTexture. It can
 * also spawn a cursorPrefab child that follows the mouse each frame. Leaving the element, or
 * disabling it, restores the default cursor and destroys the spawned child.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorImageSetterUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] private Sprite cursorTexture;
	[SerializeField] private GameObject cursorPrefab;
	private CursorMode cursorMode;
	private Vector2 hotSpot = Vector2.zero;
	private GameObject customGO;

	public void OnPointerEnter(PointerEventData data)
	{
		if (this.cursorPrefab != null)
		{
			this.customGO = Object.Instantiate(this.cursorPrefab);
			this.customGO.transform.SetParent(this.transform);
		}

		// The hot spot is half the sprite rect's height for x and half its width for y; a 32x32
		// sprite gives (16, 16).
		CursorSetter.CustomCursor(
			this.cursorTexture, new Vector2(this.cursorTexture.rect.height / 2, this.cursorTexture.rect.width / 2));
	}

	public void OnPointerExit(PointerEventData data)
	{
		CursorSetter.DefaultCursor();
		if (this.customGO != null)
		{
			Destroy(this.customGO);
		}
	}

	void Update()
	{
		if (this.customGO != null)
		{
			this.customGO.transform.position = InputController.MouseScreenPos;
		}
	}

	/// <summary>
	/// Also restores the cursor here, because an element disabled while hovered never receives
	/// OnPointerExit.
	/// </summary>
	void OnDisable()
	{
		CursorSetter.DefaultCursor();
		if (this.customGO != null)
		{
			Destroy(this.customGO);
		}
	}
}
