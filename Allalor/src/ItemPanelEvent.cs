using System;
using UnityEngine.Events;

/// <summary>
/// Click event of an item card; it passes the card.
/// </summary>
[Serializable]
public class ItemPanelEvent : UnityEvent<PanelItemContent>
{
}
