/*
 * Fires Event once, when the prop picked by the sibling AttachToPropStoryEventPlayer reaches
 * TargetState. It subscribes in Awake, so the handler is in place before the base Start raises
 * OnPlay, then polls the prop's state every frame.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AttachToPropStoryEventPlayer))]
public class PropChangeStateListener : MonoBehaviour
{
    [SerializeField]
    string TargetState;

    [SerializeField]
    UnityEngine.Events.UnityEvent Event;

    bool triggered;

    StatePropEntity AttachedToProp;

    private void Awake()
    {
        GetComponent<AttachToPropStoryEventPlayer>().OnPlay += OnPlay;
    }

    void OnPlay()
    {
        AttachedToProp = GetComponent<AttachToPropStoryEventPlayer>().AttachedToProp as StatePropEntity;
        if (AttachedToProp == null)
        {
            // Destroys the whole effect object, player included, when the chosen prop has no
            // states.
            LogModule<LogModuleConfigs.Global>.e("PropChangeStateListener attached to prop with no state. Effect will be desrtoyed");
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (!triggered && AttachedToProp != null && AttachedToProp.CurrentState.Name == TargetState)
        {
            triggered = true;
            Event.Invoke();
        }
    }
}
