using UnityEngine;

/// <summary>
/// Sits on a door inside a predefined object. isBlocker marks the door that belongs to the zone's
/// blocker itself rather than a door the blocker only holds.
/// </summary>
public class PredefinedCommonPropsInstantiator : MonoBehaviour
{
    public bool isBlocker;
}
