/*
 * Runs a loot-box hacking live event popup. Setup reads the current live event, loads its stored
 * hack progress or creates one, shows the current loot box, and places the progress bar at the
 * stored percentage. Each bought hack step adds its price to the money spent and sets a new target
 * progress, and Update moves the shown bar toward that target while refreshing the countdown. When
 * progress reaches 1 the state becomes Open. Opening a box moves to the next hack id in the
 * event's list, wrapping to the first, then shows the loot box screen and saves. State and rarity
 * are sent to the animator as integers and sent again on enable.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupEventLootboxHacking : BaseScreen
{
    /// <summary>
    /// These values go to the animator's State integer, so Open is 0 and Hack is 1; reordering them
    /// changes what the animator receives.
    /// </summary>
    public enum EState
    {
        Open,
        Hack
    }

    [SerializeField] private TMPro.TextMeshProUGUI m_EventTimerTxt = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_PercentageTxt = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_CurrencyAmountTxt = null;
    [SerializeField] private Button m_BlackMarketButton = null;
    [SerializeField] private Animator m_LootBoxAnimator = null;
    [SerializeField] private Button m_BackButton = null;
    [SerializeField] private TransactionButton m_HackButton = null;
    [SerializeField] private Button m_OpenButton = null;
    [SerializeField] private Button m_LootboxPreviewButton = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_LootboxName = null;
    [SerializeField] private RawImage m_LootboxImage = null;
    [SerializeField] private Image m_EventProgressBar = null;

    /// <summary>
    /// Progress from 0 to 1 maps linearly onto the range between the min and max fill, so 0% draws
    /// 0.111 of the bar and 100% draws 0.889.
    /// </summary>
    [SerializeField] private float m_MaxProgressFillAmount = 0.889f;
    [SerializeField] private float m_MinProgressFillAmount = 0.111f;
    /// <summary>
    /// Shown progress grows by this much per second, so a rise from 0.2 to 0.7 takes one second at
    /// 0.5.
    /// </summary>
    [SerializeField] private float m_FillAmountSpeed = 0.5f;

    /// <summary>
    /// State and rarity are cached so OnEnable can send them to the animator again.
    /// </summary>
    private EState m_State = EState.Hack;
    private int m_Rarity = 0;
    private LootboxHackingLiveEvent m_LiveEventData = null;
    private LootBoxHackProgress m_HackProgress = null;
    /// <summary>
    /// Last card currency amount read from the inventory; IsHackButtonInteractible compares against
    /// it.
    /// </summary>
    private int m_CurrentCardCurrencyAmount = 0;
    /// <summary>
    /// Update moves m_CurrentProgress toward m_TargetProgress, and only m_CurrentProgress is drawn.
    /// </summary>
    private float m_TargetProgress = 0f;
    private float m_CurrentProgress = 0f;

    /// <summary>
    /// A LIVE_EVENT_END report closes the popup, so an ended event is not left on screen.
    /// </summary>
    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.LIVE_EVENT_END:
                {
                    Close();
                    break;
                }
            default:
                base.OnReport(aCDDispatch);
                break;
        }
    }

    /// <summary>
    /// A back-button dispatch carries the handle in m_Params[0], and only this popup's handle
    /// closes it.
    /// </summary>
    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                {
                    ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                    break;
                }
            default:
                base.OnCommand(aCDDispatch);
                break;
        }
    }

    /// <summary>
    /// Sends the cached state and rarity to the animator again each time the object becomes active.
    /// </summary>
    private void OnEnable()
    {
        SetState(m_State);
        SetRarity(m_Rarity);
    }

    /// <summary>
    /// Order matters: the event data must be set before InitHackProgressData reads its hack ids,
    /// and progress must exist before the loot box and percentage can be read.
    /// </summary>
    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // aInfo is not used; the cast expects the current live event to be a
        // LootboxHackingLiveEvent and throws otherwise.
        m_LiveEventData = (LootboxHackingLiveEvent)Manager.LiveEvent.CurrentLiveEvent;

        InitHackProgressData();

        DisplayLootBox(m_HackProgress.CurrentHack.LootBox);
        RefreshHackProgress();
        RefreshCurrency();

        // Sets the shown value to the target so the bar opens at the stored percentage instead of
        // animating up from 0.
        m_CurrentProgress = m_TargetProgress;
        SetDisplayProgress(m_CurrentProgress);

        SetupHackButton();

        m_OpenButton.onClick.AddListener(OnOpenLootBoxClicked);
        m_BlackMarketButton.onClick.AddListener(OnBlackMarketButtonClicked);
        m_LootboxPreviewButton.onClick.AddListener(OnLootboxPreviewClicked);
        m_BackButton.onClick.AddListener(OnBackButtonClicked);
    }

    /// <summary>
    /// The countdown uses local time and a localized format string whose placeholder takes the
    /// formatted remaining time.
    /// </summary>
    private void Update()
    {
        if (m_LiveEventData != null)
        {
            TimeSpan timer = m_LiveEventData.EndDate - DateTime.Now;
            string time = FormatUtil.DisplayTimeFormat(timer);
            m_EventTimerTxt.text = string.Format(LocalizationDriverExtension.GetString(Singleton<LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_EventRep_EndsIn"), time);
        }

        if (m_CurrentProgress != m_TargetProgress)
        {
            // Mathf.Min stops the bar at the target, and if the target is below the current value
            // it jumps straight down to it.
            m_CurrentProgress = Mathf.Min(m_CurrentProgress + m_FillAmountSpeed * Time.deltaTime, m_TargetProgress);
            SetDisplayProgress(m_CurrentProgress);
        }
    }

    /// <summary>
    /// Example: 0.25 gives the text "25%" and a fill of 0.25 × 0.778 + 0.111 = 0.3055; the int cast
    /// truncates, so 0.999 shows "99%".
    /// </summary>
    private void SetDisplayProgress(float aProgress)
    {
        m_PercentageTxt.text = (int)Mathf.Min(aProgress * 100, 100) + "%";
        float progressFillAmount = aProgress * (m_MaxProgressFillAmount - m_MinProgressFillAmount) + m_MinProgressFillAmount;
        m_EventProgressBar.fillAmount = progressFillAmount;
    }

    /// <summary>
    /// When the live event manager holds no progress yet, creates one at the first hack id, grants
    /// the event's initial card currency, and stores it. Otherwise it reuses the stored progress,
    /// so the grant happens only on the creation path.
    /// </summary>
    private void InitHackProgressData()
    {
        LiveEventProgress hackProgress = Manager.LiveEvent.LiveEventProgress;
        if (hackProgress == null)
        {
            m_HackProgress = new LootBoxHackProgress();
            // Needs at least one hack id in the event's list.
            m_HackProgress.SetCurrentHackId(m_LiveEventData.LootboxHackIds[0]);

            if (m_LiveEventData.InitialCardsAmount > 0)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD,
                    new DispatchAddItemContent(Manager.Inventory.Create(TemplateConfig.GlobalConfig().CardCurrency.Id),
                    m_LiveEventData.InitialCardsAmount,
                    EventReasons.Gift,
                    "LootBox Hacking event",
                    "Event started"));
            }

            Manager.LiveEvent.LiveEventProgress = m_HackProgress;
        }
        else
        {
            m_HackProgress = (LootBoxHackProgress)hackProgress;
        }
    }

    /// <summary>
    /// Below full progress the button is set up with the current price step and the currency check;
    /// at 1 or above the popup goes straight to Open.
    /// </summary>
    private void SetupHackButton()
    {
        float progress = m_HackProgress.GetProgressPercent();

        if (progress < 1)
        {
            SetState(EState.Hack);
            m_HackButton.Setup("Lootbox Hacking Event",
                "Hack lootbox",
                new List<TemplateItemLot> { m_HackProgress.HackPriceStep },
                OnHackStepBought,
                IsHackButtonInteractible);
        }
        else
        {
            SetState(EState.Open);
        }
    }

    /// <summary>
    /// Refreshes the currency as a side effect, so the shown amount updates whenever the button
    /// checks it.
    /// </summary>
    private bool IsHackButtonInteractible()
    {
        RefreshCurrency();

        return m_CurrentCardCurrencyAmount >= m_HackProgress.CurrentHack.HackPriceStep.Quantity;
    }

    private void DisplayLootBox(TLootBox aLootBox)
    {
        m_LootboxName.text = LocalizationDriverExtension.GetString(Singleton<LocalizationDriver>.Instance, ELocSections.content, aLootBox.Name);
        m_LootboxImage.texture = AssetDictionaryUtil.GetBigRewardTexture(aLootBox.AssetDictKey);
        SetRarity((int)aLootBox.Rarity);
    }

    /// <summary>
    /// Purchase callback: it only moves the target, and Update then animates the bar up to it.
    /// </summary>
    private void OnHackStepBought()
    {
        m_HackProgress.HackMoneySpent += m_HackProgress.HackPriceStep.Quantity;

        RefreshHackProgress();
        RefreshCurrency();

        float progress = m_HackProgress.GetProgressPercent();
        if (progress >= 1)
        {
            SetState(EState.Open);
        }
    }

    /// <summary>
    /// The current box is captured first because SetupNextHack replaces CurrentHack, and the next
    /// box would open otherwise.
    /// </summary>
    private void OnOpenLootBoxClicked()
    {
        TLootBox lootBox = m_HackProgress.CurrentHack.LootBox;
        SetupNextHack();
        OpenLootBoxScreen(lootBox);
    }

    /// <summary>
    /// IndexOf returns -1 for an unknown id, which becomes 0. Example: with 3 ids and the current
    /// hack at index 2, the index becomes 3 and wraps to 0.
    /// </summary>
    private void SetupNextHack()
    {
        int curentHackIndex = m_LiveEventData.LootboxHackIds.IndexOf(m_HackProgress.CurrentHack.Id);
        curentHackIndex++;

        if (curentHackIndex >= m_LiveEventData.LootboxHackIds.Count)
        {
            curentHackIndex = 0;
        }

        m_HackProgress.SetCurrentHackId(m_LiveEventData.LootboxHackIds[curentHackIndex]);

        DisplayLootBox(m_HackProgress.CurrentHack.LootBox);
        SetupHackButton();
        // The new hack usually has lower progress than the bar shows, so Update drops the bar to
        // the new target at once.
        RefreshHackProgress();
    }

    /// <summary>
    /// Loot is rolled here and passed to the loot box screen, which returns to this popup when
    /// closed. SAVE_GAME follows so the advanced hack is saved.
    /// </summary>
    private void OpenLootBoxScreen(TLootBox aLootBox)
    {
        List<TLootBox.LootResult> lootResults = aLootBox.CreateLoot(aLootBox.m_RewardQuantity, "Lootbox hacking popup", "Hacking complete");

        LootBoxScreen.SScreenConfig config;
        config.m_ScreenToGoWhenClosed = EScreen.PopupEventLootboxHacking;
        config.m_LootBoxTemplate = aLootBox;
        config.m_LootResults = lootResults;
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN,
            EScreen.LootBoxScreen,
            config);

        Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
    }

    private void SetState(EState aState)
    {
        m_State = aState;
        m_LootBoxAnimator.SetInteger("State", (int)aState);
    }

    private void SetRarity(int aRarity)
    {
        m_Rarity = aRarity;
        m_LootBoxAnimator.SetInteger("Rarity", aRarity);
    }

    /// <summary>
    /// Opens the black market only if it is not already open and no screen transition is pending,
    /// then closes this popup.
    /// </summary>
    private void OnBlackMarketButtonClicked()
    {
        if (!Manager.Screen.IsScreenOpen(EScreen.BlackMarketScreen) &&
                   Manager.Screen.TransitionNextScreen == EScreen.NONE)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BlackMarketScreen);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.PopupEventLootboxHacking);
        }
    }

    /// <summary>
    /// Only Lootbox is set, so the preview popup shows the box without a buy option.
    /// </summary>
    private void OnLootboxPreviewClicked()
    {
        PopupLootBoxPreview.SScreenConfig config;
        config = new PopupLootBoxPreview.SScreenConfig() { Lootbox = m_HackProgress.CurrentHack.LootBox };
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupLootBoxPreview, config);
    }

    private void RefreshCurrency()
    {
        m_CurrentCardCurrencyAmount = Manager.Inventory.GetItemQuantityById(TemplateConfig.GetCardCurrency().Id, true);
        m_CurrencyAmountTxt.text = m_CurrentCardCurrencyAmount.ToString();
    }

    /// <summary>
    /// Only sets the target; the bar moves toward it in Update.
    /// </summary>
    private void RefreshHackProgress()
    {
        float progress = m_HackProgress.GetProgressPercent();
        m_TargetProgress = progress;
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.PopupEventLootboxHacking)
        {
            Close();
        }
    }

    private void OnBackButtonClicked()
    {
        Close();
    }

}
