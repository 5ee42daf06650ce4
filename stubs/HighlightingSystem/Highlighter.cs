// Stand-in for the Highlighting System's Highlighter: keeps the constant-highlight state, color and fade time.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool occluder;

        public bool constant { get; private set; }
        public Color constantColor { get; private set; }
        public float transitionTime { get; private set; }

        public void ConstantOn(Color color, float time)
        {
            constantColor = color;
            ConstantSwitch(true, time);
        }

        public void ConstantOff(float time)
        {
            ConstantSwitch(false, time);
        }

        public void ConstantOnImmediate()
        {
            ConstantSwitch(true, 0f);
        }

        // Renderers are looked up when highlighting is drawn, so there are no cached materials to rebuild.
        public void ReinitMaterials()
        {
        }

        void ConstantSwitch(bool on, float time)
        {
            constant = on;
            transitionTime = Mathf.Max(0f, time);
        }
    }
}
