/*
 * Spins its object each frame by Speed, in degrees per second on each local axis.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public Vector3 Speed
    {
        get { return m_Speed; }
        set { m_Speed = value; }
    }

    [SerializeField]
    private Vector3 m_Speed = Vector3.zero;

    void Update()
    {
        transform.Rotate(m_Speed * Time.deltaTime);
    }
}
