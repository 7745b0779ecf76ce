/*
 * Agent-panel carousel that can show either the full agent data list or a subset filtered by
 * skills. DataList points at one of two lists. While it points at the filtered list, add, remove
 * and sort are also applied to the full list, so that clearing the filter later shows an
 * up-to-date set. Id lookups search either the visible panels or the current data list.
 */
using System;
using System.Collections.Generic;

public class CarouselAgentAgency : DataDrivenCarousel<PanelAgentAgency, PanelAgentAgencyData>
{
    private List<PanelAgentAgencyData> m_FullDataList = new List<PanelAgentAgencyData>();
    private List<PanelAgentAgencyData> m_FilteredList = new List<PanelAgentAgencyData>();

    protected override void Awake()
    {
        base.Awake();
        DataList = m_FullDataList;
    }

    public override void AddData(PanelAgentAgencyData aData)
    {
        base.AddData(aData);

        // The base call has already changed the filtered list, so the full list needs the same
        // change only in this case; otherwise DataList is the full list itself.
        if (DataList == m_FilteredList)
        {
            m_FullDataList.Add(aData);
        }
    }

    public override void RemoveData(PanelAgentAgencyData aData)
    {
        base.RemoveData(aData);

        if (DataList == m_FilteredList)
        {
            m_FullDataList.Remove(aData);
        }
    }

    public override void Sort(Comparison<PanelAgentAgencyData> aCompare)
    {
        base.Sort(aCompare);

        if (DataList == m_FilteredList)
        {
            m_FullDataList.Sort(aCompare);
        }
    }

    public PanelAgentAgency GetAgentById(string aUniqueId)
    {
        for (int i = 0; i < ElementList.Count; i++)
        {
            if (ElementList[i].Data != null && ElementList[i].Data.Agent != null && ElementList[i].Data.Agent.UniqueId == aUniqueId)
            {
                return ElementList[i];
            }
        }
        return null;
    }

    public PanelAgentAgencyData GetAgentDataById(string aUniqueId)
    {
        int idx = GetAgentDataIndexById(aUniqueId);

        if (idx >= 0)
        {
            return DataList[idx];
        }

        return null;
    }

    public int GetAgentDataIndexById(string aUniqueId)
    {
        for (int i = 0; i < DataList.Count; i++)
        {
            if (DataList[i].Agent != null && DataList[i].Agent.UniqueId == aUniqueId)
            {
                return i;
            }
        }
        return -1;
    }

    public void FilterAgentsBySkills(List<string> aSkills)
    {
        // An empty skill list switches back to the full list. The filtered list is still rebuilt
        // below and then holds only the entries without an agent, because the inner loop never
        // runs.
        DataList = aSkills.Count == 0 ? m_FullDataList : m_FilteredList;
        
        m_FilteredList.Clear();

        for (int i = 0; i < m_FullDataList.Count; i++)
        {
            // Entries without an agent pass every filter.
            if (m_FullDataList[i].Agent == null)
            {
                m_FilteredList.Add(m_FullDataList[i]);
                continue;
            }

            // An agent is kept if it has any one of the requested skills; the break stops it being
            // added more than once.
            for (int j = 0; j < aSkills.Count; j++)
            {
                if (m_FullDataList[i].Agent.HasSkill(aSkills[j]) == false)
                {
                    continue;
                }

                m_FilteredList.Add(m_FullDataList[i]);
                break;
            }
        }
    }
}
