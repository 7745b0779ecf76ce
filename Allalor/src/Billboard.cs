/*
 * Keeps its object facing the same way as a camera by copying the camera's rotation every frame,
 * in the editor as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
    public Camera Camera
    {
        get { return m_Camera; }
        set
        {
            m_Camera = value;
            m_CameraTransform = m_Camera.transform;
        }
    }

    private Camera m_Camera;

    private Transform m_CacheTransform;
    private Transform m_CameraTransform;

    /// <summary>
    /// The main camera found here can later be replaced through the Camera property.
    /// </summary>
    void Start()
    {
        if (Camera.main != null)
        {
            m_Camera = Camera.main;
            m_CameraTransform = m_Camera.transform;
        }

        m_CacheTransform = transform;
    }

    void Update()
    {
        // With no main camera at Start and no Camera assigned, the object is left unrotated.
        if (m_CameraTransform != null)
        {
            m_CacheTransform.rotation = m_CameraTransform.rotation;
        }
    }
}
