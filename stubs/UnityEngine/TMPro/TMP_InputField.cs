// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField, a Unity package; not rebuilt
// here): no keyboard, it keeps its text as the uGUI InputField stand-in does (their shared
// TextInputField base). onValueChanged runs when the text is set to a new value and onEndEdit
// when editing ends (ActivateInputField, set text, DeactivateInputField, or a submit event
// toggling the two).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : TextInputField<TMP_InputField.OnChangeEvent, TMP_InputField.SubmitEvent>
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] TMP_Text m_TextComponent;

        public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }

        protected override void UpdateLabel()
        {
            if (m_TextComponent != null) { m_TextComponent.text = text; }
        }
    }
}
