/*
 * Adds every child Graphic, inactive ones included, to InputController.GraphicsToHideArrow on
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
public class PauseButtonUI : MonoBehaviour
{
    void Awake()
    {
        InputController.GraphicsToHideArrow.AddRange(GetComponentsInChildren<Graphic>(true));
    }
}
