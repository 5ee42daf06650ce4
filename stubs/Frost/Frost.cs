// Stand-in for Blackfire Studio's Frost camera effect: keeps the frost coverage; nothing is drawn.
using UnityEngine;

namespace BlackfireStudio
{
    public class Frost : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float coverage;
    }
}
