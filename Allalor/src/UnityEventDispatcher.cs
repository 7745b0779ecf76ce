/*
 * Lets other code or UI fire one inspector-configured UnityEvent through a parameterless Dispatch
 * call.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityEventDispatcher : MonoBehaviour
{
    [SerializeField]
    private UnityEvent m_UnityEvent;

    public void Dispatch()
    {
        if (m_UnityEvent != null)
        {
            m_UnityEvent.Invoke();
        }
    }
}
