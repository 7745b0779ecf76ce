/*
 * Replaces one material slot of a mesh renderer with a shared material that the material manager
 * returns for a serialized base material. Awake calls Refresh, which asks the overridable
 * GetSharedMaterial for a material. If it gets one, Refresh writes it either as the single
 * material or into the configured index.
 */
using UnityEngine;

public class UseSharedMaterial : MonoBehaviour
{
    // --------------------------------------------------------------------------------------------
    // Serializable properties.
    // --------------------------------------------------------------------------------------------
    [SerializeField] protected MeshRenderer  m_MeshRenderer;
    [SerializeField] protected Material      m_Material;
    [SerializeField] protected int           m_MaterialIndex;


    // --------------------------------------------------------------------------------------------
    // Public methods.
    // --------------------------------------------------------------------------------------------
    protected virtual void Awake()
    {
        Refresh();
    }

    protected void Refresh()
    {
        int lenOriginalMat           = m_MeshRenderer.sharedMaterials.Length;
        Material localMat  = GetSharedMaterial();

        // A null result leaves the renderer's materials unchanged.
        if (localMat != null)
        {
            // With exactly one material the index is ignored and that single slot is replaced.
            if (lenOriginalMat == 1)
            {
                // Only 1 material to replace
                m_MeshRenderer.sharedMaterial = localMat;
            }
            else
            {
                // The array is edited and then assigned back so that the renderer receives the
                // change; the configured index must lie inside it.
                Material[] materials            = m_MeshRenderer.sharedMaterials;
                materials[m_MaterialIndex] = localMat;
                m_MeshRenderer.sharedMaterials  = materials;
            }
        }
    }

    protected virtual Material GetSharedMaterial()
    {
        return Manager.Material.GetSharedMaterial(m_Material);
    }
}
