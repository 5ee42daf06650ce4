// Stand-in for the engine's ContentSizeFitter: a marker component; preferred sizes are not computed headlessly.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
    }
}
