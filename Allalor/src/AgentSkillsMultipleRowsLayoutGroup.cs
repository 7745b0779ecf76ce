/*
 * Splits skill buttons over two rows: indices below m_NbItemsFirstRow go to the first row, and the
 * rest go to the second.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentSkillsMultipleRowsLayoutGroup : AgentSkillsLayoutGroupAbs
{
    [SerializeField]
    private LayoutGroup m_FirstRow;
    [SerializeField]
    private LayoutGroup m_SecondRow;

    [SerializeField]
    private int m_NbItemsFirstRow = 3;

    protected override Transform GetSkillsContainerTransform(int aSkillIndex)
    {
        // With the default of 3, indices 0-2 go to the first row and 3 onward to the second; the
        // row is chosen only when a button is created.
        if (aSkillIndex < m_NbItemsFirstRow)
        {
            return m_FirstRow.transform;
        }
        else
        {
            return m_SecondRow.transform;
        }
    }
}
