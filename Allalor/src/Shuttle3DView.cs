using UnityEngine;

/// <summary>
/// The 3D stage of the shuttle screen; the shuttle's inspect model is placed under
/// ShuttleContainer.
/// </summary>
public class Shuttle3DView : MonoBehaviour
{
    [SerializeField] private Transform m_ShuttleContainer;

    public Transform ShuttleContainer { get { return m_ShuttleContainer != null ? m_ShuttleContainer : transform; } }
}
