/*
 * Shows or hides a set of debug menu game objects as one group, keeping a shown flag that Start,
 * SetActive and Toggle apply through RefreshDisplay. Showing the group raises a serialized event
 * carrying this container, except when SetActive made the change.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DebugMenuGameObjectContainer : MonoBehaviour
{
    [SerializeField] private GameObject[]         m_Buttons;
    [SerializeField] private bool                 m_Showing;
    [SerializeField] private ContainerOpenEvent   m_UnityEvent;

    private void Start()
    {
        RefreshDisplay();
    }

    public void SetActive(bool aActive)
    {
        m_Showing = aActive;
        // Passes false so that setting the state from code does not fire the open event, unlike
        // Toggle and Start.
        RefreshDisplay(false);
    }

    public void Toggle()
    {
        m_Showing = !m_Showing;
        RefreshDisplay();
    }

    private void RefreshDisplay(bool aCanInvoke = true)
    {
        if (m_Showing)
        {
            ShowAll();
            // The event fires only on the showing path and only when invoking is allowed.
            if (aCanInvoke && m_UnityEvent != null)
            {
                m_UnityEvent.Invoke(this);
            }
        }
        else
        {
            HideAll();
        }
    }

    private void HideAll()
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].gameObject.SetActive(false);
        }
    }

    private void ShowAll()
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Serializable so the event can be wired in the inspector to listeners that receive the
    /// container.
    /// </summary>
    [Serializable]
    public class ContainerOpenEvent : UnityEvent<DebugMenuGameObjectContainer>
    {
    }
}
