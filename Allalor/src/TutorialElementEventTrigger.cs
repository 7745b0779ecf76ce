/*
 * A tutorial element whose click invokes every entry of its EventTrigger with one shared, default
 * pointer event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Elements of type event trigger
/// </summary>
public class TutorialElementEventTrigger : TutorialElement {

    [SerializeField]
    EventTrigger m_EventTrigger;
    public EventTrigger EventTrigger { get { return m_EventTrigger; } set { m_EventTrigger = value; } }

    public override void Click()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);

        // Every entry fires in list order whatever event type it is registered for, so a trigger
        // holding both down and up entries runs both.
        for (int i = 0; i < m_EventTrigger.triggers.Count; i++)
        {
            m_EventTrigger.triggers[i].callback.Invoke(eventData);
        }
    }
}
