using UnityEngine;
using UnityEngine.Events;

public class CollisionWallAction : MonoBehaviour
{
    [SerializeField]
    UnityEvent Event;

    /// <summary>
    /// Fires once; once the component is disabled, later calls to this trigger handler do nothing.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        var body = other.GetComponent<WallTile>();
        if (body != null && enabled)
        {
            Event.Invoke();
            enabled = false;
        }
    }
}
