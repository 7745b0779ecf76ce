// Stand-in for uGUI's Graphic, Image, RawImage and Text (the Unity engine is not rebuilt here): no
// drawing; they keep their values. Text measures its preferred size from its characters (rich
// text tags left out) so that a ContentSizeFitter can size it.
using System;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>
        /// Unlike Unity, where material gives the default UI material when none is set, both
        /// getters here return the stored field and so can give null.
        /// </summary>
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public Material materialForRendering { get { return m_Material; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        /// <summary>
        /// Unity fades the CanvasRenderer's alpha over the duration and leaves color alone. Here
        /// the color's alpha is set at once, so the change shows in color. The duration and
        /// ignoreTimeScale arguments are ignored.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = m_Color;
            c.a = alpha;
            m_Color = c;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>
        /// Shares the sprite field. In Unity, overrideSprite has its own field and setting it
        /// leaves sprite unchanged. Here, setting either one replaces both.
        /// </summary>
        public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Texture mainTexture { get { return m_Texture; } }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;

        public Font font { get; set; }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                GetComponent<ContentSizeFitter>()?.Fit();
            }
        }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; GetComponent<ContentSizeFitter>()?.Fit(); } }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        public float minWidth { get { return 0f; } }
        public float minHeight { get { return 0f; } }
        public float preferredWidth { get { return TextMeasure.PreferredWidth(m_Text, supportRichText, m_FontSize); } }
        public float preferredHeight { get { return TextMeasure.PreferredHeight(m_Text, supportRichText, m_FontSize) * lineSpacing; } }
    }

    /// <summary>
    /// The preferred size of a text without drawing it, for Text and TMPro's TMP_Text: an average
    /// glyph is about half the font size wide, a line 1.15 font sizes high; rich-text tags are left
    /// out when rich text is on.
    /// </summary>
    internal static class TextMeasure
    {
        static readonly Regex s_RichTextTags = new Regex("<[^>]+>");

        static string[] VisibleLines(string aText, bool aRichText)
        {
            return (aRichText ? s_RichTextTags.Replace(aText, string.Empty) : aText).Split('\n');
        }

        public static float PreferredWidth(string aText, bool aRichText, float aFontSize)
        {
            int longest = 0;
            foreach (string line in VisibleLines(aText, aRichText)) { longest = Math.Max(longest, line.Length); }
            return longest * aFontSize * 0.5f;
        }

        public static float PreferredHeight(string aText, bool aRichText, float aFontSize)
        {
            return VisibleLines(aText, aRichText).Length * aFontSize * 1.15f;
        }
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }
}
