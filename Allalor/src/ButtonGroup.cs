/*
 * Groups buttons into a single-choice set. Register subscribes to an element's click event once
 * and skips duplicates. A click tells every registered element whether it was the one clicked,
 * then reports that element through OnButtonClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonGroup : MonoBehaviour
{
    public Action<IButtonGroupElement> OnButtonClicked;

    private List<IButtonGroupElement> m_ButtonsInGroup = new List<IButtonGroupElement>();

    public void Register(IButtonGroupElement aButtonGroupElement)
    {
        if (!m_ButtonsInGroup.Contains(aButtonGroupElement))
        {
            aButtonGroupElement.OnClicked.AddListener(OnGroupButtonClicked);
            m_ButtonsInGroup.Add(aButtonGroupElement);
        }
    }

    public void Unregister(IButtonGroupElement aButtonGroupElement)
    {
        if (m_ButtonsInGroup.Contains(aButtonGroupElement))
        {
            aButtonGroupElement.OnClicked.RemoveListener(OnGroupButtonClicked);
            m_ButtonsInGroup.Remove(aButtonGroupElement);
        }
    }

    private void OnGroupButtonClicked(Button aButton)
    {
        for (int i = 0; i < m_ButtonsInGroup.Count; i++)
        {
            // Elements are matched by their Button reference; if two share one Button, both are
            // told they were selected and both are reported.
            bool isSelected = m_ButtonsInGroup[i].Button == aButton;
            m_ButtonsInGroup[i].OnGroupButtonClicked(isSelected);
            if (isSelected && OnButtonClicked != null)
            {
                OnButtonClicked(m_ButtonsInGroup[i]);
            }
        }
    }
}
