/*
 * Plays the configured button click sound when the left or right mouse button is released while
 * the pointer is over this element. The pointer callbacks track hover, and Update polls the mouse
 * each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonClickSound : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
  private bool isMouseOver;

  public void OnPointerEnter(PointerEventData eventData)
  {
    this.isMouseOver = true;
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    this.isMouseOver = false;
  }

  private void Update()
  {
    if (!Input.GetMouseButtonUp(0) && !Input.GetMouseButtonUp(1) || !this.isMouseOver)
      return;
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
  }
}
