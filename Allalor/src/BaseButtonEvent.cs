using System;
using UnityEngine;

/// <summary>
/// Live event tag of the quick access menu: it shows the time left in the event and opens the
/// event's popup (PopupEventLootboxHacking for a loot box hacking event).
/// </summary>
public class BaseButtonEvent : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI m_TxtTimer;

    public BaseLiveEvent LiveEventData { get; set; }

    public void Update()
    {
        if (LiveEventData != null && m_TxtTimer != null)
        {
            m_TxtTimer.text = FormatUtil.DisplayTimeFormat(LiveEventData.EndDate - Manager.Time.ServerTime);
        }
    }

    public void Btn_OnClick()
    {
        if (LiveEventData == null)
        {
            return;
        }
        switch (LiveEventData.Type)
        {
            case ELiveEventType.LootboxHacking:
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupEventLootboxHacking);
                break;
        }
    }
}
