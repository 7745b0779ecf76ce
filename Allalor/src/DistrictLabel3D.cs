using TMPro;
using UnityEngine;

/// <summary>
/// Floating name of a district over the Alpha station: it faces the Alpha camera, points its
/// lines at the station's center and shows whether the district is still locked (the animator's
/// "IsLocked").
/// </summary>
public class DistrictLabel3D : MonoBehaviour
{
    [SerializeField] private TMP_Text m_Text3D;
    [SerializeField] private Transform m_LabelRoot;
    [SerializeField] private Transform[] m_Lines = new Transform[0];
    [SerializeField] private Animator m_Animator;

    private Transform m_AlphaCenter;
    private Camera m_Camera;

    public TMP_Text Text3D { get { return m_Text3D; } }

    /// <summary>
    /// Index of the district (grid) the label names.
    /// </summary>
    public int GridId { get; set; }

    public bool IsLocked { get; private set; }

    public void SetScale(Vector3 aScale)
    {
        (m_LabelRoot != null ? m_LabelRoot : transform).localScale = aScale;
    }

    /// <summary>
    /// The lines' cross-section (x and y scale); LateUpdate stretches them along z towards the
    /// center.
    /// </summary>
    public void SetLinesWidth(Vector2 aWidth)
    {
        for (int i = 0; i < m_Lines.Length; i++)
        {
            Vector3 scale = m_Lines[i].localScale;
            scale.x = aWidth.x;
            scale.y = aWidth.y;
            m_Lines[i].localScale = scale;
        }
    }

    public void SetAlphaCenter(Transform aAlphaCenter)
    {
        m_AlphaCenter = aAlphaCenter;
    }

    public void SetCamera(Camera aCamera)
    {
        m_Camera = aCamera;
    }

    public void SetLocked(bool aLocked)
    {
        IsLocked = aLocked;
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetBool("IsLocked", aLocked);
        }
    }

    private void LateUpdate()
    {
        if (m_Camera != null)
        {
            (m_LabelRoot != null ? m_LabelRoot : transform).rotation = m_Camera.transform.rotation;
        }
        if (m_AlphaCenter != null)
        {
            for (int i = 0; i < m_Lines.Length; i++)
            {
                m_Lines[i].LookAt(m_AlphaCenter);
            }
        }
    }
}
