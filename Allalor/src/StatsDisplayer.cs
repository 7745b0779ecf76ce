using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists an item's stats, one PanelStatsDetails line each: the base and bonus stats, then the
/// bonus skills. For a blueprint the skill lines show what may be rolled. DisplayComparedStats
/// marks each stat line as higher or lower than another item's.
/// </summary>
public class StatsDisplayer : MonoBehaviour
{
    [SerializeField] private PanelStatsDetails m_StatLinePrefab;
    [SerializeField] private Transform m_Container;

    private readonly List<PanelStatsDetails> m_Lines = new List<PanelStatsDetails>();
    private int m_UsedLines;

    /// <summary>
    /// The stats of a template: its data is generated to read them.
    /// </summary>
    public void Setup(TCharacteristic aTemplate, bool aIsBlueprint)
    {
        Setup((DCharacteristic)aTemplate.GenerateData(), aIsBlueprint);
    }

    public void Setup(DCharacteristic aData, bool aIsBlueprint)
    {
        Clear();
        if (aData == null)
        {
            return;
        }
        AddLines(aData.BaseStatList, true, aIsBlueprint);
        AddLines(aData.BonusStatList, true, aIsBlueprint);
        AddLines(aData.BonusSkillList, false, aIsBlueprint);
    }

    private void AddLines(List<DBaseCharacteristic> aStats, bool aIsStat, bool aIsBlueprint)
    {
        if (aStats == null)
        {
            return;
        }
        for (int i = 0; i < aStats.Count; i++)
        {
            GetLine().Setup(aStats[i], aIsStat, aIsBlueprint);
        }
    }

    /// <summary>
    /// The next free line, made from the prefab when all are used.
    /// </summary>
    private PanelStatsDetails GetLine()
    {
        if (m_UsedLines == m_Lines.Count)
        {
            m_Lines.Add(Instantiate(m_StatLinePrefab, m_Container != null ? m_Container : transform, false));
        }
        PanelStatsDetails line = m_Lines[m_UsedLines++];
        line.gameObject.SetActive(true);
        return line;
    }

    /// <summary>
    /// Hides every line.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_Lines.Count; i++)
        {
            m_Lines[i].SetState(PanelStatsDetails.EStatState.Hidden);
            m_Lines[i].gameObject.SetActive(false);
        }
        m_UsedLines = 0;
    }

    /// <summary>
    /// Each stat line shows Increase or Decrease against the same stat of aOther (0 when aOther
    /// lacks it).
    /// </summary>
    public void DisplayComparedStats(DCharacteristic aOther)
    {
        for (int i = 0; i < m_UsedLines; i++)
        {
            PanelStatsDetails line = m_Lines[i];
            if (line.StatType != PanelStatsDetails.EStatType.Stat)
            {
                continue;
            }
            ECharacteristic type = line.CharacteristicType;
            DBaseCharacteristic other = aOther.BaseStatList.Find(aStat => aStat.Type == type);
            line.SetStateByStatComparison(other ?? new DBaseCharacteristic(type, false, 0));
        }
    }
}
