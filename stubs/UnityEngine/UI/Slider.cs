// Stand-in for the engine's UI Slider: a value clamped to minValue..maxValue that fires onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        // A slider the scene did not wire gets a blank fill child, as its placeholders do.
        public RectTransform fillRect
        {
            get
            {
                // This stub makes and parents a Fill child when the field is null, unlike Unity,
                // whose fillRect getter just returns the field, which may be null.
                if (m_FillRect == null)
                {
                    m_FillRect = new GameObject("Fill").AddComponent<RectTransform>();
                    m_FillRect.SetParent(transform, false);
                }
                return m_FillRect;
            }
            set => m_FillRect = value;
        }
        public SliderEvent onValueChanged => m_OnValueChanged;

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value, false);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, false);
            }
        }

        public float value { get => m_Value; set => Set(value, true); }

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
