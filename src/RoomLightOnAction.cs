/*
 * Relays light changes of the room chosen by the sibling AttachToRoomStoryEventPlayer. After
 * OnPlay it forwards each OnLightOnOff call to OnEvent for on and to OffEvent for off.
 */
using UnityEngine;
using UnityEngine.Events;
[RequireComponent(typeof(AttachToRoomStoryEventPlayer))]

public class RoomLightOnAction : MonoBehaviour
{
    [SerializeField]
    UnityEvent OnEvent;
    [SerializeField]
    UnityEvent OffEvent;

    RoomEntity AttachedRoom;

    protected void Awake()
    {
        GetComponent<AttachToRoomStoryEventPlayer>().OnPlay += OnPlay;
    }

    protected void OnPlay()
    {
        AttachedRoom = GetComponent<AttachToRoomStoryEventPlayer>().AttachedRoom;

        AttachedRoom.OnLightOnOff += OnLightOnOff;
    }

    protected void OnDestroy()
    {
        // AttachedRoom is null when OnPlay never ran, so no handler was added.
        if (AttachedRoom != null)
        {
            AttachedRoom.OnLightOnOff -= OnLightOnOff;
        }
    }

    private void OnLightOnOff(bool value)
    {
        if(value) OnEvent.Invoke();
        else OffEvent.Invoke();
    }
}
