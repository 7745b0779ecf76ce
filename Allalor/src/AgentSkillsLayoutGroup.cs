/*
 * Places every skill button in one row layout, whatever its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentSkillsLayoutGroup : AgentSkillsLayoutGroupAbs
{
    [SerializeField]
    private LayoutGroup m_SingleRowLayout;

    protected override Transform GetSkillsContainerTransform(int aSkillIndex)
    {
        return m_SingleRowLayout.transform;
    }
}
