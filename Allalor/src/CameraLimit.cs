using System;
using UnityEngine;

/// <summary>
/// Bounds of the space map camera: the four edge markers of the playable area and the allowed
/// range of each camera axis. The camera controller recomputes the X and Z ranges from the edges
/// for its current height; the Y range (zoom) is set on the prefab.
/// </summary>
public class CameraLimit : MonoBehaviour
{
    [Serializable]
    public class Axis
    {
        public float Min;
        public float Max;
    }

    [SerializeField] private Transform m_Left;
    [SerializeField] private Transform m_Right;
    [SerializeField] private Transform m_Top;
    [SerializeField] private Transform m_Bottom;
    [SerializeField] private Axis m_AxisX = new Axis();
    [SerializeField] private Axis m_AxisY = new Axis();
    [SerializeField] private Axis m_AxisZ = new Axis();

    public Transform Left { get { return m_Left; } }
    public Transform Right { get { return m_Right; } }
    public Transform Top { get { return m_Top; } }
    public Transform Bottom { get { return m_Bottom; } }
    public Axis AxisX { get { return m_AxisX; } }
    public Axis AxisY { get { return m_AxisY; } }
    public Axis AxisZ { get { return m_AxisZ; } }
}
