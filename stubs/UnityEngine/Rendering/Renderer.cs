// Stand-in for Unity's renderers and meshes (the Unity engine is not rebuilt here): Renderer,
// MeshRenderer, MaterialPropertyBlock, MeshFilter, Mesh, RenderSettings and Gizmos. Nothing is
// drawn: they keep the values set on them. Renderer.material gives the renderer its own copy of
// the shared material, as in Unity; with no material set, a blank placeholder material stands in.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_OwnsFirstMaterial;
        readonly MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) { m_Materials = new Material[1]; }
                m_Materials[0] = value;
                m_OwnsFirstMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_OwnsFirstMaterial = false;
            }
        }

        /// <summary>This renderer's own instance of its first material (made on first access).</summary>
        public Material material
        {
            get
            {
                if (!m_OwnsFirstMaterial)
                {
                    Material shared = sharedMaterial;
                    Material instance = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" };
                    sharedMaterial = instance;
                    m_OwnsFirstMaterial = true;
                }
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.CopyFrom(m_PropertyBlock); }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_PropertyBlock.CopyFrom(properties); }
    }

    /// <summary>Values a renderer draws with over its materials' own; kept, as nothing is drawn.</summary>
    public class MaterialPropertyBlock
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_Properties = new System.Collections.Generic.Dictionary<string, object>();

        public void SetColor(string name, Color value) { m_Properties[name] = value; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Properties.Clear();
            foreach (var pair in other.m_Properties) { m_Properties[pair.Key] = pair.Value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>A mesh asset; there is no geometry here.</summary>
    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public static class RenderSettings
    {
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    /// <summary>Editor scene-view drawing: nothing is drawn; the colour is kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
