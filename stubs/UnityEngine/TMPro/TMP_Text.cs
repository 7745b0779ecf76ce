// Stand-in for TextMesh Pro's text components and font assets (TMPro, a Unity package; not rebuilt
// here): TMP_Text, TextMeshProUGUI, TMP_Asset and TMP_FontAsset. Nothing is drawn: the text and its
// settings are kept, and the preferred size is measured as the uGUI Text stand-in does (half a font
// size per character, 1.15 font sizes per line, rich-text tags left out) so a ContentSizeFitter can
// size it. A TMP_FontAsset is a ScriptableObject: Resources.Load<TMP_FontAsset>("Fonts/<name>")
// reads Fonts/<name>.json (a blank "{}" is a placeholder font) and gives null when there is none.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public List<TMP_FontAsset> fallbackFontAssets = new List<TMP_FontAsset>();
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected bool m_isRichText = true;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? string.Empty;
                Refit();
            }
        }

        public void SetText(string sourceText) { text = sourceText; }

        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;
                Refit();
            }
        }

        public bool richText { get { return m_isRichText; } set { m_isRichText = value; } }

        void Refit()
        {
            if (m_GameObject != null && !m_Destroyed) { GetComponent<ContentSizeFitter>()?.Fit(); }
        }

        public float minWidth { get { return 0f; } }
        public float minHeight { get { return 0f; } }
        public float preferredWidth { get { return TextMeasure.PreferredWidth(m_text, m_isRichText, m_fontSize); } }
        public float preferredHeight { get { return TextMeasure.PreferredHeight(m_text, m_isRichText, m_fontSize); } }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
