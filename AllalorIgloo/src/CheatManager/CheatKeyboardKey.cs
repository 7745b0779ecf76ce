using UnityEngine;
using UnityEngine.UI;

namespace Allalor.Igloo.CheatManager
{
    /// <summary>
    /// One key of a CheatKeyboard: a character to type, or an action (enter, backspace, space,
    /// caret moves, shift). A letter follows its keyboard's IsUpper.
    /// </summary>
    public class CheatKeyboardKey : MonoBehaviour
    {
        public enum ECheatKeyType
        {
            CheatKeyTypeClassic,
            CheatKeyTypeEnter,
            CheatKeyTypeBackspace,
            CheatKeyTypeSpace,
            CheatKeyTypeMoveLeft,
            CheatKeyTypeMoveRight,
            CheatKeyTypeShift
        }

        public ECheatKeyType m_Type;
        /// <summary>The character a classic key types, in lower case.</summary>
        public char m_Character;
        public Text m_Label;
        /// <summary>The graphic coloured when the key is the active one.</summary>
        public Graphic m_Background;

        public char Key
        {
            get
            {
                var keyboard = gameObject.GetComponentInParent<CheatKeyboard>(true);
                return keyboard != null && keyboard.IsUpper ? char.ToUpperInvariant(m_Character) : m_Character;
            }
        }

        public bool IsLetter { get { return m_Type == ECheatKeyType.CheatKeyTypeClassic && char.IsLetter(m_Character); } }

        public Color Color
        {
            get { return m_Background != null ? m_Background.color : Color.clear; }
            set
            {
                if (m_Background != null)
                {
                    m_Background.color = value;
                }
            }
        }

        /// <summary>Shows the character of a classic key in the current case.</summary>
        public void UpdateText()
        {
            if (m_Label != null && m_Type == ECheatKeyType.CheatKeyTypeClassic)
            {
                m_Label.text = Key.ToString();
            }
        }
    }
}
