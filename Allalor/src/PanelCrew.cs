using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The space map's crew panel: one PanelCrewElement per shuttle the player owns.
/// </summary>
public class PanelCrew : MonoBehaviour
{
    [SerializeField] private PanelCrewElement m_PanelCrewElementPrefab;
    [SerializeField] private RectTransform m_Container;

    private readonly List<PanelCrewElement> m_Elements = new List<PanelCrewElement>();

    public List<PanelCrewElement> Elements { get { return m_Elements; } }

    /// <summary>
    /// Rebuilds the list from the inventory's shuttles.
    /// </summary>
    public void CreateDisplay()
    {
        for (int i = 0; i < m_Elements.Count; i++)
        {
            Destroy(m_Elements[i].gameObject);
        }
        m_Elements.Clear();

        List<BaseItem> shuttles = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        for (int i = 0; i < shuttles.Count; i++)
        {
            PanelCrewElement element = Instantiate(m_PanelCrewElementPrefab, m_Container, false);
            element.Setup((Shuttle)shuttles[i]);
            m_Elements.Add(element);
        }
    }
}
