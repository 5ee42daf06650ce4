/*
 * Toggles the window's active state, reading the current state from the window itself rather than
 * from the cached flag.
 */
using UnityEngine;

public class ShowHideWindow : MonoBehaviour
{
  [SerializeField]
  private GameObject window;
  private bool isShown;

  public void ShowHide()
  {
    this.isShown = !this.window.activeSelf;
    this.window.SetActive(this.isShown);
  }
}
