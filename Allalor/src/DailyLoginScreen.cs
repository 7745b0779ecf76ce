/*
 * Shows the daily login reward pack. Setup lays rewards out in rows: past days are marked claimed,
 * today's reward is claimable if not yet taken, and later days are unclaimed. It also shows either
 * an animated or a static character. The back button appears only once today's reward is claimed.
 * OnClaim grants the item through ITEM_ADD, grants bonus cards during a lootbox-hacking live
 * event, advances the daily state and saves. StandardUpdate is registered in Setup and
 * unregistered in Close, and refreshes the days-left and next-reward texts.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using allalor.common.patterns;
using allalor.localization.driver;

public class DailyLoginScreen : BaseScreen
{
    // We pass 7 rewards per row and put the arrow after the 6th
    private readonly int m_NbRewardParRow = 7;
    private readonly int m_NbRewardBeforeArrow = 6;

    [SerializeField] private GameObject m_ArrowPrefab = null;
    [SerializeField] private ButtonItemGeneric m_ButtonItemGenericPrefab = null;
    [SerializeField] private Transform[] m_RewardsContainer = null;

    [SerializeField] private TextMeshProUGUI m_NextRewardTimerText = null;
    [SerializeField] private TextMeshProUGUI m_TitleText = null;
    [SerializeField] private TextMeshProUGUI m_DaysLeftText = null;

    [SerializeField] private Button m_BackButton = null;

    [SerializeField] private RawImage m_RawImgRaceBody = null;
    [SerializeField] private SkeletonGraphic m_SpineRaceBody = null;

    private const string ASSET_DICT_KEY_CHARACTER = "NPC_Glampod";

    /// <summary>
    /// Set only when today's reward is claimable. StandardUpdate uses m_ItemToClaim being non-null
    /// to tell that a claim is still pending.
    /// </summary>
    private ButtonItemGeneric m_ButtonItemToClaim;
    private BaseItem m_ItemToClaim;
    /// <summary>
    /// Set when OnClaim grants hacking-event cards, so the back button then opens the event popup.
    /// </summary>
    private bool m_HackEventCardsGiven;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // Hidden until today's reward is claimed, which stops the player leaving before claiming.
        m_BackButton.gameObject.SetActive(Manager.DailyLogin.IsTodaysRewardClaimed);
        m_BackButton.onClick.AddListener(OnBackButtonClicked);

        // Shows the upcoming day number, so 3 days claimed shows day 4.
        m_TitleText.text = string.Format(LocalizationDriverExtension.GetString(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_DailyReward_Title"), Manager.DailyLogin.DaysClaimed + 1);
        m_NextRewardTimerText.text = string.Empty;

        PopulateReward(Manager.DailyLogin.CurrentRewardList);

        Manager.Update.Register(EUpdateType.Normal, StandardUpdate);

        // The Spine character is used only when the profile asks for animated characters and
        // skeleton data exists; otherwise the big texture is shown.
        if (Manager.Profile.UseCharactersAnimated && AssetDictionaryUtil.GetSkeletonData(ASSET_DICT_KEY_CHARACTER))
        {
            m_SpineRaceBody.gameObject.SetActive(true);
            m_RawImgRaceBody.gameObject.SetActive(false);

            m_SpineRaceBody.skeletonDataAsset = AssetDictionaryUtil.GetSkeletonData(ASSET_DICT_KEY_CHARACTER);
            m_SpineRaceBody.material = AssetDictionaryUtil.GetMaterial(ASSET_DICT_KEY_CHARACTER);
            m_SpineRaceBody.Initialize(true);
        }
        else
        {
            m_SpineRaceBody.gameObject.SetActive(false);
            m_RawImgRaceBody.gameObject.SetActive(true);

            m_RawImgRaceBody.texture = AssetDictionaryUtil.GetBigTexture(ASSET_DICT_KEY_CHARACTER);
        }
    }

    public override void Close()
    {
        base.Close();

        // Unregistering stops StandardUpdate from touching this screen's texts after it closes.
        Manager.Update.Unregister(EUpdateType.Normal, StandardUpdate);
    }

    private void PopulateReward(List<TemplateItemLot> aRewards)
    {
        for (int i = 0; i < aRewards.Count; i++)
        {
            // Indices 0–6 go to container 0 and 7–13 to container 1, so there must be enough
            // containers for the reward count.
            Transform m_CurrentRewardContainer = m_RewardsContainer[i / m_NbRewardParRow];

            // The arrow is added when a container already holds six children, placing it between
            // the sixth and seventh rewards. This relies on each container starting empty.
            if (m_CurrentRewardContainer.childCount == m_NbRewardBeforeArrow)
            {
                Instantiate(m_ArrowPrefab, m_CurrentRewardContainer, false);
            }

            ButtonItemGeneric m_ButtonGene = GameObject.Instantiate(m_ButtonItemGenericPrefab, m_CurrentRewardContainer, false);

            TItem m_TemplateItem = TemplateConfig.GetItem(aRewards[i].TemplateId.Id);

            // With 2 days claimed and today not yet claimed, indices 0–1 show Claimed, index 2
            // Claimable and 3 onward Unclaimed. If today is already claimed, no index is
            // Claimable.
            if (i < Manager.DailyLogin.DaysClaimed)
            {
                m_ButtonGene.Refresh(TemplateConfig.GetItem(aRewards[i].TemplateId.Id), (int)aRewards[i].Quantity, ButtonItemGeneric.EStatus.Claimed, null);
                SetCorrectLocByItemCategory(m_TemplateItem.Category, m_ButtonGene, true);
            }
            else if (i == Manager.DailyLogin.DaysClaimed && !Manager.DailyLogin.IsTodaysRewardClaimed)
            {
                m_ButtonItemToClaim = m_ButtonGene;
                // Only the claimable reward becomes a real inventory item; the other states
                // display the template.
                m_ItemToClaim = Manager.Inventory.Create(aRewards[i].TemplateId.Id);
                m_ButtonGene.Refresh(m_ItemToClaim, (int)aRewards[i].Quantity, ButtonItemGeneric.EStatus.Claimable, OnClaim);
                SetCorrectLocByItemCategory(m_TemplateItem.Category, m_ButtonGene, false);
            }
            else
            {
                m_ButtonGene.Refresh(TemplateConfig.GetItem(aRewards[i].TemplateId.Id), (int)aRewards[i].Quantity, ButtonItemGeneric.EStatus.Unclaimed, null);
                SetCorrectLocByItemCategory(m_TemplateItem.Category, m_ButtonGene, true);
            }

            // The last reward is marked LastDay. Otherwise, the seventh position of each row (i =
            // 6, 13, …) is marked EndWeek.
            if (i == aRewards.Count - 1)
            {
                m_ButtonGene.SetDaily(ButtonItemGeneric.EDaily.LastDay);
            }
            else if (i > 0 && i % m_NbRewardParRow >= m_NbRewardBeforeArrow)  // Mod not reset after end of each row, so we test modulo
            {

                m_ButtonGene.SetDaily(ButtonItemGeneric.EDaily.EndWeek);
            }

            // Day labels are 1-based.
            m_ButtonGene.ShowDay(i + 1);
        }
    }

    /// <summary>
    /// Category flags are tested in the order Agent, Blueprint, Shuttle, and the first match wins;
    /// other categories keep the generic item key. Previews pass only the title key, while the
    /// claimable reward also passes the claim button key.
    /// </summary>
    private void SetCorrectLocByItemCategory(EItemCategory aItemCategory, ButtonItemGeneric aButtonItemGeneric, bool aIsPreview)
    {
        if (aButtonItemGeneric == null)
        {
            Debug.LogError("Error :: SetCorrectLocByItemCategory :: aButtonItemGeneric is null");
            return;
        }

        string popUpBodyKey = aIsPreview == false ? "UI_POPUP_NewItem_Title" : "UI_POPUP_PreviewItem_Title";

        if ((aItemCategory & EItemCategory.Agent) != 0)
        {
            popUpBodyKey = aIsPreview == false ? "UI_POPUP_NewAgent_Title" : "UI_POPUP_PreviewAgent_Title";
        }
        else if ((aItemCategory & EItemCategory.Blueprint) != 0)
        {
            popUpBodyKey = aIsPreview == false ? "UI_POPUP_NewBlueprint_Title" : "UI_POPUP_PreviewBlueprint_Title";
        }
        else if ((aItemCategory & EItemCategory.Shuttle) != 0)
        {
            popUpBodyKey = aIsPreview == false ? "UI_POPUP_NewShuttle_Title" : "UI_POPUP_PreviewShuttle_Title";
        }

        if (aIsPreview)
        {
            aButtonItemGeneric.SetPopupLocKeys(popUpBodyKey);
        }
        else
        {
            aButtonItemGeneric.SetPopupLocKeys(popUpBodyKey, "UI_BTN_Claim");
        }
    }

    private void OnClaim()
    {
        // Agents update their equipment count before they are granted.
        if (m_ItemToClaim is Agent)
        {
            (m_ItemToClaim as Agent).UpdateNumberOfEquipement();
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.WOW_MOMENT_CLAIM_REWARD);

        // The quantity comes from the daily login manager's current reward, not from the list
        // entry used in PopulateReward.
        int qty = (int)Manager.DailyLogin.CurrentReward.Quantity;
        m_ButtonItemToClaim.Refresh(m_ItemToClaim, qty, ButtonItemGeneric.EStatus.Claimed, OnClaim);

        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD,
            new DispatchAddItemContent(m_ItemToClaim, qty, EventReasons.DailyBonus, "Daily Screen", "Item claimed"));

        // Give some cards if we are on the hacking event
        if (Manager.LiveEvent.HasCurrentEvent(ELiveEventType.LootboxHacking))
        {
            // The cast relies on the HasCurrentEvent check above confirming the current event is a
            // lootbox-hacking one.
            LootboxHackingLiveEvent eventLootboxHacking = (LootboxHackingLiveEvent)Manager.LiveEvent.CurrentLiveEvent;
            if (eventLootboxHacking.DailyBonusCardsAmount > 0)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD,
                    new DispatchAddItemContent(
                        Manager.Inventory.Create(TemplateConfig.GlobalConfig().CardCurrency.Id),
                        eventLootboxHacking.DailyBonusCardsAmount,
                        EventReasons.Gift,
                        "Daily Login",
                        "Card bonus during Hacking event")
                    );
                m_HackEventCardsGiven = true;
            }
        }

        // After granting, the back button is shown, the daily state advances and SAVE_GAME is
        // broadcast, in that order.
        m_BackButton.gameObject.SetActive(true);
        Manager.DailyLogin.UpdateDaily();

        Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
    }

    private void OnBackButtonClicked()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.DailyLogin);

        // The event popup opens only if cards were granted on this screen and the event is still
        // running.
        if (m_HackEventCardsGiven && Manager.LiveEvent.HasCurrentEvent(ELiveEventType.LootboxHacking))
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupEventLootboxHacking);
        }
    }


    private void StandardUpdate()
    {
        // TimeSpan.Days drops the partial day, so 2 days 23 hours shows 2.
        m_DaysLeftText.text = string.Format(LocalizationDriverExtension.GetString(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_DailyReward_Reset"), (Manager.DailyLogin.EndDateRewardPack - Manager.Time.ServerTime).Days);

        // While a claim is pending, the countdown text keeps the empty value set in Setup.
        if (!Manager.DailyLogin.IsTodaysRewardClaimed && m_ItemToClaim != null)
        {
            // Do not update the timer if the item has not been claimed, because the event will be updated normaly when the user hit the claim button
            return;
        }

        TimeSpan m_TimeLeft = Manager.DailyLogin.NextRewardDate - Manager.Time.ServerTime;
        string sFormat = LocalizationDriverExtension.GetString(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_DailyReward_NextReward");
        // The formatted countdown is upper-cased before display.
        m_NextRewardTimerText.text = string.Format(sFormat, FormatUtil.DisplayTimeFormat(m_TimeLeft)).ToUpper();
    }
    public override void OnCommand(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
        {
            ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
        }

        base.OnCommand(aCDDispatch);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.DailyLoginScreen)
        {
            // The back-button code is ignored while the button is hidden, matching the on-screen
            // rule.
            if (m_BackButton.IsActive() == false)
            {
                return;
            }

            Close();
        }
    }
}
