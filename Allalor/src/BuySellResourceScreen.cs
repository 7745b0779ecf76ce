/*
 * Shows one resource: its owned count, localized name, description and origin zone, up to five
 * producing races, and a buy panel and a sell panel. Setup casts its argument to BaseItem and
 * fills the localized texts. SetItemInfo then refreshes the count, builds race buttons, sets up
 * both panels and loads the full texture. OnReport refreshes the count on any ITEM_ADD or
 * ITEM_REMOVE report. OnCommand closes the screen on this screen's back-button code and always
 * forwards the command to the base class.
 */
using Allalor.Igloo.ExtensionMethods;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuySellResourceScreen : BaseScreen
{
    [SerializeField] private TextMeshProUGUI m_QuantityText;

    [SerializeField] private BuySellResourcePanel m_BuyPanel;
    [SerializeField] private BuySellResourcePanel m_SellPanel;

    [SerializeField] private RawImage m_RawImgResourceImg;

    [Header("Button Race")]
    [SerializeField] private ButtonRace m_ButtonRacePrefab;
    [SerializeField] private Transform m_ButtonRaceContainer;

    [Header("Localized Text")]
    [SerializeField] private TextMeshProUGUI m_ResourceNameText;
    [SerializeField] private TextMeshProUGUI m_ResourceDescriptionText;
    [SerializeField] private TextMeshProUGUI m_CommonZoneText;

    private BaseItem m_BaseItem;
    /// <summary>
    /// Upper bound on race buttons created by SetRace.
    /// </summary>
    private readonly int m_MaxRaceProducing = 5;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // aInfo must be a BaseItem. The as cast yields null otherwise, and every following step
        // reads m_BaseItem.
        m_BaseItem = aInfo as BaseItem;

        SetLocalization();
        SetItemInfo();
    }

    private void SetItemInfo()
    {
        RefreshText();
        SetRace();

        // Both panels get the same item; each one picks buy or sell behaviour from its own
        // serialized mode.
        m_BuyPanel.Setup(m_BaseItem);
        m_SellPanel.Setup(m_BaseItem);

        // Texture
        m_RawImgResourceImg.texture = AssetDictionaryUtil.GetFullTexture(m_BaseItem.GetData().AssetDictKey);
    }

    private void SetLocalization()
    {
        // The item data's name and description are used as keys in the content localization
        // section.
        m_ResourceNameText.text = LocalizationDriverExtension.GetStringOrElse(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.content.ToString(), m_BaseItem.GetData().Name);
        m_ResourceDescriptionText.text = LocalizationDriverExtension.GetStringOrElse(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.content.ToString(), m_BaseItem.GetData().Description);

        // Location
        TemplateId m_TemplateId = TemplateConfig.GetItem(m_BaseItem.GetData().TemplateId.Id).Location;

        // if the resource is not from another zone, its location will be Alpha main region
        if ((m_TemplateId != null) && (!string.IsNullOrEmpty(m_TemplateId.Id)))
        {
            // The zone is resolved from the item template's location id. The format string
            // receives the zone number and the localized zone name, in that order.
            DZone m_Zone = Manager.SpaceMap.GetZone(m_TemplateId.Id);
            m_CommonZoneText.text =
                string.Format(LocalizationDriverExtension.GetString(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_BuySellResource_Location"), m_Zone.ZoneNumber,
                LocalizationDriverExtension.GetString(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.content, m_Zone.Name));
        }
        else
        {

            // With no location id, a fixed localized string for the main region is shown instead
            // of a zone.
            m_CommonZoneText.text = LocalizationDriverExtension.GetString(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_BuySellResource_LocationAlpha");
            
        }

    }

    private void RefreshText()
    {
        // When the owned count exceeds MaxQuantityDisplay, the cap is shown inside a localized
        // pattern instead of the real count; otherwise the count is shown with spaced thousands.
        int qty = Manager.Inventory.GetItemQuantityById(m_BaseItem.Id, true);

        if(qty > TemplateConfig.GlobalConfig().MaxQuantityDisplay)
        {
            var maxString = LocalizationDriverExtension.GetString(allalor.common.patterns.Singleton<allalor.localization.driver.LocalizationDriver>.Instance, ELocSections.general, "UI_GENERIC_Resource_Quantity");
            m_QuantityText.text = string.Format(maxString, FormatUtil.SpacedThousandsInteger(TemplateConfig.GlobalConfig().MaxQuantityDisplay));
        }
        else
        {
            m_QuantityText.text = FormatUtil.SpacedThousandsInteger(qty);
        }
        
    }
	
    private void SetRace()
    {
        List<Race> m_Race = Manager.Race.GetRaceByProduction(m_BaseItem.Id);

        // Stops at whichever is smaller, the race list or m_MaxRaceProducing, so seven producing
        // races give five buttons.
        for (int i = 0; i < m_Race.Count && i < m_MaxRaceProducing; i++)
        {
            bool m_IsRaceDiscovered = Manager.Race.IsRaceDiscovered(m_Race[i].Data.Id);

            // Undiscovered races get a grey button and an unknown-name label.
            ButtonRace.EState m_State = m_IsRaceDiscovered ? ButtonRace.EState.Active : ButtonRace.EState.Grey;
            ButtonRace.EName m_Name = m_IsRaceDiscovered ? ButtonRace.EName.RaceName : ButtonRace.EName.UnknownName;

            // Each call adds new buttons under the container.
            ButtonRace m_ButtonRace = Instantiate(m_ButtonRacePrefab);
            m_ButtonRace.transform.SetParent(m_ButtonRaceContainer, false);
            m_ButtonRace.Setup(m_Race[i], m_Name, ButtonRace.EQty.NoQty, m_State, ButtonRace.EIsReputation.No);
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        // Any item add or remove report refreshes the owned count, whichever item it concerns.
        switch (aCDDispatch.m_DispatchID)
        {
            //Since BuySell never change the currently selected item we won't check for signal's parameter
            case CDDispatchId.ITEM_ADD: RefreshText();break;
			case CDDispatchId.ITEM_REMOVE: RefreshText();break;
        }
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        if(aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
        {
            // The first parameter carries the back-button handle.
            ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
        }

        // Runs after the back-button check for every command, so base handling is never skipped.
        base.OnCommand(aCDDispatch);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        // Only this screen's own handle closes it; other handles are ignored.
        if (aBackButtonId == EBackButtonHandle.BuySellResourceScreen)
        {
            Close();
        }
    }
}
