/*
 * Portrait in a cut scene with three states: hidden, active at full colour under a given parent,
 * and dimmed to half brightness.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CutSceneHeroView : MonoBehaviour
{
    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();    
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Activate(Transform place)
    {
        gameObject.SetActive(true);
        image.color = Color.white;
        // Passing false keeps the local layout values instead of the world position.
        transform.SetParent(place, false);
    }

    public void Deactivate()
    {
        image.color = new Color(0.5f, 0.5f, 0.5f);
    }
}
