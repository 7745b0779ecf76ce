// Stand-in for Unity's asset types (the Unity engine is not rebuilt here): fonts, textures,
// sprites and materials. There is no renderer: they keep the values set on them, and a missing
// piece of art is a blank placeholder.
using System;

namespace UnityEngine
{
    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        public TextureFormat format { get; }

        public Color GetPixel(int x, int y) { return m_Pixels[y * width + x]; }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    m_Pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
                }
            }
        }

        /// <summary>
        /// Apply does nothing here, since there is no GPU copy to update; in Unity it uploads the
        /// pixels changed by SetPixel or SetPixels to the graphics card, and they are not drawn
        /// until it is called.
        /// </summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        public bool Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color[w * h];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Rect textureRect { get { return rect; } }
        /// <summary>
        /// These bounds are centred on the origin and measured in pixels, ignoring the pivot and
        /// pixelsPerUnit; in Unity they are in world units (a 200-pixel-wide sprite at 100 pixels
        /// per unit is 2 wide) and offset by the pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0f)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : string.Empty };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a new Shader with the given name; Unity's Shader.Find returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_Properties = new System.Collections.Generic.Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            foreach (var pair in source.m_Properties) { m_Properties[pair.Key] = pair.Value; }
            name = source.name;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { m_Properties[propertyName] = value; }
        public Color GetColor(string propertyName) { return m_Properties.TryGetValue(propertyName, out object v) ? (Color)v : Color.white; }
        public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
        public float GetFloat(string propertyName) { return m_Properties.TryGetValue(propertyName, out object v) ? (float)v : 0f; }
        public void SetInt(string propertyName, int value) { m_Properties[propertyName] = value; }
        public int GetInt(string propertyName) { return m_Properties.TryGetValue(propertyName, out object v) ? (int)v : 0; }
        public void SetTexture(string propertyName, Texture value) { m_Properties[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return m_Properties.TryGetValue(propertyName, out object v) ? (Texture)v : null; }
        public void SetVector(string propertyName, Vector4 value) { m_Properties[propertyName] = value; }
        /// <summary>
        /// This is true only for names already set on this material; Unity checks whether the
        /// shader defines the property, whether or not it has been set.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Properties.ContainsKey(propertyName); }
        public void EnableKeyword(string keyword) { m_Properties["keyword:" + keyword] = true; }
        public void DisableKeyword(string keyword) { m_Properties.Remove("keyword:" + keyword); }
    }

    [Serializable]
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Contains(Vector3 point)
        {
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;
        }
    }
}
