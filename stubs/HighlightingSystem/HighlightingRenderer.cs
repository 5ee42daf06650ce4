// Stand-in for the Highlighting System's camera renderer: a camera component switched on and off; nothing is drawn.
using UnityEngine;

namespace HighlightingSystem
{
    public class HighlightingRenderer : MonoBehaviour
    {
    }
}
