// Stand-in for Unity's renderers and meshes (the Unity engine is not rebuilt here): Renderer,
// MeshRenderer, MeshFilter, Mesh, RenderSettings and Gizmos. Nothing is drawn: they keep the values
// set on them. Renderer.material gives the renderer its own copy of the shared material, as in
// Unity; with no material set, a blank placeholder material stands in.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_OwnsFirstMaterial;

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
