// Stand-in for TextMeshPro (TMPro): TMP_InputField, a text entry. It holds its text (shown by its text
// component, and filtered by its character validation as TMP does), is focused while selected, and sends
// onValueChanged when its text changes and onEndEdit when an edit ends.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        public enum CharacterValidation
        {
            None,
            Integer,
            Decimal,
            Alphanumeric
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        string m_Text = string.Empty;
        CharacterValidation m_CharacterValidation = CharacterValidation.None;
        // The text child a TMP input field is made with.
        [SerializeField]
        TextMeshProUGUI m_TextComponent;
        bool m_IsFocused;

        public string text
        {
            get { return m_Text; }
            set
            {
                string text = Validate(value ?? string.Empty);
                if (text == m_Text)
                {
                    return;
                }
                m_Text = text;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
                onValueChanged.Invoke(m_Text);
            }
        }

        // The scene wires these to the game's handlers: a change of text, and the end of an edit (the player
        // leaving the field).
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public CharacterValidation characterValidation
        {
            get { return m_CharacterValidation; }
            set { m_CharacterValidation = value; }
        }

        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
        }

        public bool isFocused
        {
            get { return m_IsFocused; }
        }

        public void DeactivateInputField()
        {
            m_IsFocused = false;
        }

        public void OnSelect(BaseEventData eventData)
        {
            m_IsFocused = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
        }

        // Keeps the characters the validation allows, each checked against the text kept before it:
        // Integer takes digits and a leading '-', Decimal also one '.', Alphanumeric ASCII letters and digits.
        string Validate(string value)
        {
            if (m_CharacterValidation == CharacterValidation.None)
            {
                return value;
            }
            StringBuilder kept = new StringBuilder();
            foreach (char c in value)
            {
                bool allowed;
                switch (m_CharacterValidation)
                {
                    case CharacterValidation.Integer:
                        allowed = (c >= '0' && c <= '9') || (c == '-' && kept.Length == 0);
                        break;
                    case CharacterValidation.Decimal:
                        allowed = (c >= '0' && c <= '9') || (c == '-' && kept.Length == 0) || (c == '.' && kept.ToString().IndexOf('.') < 0);
                        break;
                    default:
                        allowed = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
                        break;
                }
                if (allowed)
                {
                    kept.Append(c);
                }
            }
            return kept.ToString();
        }
    }
}
