/*
 * Keeps a list of callbacks that are called once per RunUpdate, with removal deferred. Unregister
 * only marks an action in m_RemovedDict and counts it. RunUpdate first purges marked actions, then
 * calls the rest in list order, skipping any marked during the loop. This lets a callback
 * unregister itself or others while the list is being iterated. Register ignores duplicates and
 * cancels a pending removal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpdateType
{
    private List<Action> m_UpdateList;
    private Dictionary<Action, bool> m_RemovedDict;
    private int m_RemovedCounter = 0;

	// Public Methods

	public UpdateType()
	{
        Init();
	}
    // Initialize all members needed
    public void Init()
    {
        m_UpdateList = new List<Action>();

        m_RemovedDict = new Dictionary<Action, bool>();
    }

    public void RunUpdate()
    {
        RemovedAction();
        for (int i = 0; i < m_UpdateList.Count; i++)
        {
            if (!m_RemovedDict.ContainsKey(m_UpdateList[i]))
            {
                m_UpdateList[i]();
            }
        }
    }

    public void Register(Action aFunction)
    {
        // If the action is already listed, registering it again only cancels a pending removal, so
        // it stays in the list once.
        for (int i = m_UpdateList.Count - 1; i >= 0; i--)
        {
            if (m_UpdateList[i] == aFunction)
            {
                if (m_RemovedDict.Remove(aFunction))
                {
                    m_RemovedCounter--;
                }
                return;
            }
        }

        if (m_RemovedDict.ContainsKey(aFunction))
        {
            m_RemovedDict.Remove(aFunction);
        }

        m_UpdateList.Add(aFunction);
    }

    public void Unregister(Action aFunction)
    {
        // Every call is counted; a repeat within the same frame keeps the single dictionary entry
        // and only logs a warning.
        m_RemovedCounter++;
        if (!m_RemovedDict.ContainsKey(aFunction))
        {
            m_RemovedDict.Add(aFunction, true);
        }
        else
        {
            Debug.LogWarning("Warning :: You try to remove the same Action 2 time in the same frame :: " + aFunction);
        }
    }

    private void RemovedAction()
    {
        if (m_RemovedDict == null || m_RemovedCounter == 0 || m_UpdateList == null || m_UpdateList.Count == 0)
        {
            return;
        }

        // Each marked entry removes its first matching list element and decrements the counter;
        // for example, two marks bring a counter of 2 back to 0.
        foreach (KeyValuePair<Action, bool> value in m_RemovedDict)
        {
            if (value.Value)
            {
                m_UpdateList.Remove(value.Key);
                m_RemovedCounter--;
            }
        }

        if (m_RemovedCounter != 0)
        {
            Debug.LogError("Something wrong happens with the remove action in UpdateManager");
        }
        // The pass always ends with an empty queue and a zero counter, whatever the check above
        // found.
        m_RemovedCounter = 0;
        m_RemovedDict.Clear();
    }
}
