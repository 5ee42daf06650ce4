/*
 * Mirrors this component's enabled state onto two lists: activeVisible objects are active while it
 * is enabled, and inactiveVisible objects while it is disabled. Both lists are set again on every
 * enable and disable.
 */
using UnityEngine;

public class SwitchActiveList : MonoBehaviour
{

    public GameObject[] activeVisible;
    public GameObject[] inactiveVisible;

    void OnEnable()
    {
        foreach (var controlled in activeVisible)
        {
            controlled.SetActive(true);
        }
        foreach (var controlled in inactiveVisible)
        {
            controlled.SetActive(false);
        }
    }
    void OnDisable()
    {
        foreach (var controlled in activeVisible)
        {
            controlled.SetActive(false);
        }
        foreach (var controlled in inactiveVisible)
        {
            controlled.SetActive(true);
        }
    }

}
