/*
 * Holds the player's profile settings and factory progress, published as Manager.Profile. Init
 * registers the manager with the save system and the command dispatcher before it reports ready to
 * run. The factory level and slot states change only through the FACTORY_UPGRADE command, which
 * then asks for a save. Loading replaces all three saved values, and saving writes a copy of the
 * slot list.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's own settings and factory: whether characters are animated, the sort orders last
/// chosen in the hangar and the agency, the factory level and the state of each construction slot.
/// The command FACTORY_UPGRADE [slot index] opens that slot (and offers the next one as the next
/// upgrade), then is reported with the same index.
/// </summary>
public class PlayerProfileManager : AbstractManager, ICDCommandListener, ISave
{
    public ESortType m_HangarSortType;
    public ESortType m_AgencySortType;

    private bool m_UseCharactersAnimated = true;
    private int m_FactoryLevel;
    /// <summary>
    /// The index here is the slot index carried by FACTORY_UPGRADE, and the length comes from the
    /// loaded state, since no method here adds slots.
    /// </summary>
    private List<EConstructionSlotState> m_ConstructionSlotsData = new List<EConstructionSlotState>();

    public bool UseCharactersAnimated
    {
        get { return m_UseCharactersAnimated; }
        set { m_UseCharactersAnimated = value; }
    }

    public int FactoryLevel
    {
        get { return m_FactoryLevel; }
    }

    /// <summary>
    /// Returns the list itself, so a caller's edits change the profile directly.
    /// </summary>
    public List<EConstructionSlotState> ConstructionSlotsData
    {
        get { return m_ConstructionSlotsData; }
    }

    public override void Register()
    {
        Manager.Profile = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.Save.Register(this);
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "PlayerProfileManager");
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.FACTORY_UPGRADE:
                {
                    // The parameter must be a boxed int within the list's range; anything else
                    // throws here.
                    int l_Slot = (int)aCDDispatch.m_Params[0];
                    m_ConstructionSlotsData[l_Slot] = EConstructionSlotState.Available;
                    // With slots [Available, Empty, Empty], upgrading slot 1 gives [Available,
                    // Available, Upgrade]. Only an Empty next slot is offered, and the last slot
                    // has none.
                    if (l_Slot + 1 < m_ConstructionSlotsData.Count && m_ConstructionSlotsData[l_Slot + 1] == EConstructionSlotState.Empty)
                    {
                        m_ConstructionSlotsData[l_Slot + 1] = EConstructionSlotState.Upgrade;
                    }
                    // Counts every upgrade command, even one repeated on the same slot.
                    m_FactoryLevel++;
                    Manager.CDCore.BroadcastReport(CDDispatchId.FACTORY_UPGRADE, l_Slot);
                    Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
                }
                break;
        }
    }

    public void OnGameStateLoaded(ref GameState aGameState)
    {
        m_UseCharactersAnimated = aGameState.m_UseCharactersAnimated;
        m_FactoryLevel = aGameState.m_FactoryLevel;
        // A save with no slot list leaves an empty list.
        m_ConstructionSlotsData = aGameState.m_ConstructionSlotsData ?? new List<EConstructionSlotState>();
    }

    public void OnGameStateSaved(ref GameState aGameState)
    {
        aGameState.m_UseCharactersAnimated = m_UseCharactersAnimated;
        aGameState.m_FactoryLevel = m_FactoryLevel;
        // A copy, so later upgrades do not change the saved state.
        aGameState.m_ConstructionSlotsData = new List<EConstructionSlotState>(m_ConstructionSlotsData);
    }
}
