/*
 * Shows the current year and total population on the globe view, and turns a pinch gesture into a
 * switch to the district screen. Pinch input is ignored while any screen from the serialized
 * blacklist is open. The screen tracks this through a dictionary of open flags and a counter, both
 * updated from SCREEN_OPEN and SCREEN_CLOSE commands. Open resets that tracking, lets the globe
 * controller rotate, hides the grid and asks for the small globe size. Close stops rotation again.
 * Setup fills the texts, and a culture change report rebuilds the year text.
 */
using System.Collections.Generic;
using System.Diagnostics;
using allalor.common.patterns;
using allalor.localization.driver;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Row deserialized from JSON. MilestoneUnlock keeps its Milestone-typed initializer whenever the
/// JSON has no "Milestone" property, so it is not null after deserialization.
/// </summary>
public class AlphaLabelData
{
    [JsonProperty("Name")]
    public string Name;

    [JsonProperty("Milestone")]
    public TemplateId MilestoneUnlock = new TemplateId(ETemplateType.Milestone, string.Empty);
}

public class AlphaScreen : BaseScreen
{
    [SerializeField]
    private TextMeshProUGUI m_TxtYear;

    [SerializeField]
    private TextMeshProUGUI m_TotalPopulationText;

    [SerializeField]
    private List<EScreen> m_PinchScreenBlackListed;

    private const string LOC_ID_AD_TEXT = "UI_Generic_Date_AD";
    /// <summary>
    /// Maps each blacklisted screen to whether it is currently open. Only keys added by
    /// InitializePinchScreenControl are ever tracked.
    /// </summary>
    private Dictionary<EScreen, bool> m_PinchDictBlacklist = new Dictionary<EScreen, bool>();
    private float m_PinchDelta;
    /// <summary>
    /// Number of true entries in m_PinchDictBlacklist. Pinch is enabled only while this is zero.
    /// </summary>
    private int m_NbBlacklistedScreenOpen;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        CreateDisplay();
    }

    public override void Open()
    {
        base.Open();

        // Runs on every open, so all flags go back to false and the counter back to 0. Screens
        // that were already open before this screen opened are not counted.
        InitializePinchScreenControl();

        if(Manager.AlphaManager.AlphaController != null)
        {
            Manager.AlphaManager.AlphaController.CanRotate = true;
        }

       

        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_HIDE);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ALPHA_SIZE, AlphaController.EAlphaSize.Small);
    }

    public override void Close()
    {
        if (Manager.AlphaManager.AlphaController != null)
        {
            Manager.AlphaManager.AlphaController.CanRotate = false;
        }

        base.Close();
    }

    private static void SwitchToDistrictScreen()
    {
        // The grid screen is opened before this view closes, and the district screen is opened
        // last.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.GridScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.AlphaView);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DistrictScreen);
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;

            case CDDispatchId.SCREEN_OPEN:
                RegisterPinchScreen((EScreen)aCDDispatch.m_Params[0]);
                break;

            case CDDispatchId.SCREEN_CLOSE:
                UnregisterPinchScreen((EScreen)aCDDispatch.m_Params[0]);
                break;
        }

        // The base handler runs after the pinch bookkeeping, for every command.
        base.OnCommand(aCDDispatch);
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.INPUT_PINCH_UPDATE:
                if (IsPinchEnabled())
                {
                    // The delta is stored only while pinch is enabled. OnPinchEnd later reads
                    // whatever value was stored last.
                    m_PinchDelta = (float)aCDDispatch.m_Params[0];
                }
                break;
            case CDDispatchId.INPUT_PINCH_END:
                OnPinchEnd();
                break;
            case CDDispatchId.CULTURE_CHANGE:
                OnCultureChange();
                break;
        }

        base.OnReport(aCDDispatch);
    }

    private void OnCultureChange()
    {
        // The localized date string receives the current year as its format argument.
        m_TxtYear.text = string.Format(Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, LOC_ID_AD_TEXT), Manager.Objective.GetCurrentYear());
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if ( aBackButtonId == EBackButtonHandle.AlphaViewScreen )
        {
            QuitApp();
        }
    }

    private void QuitApp()
    {
        Manager.BackButtonManager.ShowQuitGameConfirmation();
    }

    private void CreateDisplay()
    {
        OnCultureChange();
        m_TotalPopulationText.text = FormatUtil.SpacedThousandsInteger(Manager.Grid.GetTotalPopulation());
    }

    private void OnPinchEnd()
    {
        // If GlobalCooldown reports a cooldown for 0.2f, the pinch end is ignored entirely.
        if (GlobalCooldown.IsOnCooldown(0.2f))
        {
            return;
        }

        // Only a negative stored delta switches screens. Zero or positive deltas do nothing.
        if (m_PinchDelta < 0)
        {
            SwitchToDistrictScreen();
        }
    }

    private void InitializePinchScreenControl()
    {
        for (int i = 0; i< m_PinchScreenBlackListed.Count; i++)
        {
            // The else branch handles a screen listed twice in the inspector list, which would
            // otherwise make Add throw. It also resets flags left over from an earlier open.
            if (!m_PinchDictBlacklist.ContainsKey(m_PinchScreenBlackListed[i]))
            {
                m_PinchDictBlacklist.Add(m_PinchScreenBlackListed[i], false);
            }
            else
            {
                m_PinchDictBlacklist[m_PinchScreenBlackListed[i]] = false;
            }
        }

        m_NbBlacklistedScreenOpen = 0;
    }

    private void RegisterPinchScreen(EScreen aScreen)
    {
        // Only a false-to-true change counts, so a repeated SCREEN_OPEN for the same screen is not
        // counted twice. Screens not in the blacklist are ignored.
        if (m_PinchDictBlacklist.ContainsKey(aScreen) && m_PinchDictBlacklist[aScreen] == false)
        {
            m_PinchDictBlacklist[aScreen] = true;
            m_NbBlacklistedScreenOpen += 1;
        }
    }
		
    private void UnregisterPinchScreen(EScreen aScreen)
    {
        if (m_PinchDictBlacklist.ContainsKey(aScreen) && m_PinchDictBlacklist[aScreen] == true)
        {
            m_PinchDictBlacklist[aScreen] = false;
            m_NbBlacklistedScreenOpen -= 1;

            // Keeps the counter from going negative, so IsPinchEnabled cannot be stuck false by a
            // stray count.
            if (m_NbBlacklistedScreenOpen < 0) m_NbBlacklistedScreenOpen = 0;
        }
    }

    private bool IsPinchEnabled()
    {
        return m_NbBlacklistedScreenOpen == 0;
    }
}
