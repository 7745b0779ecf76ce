/*
 * Builds an agent's row of skill buttons: first the agent's own skills plus empty or add slots,
 * then the slots filled from equipment. Buttons are reused by index, and the extras are pooled or
 * hidden. Subclasses choose only which container each new button is parented to. SetSkills fills
 * the row and sets the single click callback that every button forwards to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class AgentSkillsLayoutGroupAbs : MonoBehaviour
{
    [SerializeField]
    private ButtonSkill m_SkillItemPrefab;

    /// <summary>
    /// When false, the first free own-skill slot is shown as Disabled instead of Add.
    /// </summary>
    [SerializeField]
    private bool m_DisplayAddSkillButton = true;

    private Action<ButtonSkill> m_OnButtonSkillClicked;

    /// <summary>
    /// Buttons indexed by slot position; entries past the used count may be hidden and are reused
    /// by CreateOrGetButtonSkill.
    /// </summary>
    private List<ButtonSkill> m_SkillItems = new List<ButtonSkill>();
    public List<ButtonSkill> SkillItems
    {
        get
        {
            return m_SkillItems;
        }
    }

    public bool DisplayAddSkillButton
    {
        get
        {
            return m_DisplayAddSkillButton;
        }
        set
        {
            m_DisplayAddSkillButton = value;
        }
    }

    protected abstract Transform GetSkillsContainerTransform(int aSkillIndex);

    public void SetSkills(Agent aAgent, Action<ButtonSkill> aOnSkillClick = null)
    {
        SetAgentSkills(aAgent);
        SetEquipSkill(aAgent);
        // The callback is replaced, not added to, so only the latest caller's handler gets clicks.
        m_OnButtonSkillClicked = null;
        m_OnButtonSkillClicked += aOnSkillClick;
    }

    public void SetInteractable(bool aInteractable)
    {
        for (int i = 0; i < m_SkillItems.Count; ++i)
        {
            m_SkillItems[i].Button.interactable = aInteractable;
        }
    }

    private void SetAgentSkills(Agent aAgent)
    {
        List<DSkill> agentSkillList = aAgent.GetNotEquipmentSkills();
        List<DSkill> equipmentSkillList = aAgent.GetEquipmentSkills();
        DAgent agentData = aAgent.GetData<DAgent>();

        // Agent ability
        for (int idx = 0; idx < agentData.SkillSlotCount - equipmentSkillList.Count; ++idx)
        {
            ButtonSkill buttonSkill = CreateOrGetButtonSkill(idx);

            DSkill dataSkill = null;
            ButtonSkill.EState state = ButtonSkill.EState.None;
            ButtonSkill.ELevel level = ButtonSkill.ELevel.NoLevel;

            if (idx < agentSkillList.Count)
            {
                dataSkill = agentSkillList[idx];
                level = ButtonSkill.ELevel.Level;
                state = ButtonSkill.EState.Normal;
            }
            else
            {
                state = idx == agentSkillList.Count && m_DisplayAddSkillButton == true ? ButtonSkill.EState.Add : ButtonSkill.EState.Disabled;
            }

            buttonSkill.Setup(dataSkill, state, level, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected, OnButtonSkillClick, aAgent);
        }
    }

    private void SetEquipSkill(Agent aAgent)
    {
        // With no slots it logs a warning and returns, leaving the existing buttons as they are.
        if (aAgent.GetData<DAgent>().SkillSlotCount == 0)
        {
            Debug.LogWarning("SetEquipSkill::Trying to show skills of an Agent that has no skills");
            return;
        }

        List<DSkill> equipmentSkillList = aAgent.GetEquipmentSkills();

        // Equipment slots take the last SkillFromEquip indices; with 5 slots and 1 such slot it
        // fills index 4 only.
        int bonusSkillStartIndex = aAgent.GetData<DAgent>().SkillSlotCount - aAgent.SkillFromEquip;

        // Item Skill
        int idx = 0;
        for (; idx < aAgent.SkillFromEquip; ++idx)
        {
            ButtonSkill buttonSkill = CreateOrGetButtonSkill(bonusSkillStartIndex + idx);

            DSkill dataSkill = null;
            ButtonSkill.EState state = ButtonSkill.EState.None;
            ButtonSkill.ELevel level = ButtonSkill.ELevel.NoLevel;

            if (idx < equipmentSkillList.Count)
            {
                dataSkill = equipmentSkillList[idx];
                state = ButtonSkill.EState.Normal;
                level = ButtonSkill.ELevel.Level;
            }
            else
            {
                // An equipment slot that has no skill yet shows the GearBonus state.
                state = ButtonSkill.EState.GearBonus;
            }

            buttonSkill.Setup(dataSkill, state, level, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected, OnButtonSkillClick, aAgent);
        }

        // Hides or returns every button past the last equipment slot, from index 5 onward in the
        // example above.
        ClearItems(bonusSkillStartIndex + idx);
    }

    private ButtonSkill CreateOrGetButtonSkill(int aAtIndex)
    {
        ButtonSkill result = null;
        // A new button is appended to the list, so indices must be requested in ascending order
        // for list position and slot index to match.
        if (aAtIndex >= m_SkillItems.Count)
        {
            // Instantiates the prefab when the pool returns nothing.
            PoolObject fromPool = Manager.Pool.GetFromPool(PoolObjectId.ButtonSkill);
            if (fromPool == null)
            {
                result = Instantiate(m_SkillItemPrefab);
            }
            else
            {
                result = fromPool.GetComponent<ButtonSkill>();
            }

            Transform containerTransform = GetSkillsContainerTransform(aAtIndex);
            result.transform.SetParent(containerTransform, false);
            m_SkillItems.Add(result);
        }
        else
        {
            result = m_SkillItems[aAtIndex];
            // Reused buttons are reactivated because ClearItems may have hidden them.
            result.gameObject.SetActive(true);
        }

        return result;
    }

    private void OnDestroy()
    {
        // On destroy, every button from index 0 is returned to the pool or destroyed.
        ClearItems(0, true);
    }

    public void ClearItems(int aStartIndex = 0, bool aDestroy = false)
    {
        // Walks backwards so RemoveAt does not shift entries still to be visited. Pooled buttons
        // are returned and dropped from the list; other buttons are destroyed only when aDestroy
        // is set, and otherwise just hidden and kept for reuse.
        for (int idx = m_SkillItems.Count - 1; idx >= aStartIndex; --idx)
        {
            PoolObject poolObject = m_SkillItems[idx].GetComponent<PoolObject>();
            if (poolObject != null)
            {
                poolObject.ReturnToPool();
                m_SkillItems.RemoveAt(idx);
            }
            else if (aDestroy)
            {
                Destroy(m_SkillItems[idx].gameObject);
                m_SkillItems.RemoveAt(idx);
            }
            else
            {
                m_SkillItems[idx].gameObject.SetActive(false);
            }
        }
    }

    private void OnButtonSkillClick(ButtonSkill aButtonSkill)
    {
        if (m_OnButtonSkillClicked != null)
        {
            m_OnButtonSkillClicked.Invoke(aButtonSkill);
        }
    }

    public ButtonSkill GetAddButton()
    {
        for (int i = 0; i < m_SkillItems.Count; i++)
        {
            // Returns the first button in the Add state, or null when there is none.
            if (m_SkillItems[i].State == ButtonSkill.EState.Add)
            {
                return m_SkillItems[i];
            }
        }

        return null;
    }

    public void RefreshAllButtons()
    {
        for (int i = 0; i < m_SkillItems.Count; i++)
        {
            m_SkillItems[i].Refresh();
        }
    }

    public ButtonSkill GetButtonById(string aSkillId)
    {
        for (int i = 0; i < m_SkillItems.Count; i++)
        {
            // Empty slots have no Skill and are skipped.
            if (m_SkillItems[i].Skill != null &&
                m_SkillItems[i].Skill.Id == aSkillId)
            {
                return m_SkillItems[i];
            }
        }
        return null;
    }
}
