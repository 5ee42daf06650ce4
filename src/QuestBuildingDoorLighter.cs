/*
 * Every frame, checks whether the prop's bounds carry a Door. Lights are added to the locator when
 * a Door appears and removed when it goes; added limits this to one call per change.
 */
using UnityEngine;

public class QuestBuildingDoorLighter : MonoBehaviour
{
    [SerializeField] private IProps iprops;
    private bool added;

    void Update ()
    {
        var door = iprops.Bounds.GetComponent<Door>();
        if (!added && door != null) {
            added = true;
            if (iprops.Locator != null) {
                iprops.Locator.AddLights();
            }
        } else if (added && door == null) {
            added = false;
            if (iprops.Locator != null) {
                iprops.Locator.RemoveLights();
            }
        }
    }
}
