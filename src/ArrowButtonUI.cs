using UnityEngine;

/// <summary>
/// Scroll arrow of a list, shown only while there is more to scroll to on its side.
/// </summary>
public class ArrowButtonUI : MonoBehaviour
{
    public bool Active { get; private set; }

    public void Activate(bool active)
    {
        Active = active;
        gameObject.SetActive(active);
    }
}
