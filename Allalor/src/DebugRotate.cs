/*
 * Spins its object each frame by a serialized per-second rotation and pauses while a countdown is
 * positive. Static cheat-tagged members reach the most recently awakened instance through a shared
 * static field to set or read that pause.
 */
using Allalor.Igloo.CheatManager;
using UnityEngine;

public class DebugRotate : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_RotationToApply;

    /// <summary>
    /// Seconds left in the pause; Update counts it down, and rotation resumes once it reaches zero
    /// or below.
    /// </summary>
    private float m_StopRotatingTime;
    private static DebugRotate s_DebugRotate;
    
    private void Awake()
    {
        s_DebugRotate = this;
    }

    private void Update()
    {
        if (m_StopRotatingTime > 0)
        {
            m_StopRotatingTime -= Time.deltaTime;
            return;
        }
        
        // Scaling by deltaTime makes the vector degrees per second, e.g. (0,90,0) turns a quarter
        // circle each second.
        Vector3 rotation  =m_RotationToApply * Time.deltaTime;
        transform.Rotate(rotation);
    }

    [Cheat(nameof(DebugRotate), "Stop Rotating Temp")]
    public static void StopRotatingTemp()
    {
        s_DebugRotate.m_StopRotatingTime = 1;
    }
    
    [Cheat(nameof(DebugRotate), "Stop Rotating Temp")]
    public static void StopRotatingTemp2(float aDelay)
    {
        s_DebugRotate.m_StopRotatingTime = aDelay;
    }
    
    [Cheat(nameof(DebugRotate), "Get Rotating Temp")]
    public static float GetNoRotationDelay
    {
        get
        {
            // With no instance yet, a fixed value is returned instead of reading the shared
            // reference.
            if (s_DebugRotate == null)
                return 1337;
            else
                return s_DebugRotate.m_StopRotatingTime;
        }
        set => s_DebugRotate.m_StopRotatingTime = value;
    }
    
    [Cheat(nameof(DebugRotate), "Has Rotation Delay")]
    public static bool HasNoRotationDelay
    {
        get
        {
            if (s_DebugRotate == null)
                return false;
            else
                return s_DebugRotate.m_StopRotatingTime > 0;
        }
        set
        {
            // True adds one second to the pause; false clears it so rotation resumes next frame.
            if (value)
                s_DebugRotate.m_StopRotatingTime++;
            else
                s_DebugRotate.m_StopRotatingTime = 0;
        }
    }
}
