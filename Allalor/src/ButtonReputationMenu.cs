/*
 * Acts as one energy-type tab of a reputation menu. Setup creates its energy icon, wires the
 * button to report the tab's energy type, and shows a badge when a race of that energy can level
 * up. While the tab is registered with the dispatch core, between Start and OnDestroy, reputation
 * change and level-up reports refresh the badge. UpdateState switches the selected look, locks the
 * selected tab and fills its icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonReputationMenu : MonoBehaviour, ICDReportListener
{
    public enum ButtonState
    {
        Normal,
        Selected
    }

    [SerializeField]
    private GameObject m_BadgePrefab;

    [SerializeField]
    private RectTransform m_BadgeContainer;

    [SerializeField]
    private Transform m_EnergyTypeContainer;

    [SerializeField]
    private ButtonEnergyType m_EnergyTypePrefab;

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private Button m_Button;

    private EEnergyTypeUI m_EnergyType;

    private Action<EEnergyTypeUI> m_OnButtonClicked;

    private ButtonEnergyType m_BtnEnergy;

    private GameObject m_Badge;

    public Button Button
    {
        get
        {
            return m_Button;
        }
    }

    private void Start()
    {
        Manager.CDCore.Register(this);
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.RACE_REPUTATION_CHANGE:
            case CDDispatchId.RACE_REPUTATION_LEVEL_UP:
                UpdateBadge();
                break;
        }
    }

    public void Setup(EEnergyTypeUI aType, Action<EEnergyTypeUI> aOnButtonClicked)
    {
        m_EnergyType = aType;
        m_BtnEnergy = UnityEngine.Object.Instantiate(m_EnergyTypePrefab, m_EnergyTypeContainer, false);
        m_BtnEnergy.Setup(aType, ButtonEnergyType.EState.NormalEmpty);
        m_Button.onClick.AddListener(OnButtonClicked);
        m_OnButtonClicked += aOnButtonClicked;
        // Computes the badge right away rather than waiting for a reputation report.
        UpdateBadge();
    }

    public void OnButtonClicked()
    {
        if (m_OnButtonClicked != null)
        {
            m_OnButtonClicked(m_EnergyType);
        }
    }

    public void UpdateState(bool aIsSelected)
    {
        m_Animator.SetInteger("State", (int)(aIsSelected ? ButtonState.Selected : ButtonState.Normal));
        // A selected tab cannot be clicked again until it is deselected.
        m_Button.interactable = !aIsSelected;
        // Requires Setup first, since the energy icon is only created there.
        m_BtnEnergy.Setup(m_EnergyType, aIsSelected ? ButtonEnergyType.EState.NormalFilled : ButtonEnergyType.EState.NormalEmpty);
    }

    private void UpdateBadge()
    {
        List<Race> raceDiscoveredByEnergy = Manager.Race.GetRaceDiscoveredByEnergy(m_EnergyType);
        for (int i = 0; i < raceDiscoveredByEnergy.Count; i++)
        {
            // One race with a level-up available is enough for the badge to show.
            if (!raceDiscoveredByEnergy[i].IsLeveUpAvailable())
            {
                continue;
            }
            // At most one badge is created; later updates reuse it.
            if (m_Badge == null)
            {
                m_Badge = UnityEngine.Object.Instantiate(m_BadgePrefab);
                m_Badge.transform.SetParent(m_BadgeContainer, false);
            }
            return;
        }
        // No race of this energy can level up, so any existing badge is removed.
        if (m_Badge != null)
        {
            UnityEngine.Object.Destroy(m_Badge);
        }
    }
}
