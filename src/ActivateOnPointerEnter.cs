/*
 * Shows the serialized tooltip object while the pointer is over this UI element and hides it again
 * when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActivateOnPointerEnter : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
  [SerializeField]
  private GameObject tooltip;

  public void OnPointerEnter(PointerEventData eventData)
  {
    this.tooltip.gameObject.SetActive(true);
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    this.tooltip.gameObject.SetActive(false);
  }
}
