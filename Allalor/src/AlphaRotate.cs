/*
 * Spins the object each frame like AutoRotate, but starts it at the yaw it would have reached by
 * now.
 */
using UnityEngine;

public class AlphaRotate : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_Speed;

    private Transform m_Transform;

    void Start()
    {
        m_Transform = transform;
        // The starting Y angle is the real time since startup times the Y speed.
        m_Transform.Rotate(0f, (Time.realtimeSinceStartup * m_Speed.y), 0f);
    }

    void Update()
    {
        m_Transform.Rotate(m_Speed * Time.deltaTime);
    }
}
