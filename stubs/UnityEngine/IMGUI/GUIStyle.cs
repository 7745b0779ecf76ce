// Stand-in for IMGUI's style types (the Unity engine is not rebuilt here): GUIStyle, GUIStyleState,
// GUIContent, RectOffset. CalcSize measures text as the uGUI Text stand-in does (half a font size
// per character, 1.15 font sizes per line) plus padding, or returns the fixed size when set.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps IMGUI style settings as plain properties and sizes content with a fixed per-character
    /// estimate instead of a font.
    /// </summary>
    public enum ImagePosition
    {
        ImageLeft = 0,
        ImageAbove = 1,
        ImageOnly = 2,
        TextOnly = 3
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent(string.Empty);

        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(Texture image) { text = string.Empty; this.image = image; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }

        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; } = string.Empty;
    }

    [Serializable]
    public class GUIStyle
    {
        public const int DefaultFontSize = 13;

        public GUIStyle()
        {
            normal = new GUIStyleState();
            hover = new GUIStyleState();
            active = new GUIStyleState();
            focused = new GUIStyleState();
            onNormal = new GUIStyleState();
            padding = new RectOffset();
            margin = new RectOffset();
            border = new RectOffset();
            overflow = new RectOffset();
        }

        public GUIStyle(GUIStyle other) : this()
        {
            if (other == null) { return; }
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            font = other.font;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
            wordWrap = other.wordWrap;
            richText = other.richText;
            alignment = other.alignment;
            imagePosition = other.imagePosition;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            hover = new GUIStyleState { textColor = other.hover.textColor, background = other.hover.background };
            active = new GUIStyleState { textColor = other.active.textColor, background = other.active.background };
            focused = new GUIStyleState { textColor = other.focused.textColor, background = other.focused.background };
            onNormal = new GUIStyleState { textColor = other.onNormal.textColor, background = other.onNormal.background };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
            overflow = new RectOffset(other.overflow.left, other.overflow.right, other.overflow.top, other.overflow.bottom);
        }

        /// <summary>
        /// Builds a new style that carries only the name, unlike Unity, which looks the name up in
        /// the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string styleName)
        {
            return new GUIStyle { name = styleName };
        }

        public static GUIStyle none { get { return new GUIStyle(); } }

        public string name { get; set; } = string.Empty;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; }
        public bool stretchHeight { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public TextAnchor alignment { get; set; }
        public ImagePosition imagePosition { get; set; }
        public Vector2 contentOffset { get; set; }
        public GUIStyleState normal { get; set; }
        public GUIStyleState hover { get; set; }
        public GUIStyleState active { get; set; }
        public GUIStyleState focused { get; set; }
        public GUIStyleState onNormal { get; set; }
        public RectOffset padding { get; set; }
        public RectOffset margin { get; set; }
        public RectOffset border { get; set; }
        public RectOffset overflow { get; set; }
        public float lineHeight { get { return (fontSize > 0 ? fontSize : DefaultFontSize) * 1.15f; } }

        /// <summary>
        /// Uses a fixed estimate, unlike Unity, which measures the text with the font's glyphs; for
        /// example, 4 characters at size 10 with no padding give width 20 and height 11.5.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : DefaultFontSize;
            string text = content?.text ?? string.Empty;
            int longest = 0;
            string[] lines = text.Split('\n');
            foreach (string line in lines) { longest = Math.Max(longest, line.Length); }
            float width = imagePosition == ImagePosition.ImageOnly ? 0f : longest * size * 0.5f;
            float height = imagePosition == ImagePosition.ImageOnly ? 0f : lines.Length * size * 1.15f;
            if (content?.image != null)
            {
                width += content.image.width;
                height = Math.Max(height, content.image.height);
            }
            width += padding.horizontal;
            height += padding.vertical;
            return new Vector2(fixedWidth > 0f ? fixedWidth : width, fixedHeight > 0f ? fixedHeight : height);
        }

        /// <summary>
        /// The width is ignored here, unlike Unity, which wraps the text to that width when
        /// wordWrap is set.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }

        public override string ToString() { return "GUIStyle '" + name + "'"; }
    }
}
