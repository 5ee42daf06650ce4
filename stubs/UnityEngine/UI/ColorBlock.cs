// Stand-in for the engine's ColorBlock: the tint colors of a Selectable's states.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_DisabledColor;

        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
    }
}
