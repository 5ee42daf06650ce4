// Stand-in for the engine's EventTrigger: a component whose entries are set up in the editor; none exist headlessly.
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
    }
}
