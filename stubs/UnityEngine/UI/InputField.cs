// Stand-in for the engine's UI InputField: text limited by characterLimit, focus, onValueChanged and onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private bool m_Focused;

        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public SubmitEvent onEndEdit => m_OnEndEdit;
        public bool isFocused => m_Focused;
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? string.Empty;
                if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
                {
                    value = value.Substring(0, m_CharacterLimit);
                }
                if (value == m_Text)
                {
                    return;
                }
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                // Focus takes effect at once here; Unity sets isFocused only on its next update
                // after ActivateInputField.
                m_Focused = true;
            }
        }

        public void DeactivateInputField()
        {
            if (!m_Focused)
            {
                return;
            }
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
