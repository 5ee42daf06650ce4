using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Hover tooltip of a UI element: while the pointer is over it (and it is enabled) its panel shows
/// textKey, a ready text, or else the localised text of localizationKey.
/// </summary>
public class UniversalTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string textKey;

    public string localizationKey;

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Text label;

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.label.text = !string.IsNullOrEmpty(this.textKey) ? this.textKey : LC.T(this.localizationKey);
        this.panel.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.panel.SetActive(false);
    }

    private void OnDisable()
    {
        this.panel.SetActive(false);
    }
}
