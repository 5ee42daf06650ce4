/*
 * Toggles two pin images so that exactly one shows: pinOn when Enable gets true, pinOff otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerkPinUI : MonoBehaviour
{
  [SerializeField]
  private Image pinOn;
  [SerializeField]
  private Image pinOff;

  public void Enable(bool isEnable)
  {
    this.pinOff.gameObject.SetActive(!isEnable);
    this.pinOn.gameObject.SetActive(isEnable);
  }
}
