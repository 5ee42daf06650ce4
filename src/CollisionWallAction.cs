using UnityEngine;
using UnityEngine.Events;

public class CollisionWallAction : MonoBehaviour
{
    [SerializeField]
    UnityEvent Event;

    /// <summary>
    /// Fires once; disabling the component stops later calls to this trigger handler.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        var body = other.GetComponent<WallTile>();
        if (body != null)
        {
            Event.Invoke();
            enabled = false;
        }
    }
}
