/*
 * Invokes Event once, delay seconds after Awake.
 */
using UnityEngine;

public class DelayAction : MonoBehaviour
{
    [SerializeField]
    UnityEngine.Events.UnityEvent Event;

    [SerializeField]
    float delay = 2;

    private void Awake()
    {
        // The call is scheduled by method name, so renaming DoAction breaks it.
        Invoke("DoAction", delay);
    }

    void DoAction()
    {
        Event.Invoke();
    }
}
