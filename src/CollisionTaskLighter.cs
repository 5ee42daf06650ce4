using UnityEngine;
using UnityEngine.Events;

public class CollisionTaskLighter : MonoBehaviour
{
    [SerializeField]
    UnityEvent Event;

    /// <summary>
    /// Fires once; while the component is disabled, later calls to this trigger handler do nothing.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        var body = other.GetComponent<TaskLighter>();
        if (enabled && body != null)
        {
            Event.Invoke();
            enabled = false;
        }
    }
}
