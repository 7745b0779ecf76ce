using System;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents the Widget use to display the resource over multiple parts of the interface
/// </summary>
public class PanelResourceContent : PoolObject
{
    private const string MAX_RESOURCE_FORMAT = "UI_GENERIC_Resource_Quantity";

    /// <summary>
    /// Each value is cast to int for the "State" animator parameter, with Empty as 0; the order
    /// must match the animator.
    /// </summary>
    public enum EState
    {
        Empty = 0,
        Normal,
        Sufficient,
        Insufficient,
        Unknown,
        NotProducing,
        Producing,
        UndiscoveredCluster
    }

    /// <summary>
    /// Requirements (0) shows the "/required" text and None hides it.
    /// </summary>
    public enum ERequirements
    {
        Requirements = 0,
        None
    }

    public enum EType
    {
        IcoOnly = 0,
        IcoText
    }

    [SerializeField] private Animator m_Animator;
    [SerializeField] private Button m_Button;
    [SerializeField] private Image m_ResourceIcon;
    [SerializeField] private TextMeshProUGUI m_TxtQuantity;
    [SerializeField] private TextMeshProUGUI m_TxtQuantityRequiered;

    private BaseItem m_Item;
    private EState m_State;
    private ERequirements m_Requirements;
    private EType m_Type = EType.IcoOnly;

    private readonly string m_PopupPreviewTitleLoc = "UI_POPUP_PreviewItem_Title";
    private readonly string m_PopupPreviewButtonLoc = "UI_BTN_Ok";

    /// <summary>
    /// Changes only the visuals and interactability. The item and click listeners stay as they
    /// were.
    /// </summary>
    public void Setup(EState aState, bool aInteractable = false)
    {
        SetState(aState);
        SetType(EType.IcoOnly);
        SetRequirement(ERequirements.None);
        m_Button.interactable = aInteractable;
    }

    /// <summary>
    /// An item that is not held is created from the template, so the click can still open its
    /// popup.
    /// </summary>
    public void Setup(TItem aTemplate, int aCost)
    {
        int resourceOwned = Manager.Inventory.GetItemQuantityById(aTemplate.Id, false);

        // Set if the user has the item or not
        m_Item = Manager.Inventory.TryGetItem(aTemplate.Id, true);
        if (m_Item == null)
        {
            // Create a DItem from this template
            m_Item = Manager.Inventory.Create(aTemplate);
        }

        // Set item quantity display
        if (resourceOwned > TemplateConfig.GlobalConfig().MaxQuantityDisplay)
        {
            string locText = LocalizationDriver.Instance.GetString(ELocSections.general, MAX_RESOURCE_FORMAT);
            m_TxtQuantity.text =
                string.Format(locText, TemplateConfig.GlobalConfig().MaxQuantityDisplay.SpacedThousandsInteger());
        }
        else
        {
            m_TxtQuantity.text = resourceOwned.SpacedThousandsInteger();
        }

        m_TxtQuantityRequiered.text = "/" + aCost.SpacedThousandsInteger();

        // Show the item icon
        m_ResourceIcon.sprite = AssetDictionaryUtil.GetCardSprite(aTemplate.AssetDictKey);

        // Set state graphic state
        if (Manager.Inventory.TryGetItem(aTemplate.TemplateId.Id, true) != null)
        {
            SetState(resourceOwned < aCost ? EState.Insufficient : EState.Sufficient);
        }
        else
        {
            SetState(EState.Insufficient);
        }

        SetType(EType.IcoText);
        SetRequirement(ERequirements.Requirements);

        // Register the onClick event if the item is present (used to open the BuySellResource or PopupPreview)
        if (m_Item != null)
        {
            // Listeners are cleared first so repeated Setup calls on a pooled widget don't stack
            // handlers.
            m_Button.onClick.RemoveAllListeners();
            m_Button.onClick.AddListener(OnClick);
            m_Button.interactable = true;
        }
        else
        {
            m_Button.interactable = false;
        }
    }

    /// <summary>
    /// Icon only. Unknown is shown when the item is not held, and the widget is never clickable.
    /// </summary>
    public void Setup(TItem aItemTemplate)
    {
        SetState(Manager.Inventory.TryGetItem(aItemTemplate.Id, true) == null ? EState.Unknown : EState.Normal);
        SetRequirement(ERequirements.None);
        SetType(EType.IcoOnly);
        m_ResourceIcon.sprite = AssetDictionaryUtil.GetCardSprite(aItemTemplate.AssetDictKey);
        m_Button.interactable = false;
    }

    /// <summary>
    /// When aIsShowingOnlyQty is false, aItemData is cast to DStackable to read Max, so it must be
    /// stackable.
    /// </summary>
    public void Setup(DItem aItemData, bool aIsShowingOnlyQty = false)
    {
        SetState(EState.Normal);
        SetRequirement(ERequirements.None);
        SetType(EType.IcoText);

        if (aItemData == null)
        {
            // Clear Widget if no template are present
            // Should normally not happen when calling this function but just in case...
            SetState(EState.Unknown);
            m_Item = null;
            m_TxtQuantity.text = string.Empty;
            m_TxtQuantityRequiered.text = string.Empty;
        }
        else
        {
            // Set associated item
            m_Item = Manager.Inventory.TryGetItem(aItemData.Id, true);
            // Set quantity value
            SetDisplayedQty(Manager.Inventory.GetItemQuantityById(aItemData.Id, false));
            // Show the maximum quantity
            m_TxtQuantityRequiered.text = !aIsShowingOnlyQty ? "/" + ((DStackable) aItemData).Max.SpacedThousandsInteger() : string.Empty;
            // Display item icon
            m_ResourceIcon.sprite = AssetDictionaryUtil.GetCardSprite(aItemData.AssetDictKey);
        }

        // Register button onClick event. Allow to opening BuySellResource or PopupPreview
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(OnClick);
        m_Button.interactable = true;
    }

    /// <summary>
    /// Shows aQty with no "/required" text and is not clickable.
    /// </summary>
    public void SetupForBuyMissingResources(TItem aTemplate, int aQty)
    {
        m_Item = Manager.Inventory.TryGetItem(aTemplate.Id, true);
        if (m_Item == null)
        {
            // Create a DItem from this template
            m_Item = Manager.Inventory.Create(aTemplate);
        }

        SetDisplayedQty(aQty);
        m_TxtQuantityRequiered.text = string.Empty;
        m_ResourceIcon.sprite = AssetDictionaryUtil.GetCardSprite(aTemplate.AssetDictKey);
        SetState(EState.Normal);
        SetType(EType.IcoText);
        SetRequirement(ERequirements.None);
        m_Button.interactable = false;
    }

    public void SetDisplayedQty(int aQty)
    {
        // Only counts strictly above the cap are replaced; a count equal to the cap is shown as
        // is.
        if (aQty > TemplateConfig.GlobalConfig().MaxQuantityDisplay)
        {
            string locText = LocalizationDriver.Instance.GetString(ELocSections.general, MAX_RESOURCE_FORMAT);
            m_TxtQuantity.text =
                string.Format(locText, TemplateConfig.GlobalConfig().MaxQuantityDisplay.SpacedThousandsInteger());
        }
        else
        {
            m_TxtQuantity.text = aQty.SpacedThousandsInteger();
        }
    }

    private void OnDestroy()
    {
        m_Button.onClick = null;
    }

    /// <summary>
    /// Re-applies the stored values so the animator matches them after re-enabling.
    /// </summary>
    private void OnEnable()
    {
        SetState(m_State);
        SetRequirement(m_Requirements);
        SetType(m_Type);
    }

    /// <summary>
    /// Listeners are removed on disable, so a re-enabled widget needs a Setup call before clicks
    /// work again.
    /// </summary>
    public void OnDisable()
    {
        m_Button.onClick.RemoveAllListeners();
    }

    // Change the visual of the Widget to correspond to ButtonDesign in the current state
    public void SetState(EState aState)
    {
        m_State = aState;

        if (m_Animator.isInitialized)
            m_Animator.SetInteger("State", (int) aState);
    }

    // Change the visual of the Widget to show or hide the required quantity ("/")
    public void SetRequirement(ERequirements aRequirements)
    {
        m_Requirements = aRequirements;
        if (m_Animator.isInitialized)
            m_Animator.SetInteger("Requirements", (int) aRequirements);
    }

    // Change the visual between IcoOnly and IcoText
    public void SetType(EType aType)
    {
        m_Type = aType;
        if (m_Animator.isInitialized)
            m_Animator.SetInteger("Type", (int) aType);
    }

    #region Events

    // OnClick for Button. Open BuySellResource if the item is a Resource. Open PopupPreview in other case.
    public void OnClick()
    {
        if (m_Item != null)
        {
            // Strict equality, so a category holding Resource together with other flags opens the
            // preview instead.
            if (m_Item.Category == EItemCategory.Resource)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BuySellResource, m_Item);
            }
            else
            {
                // PopupPreview reads these parameters by position: item, a float, the title and
                // the button text.
                object[] param = new object[]
                {
                    m_Item,
                    0f,
                    LocalizationDriver.Instance.GetString(ELocSections.general, m_PopupPreviewTitleLoc),
                    LocalizationDriver.Instance.GetString(ELocSections.general, m_PopupPreviewButtonLoc),
                };
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupPreview, param);
            }
        }
    }

    #endregion Events

    #region Get

    public BaseItem Item
    {
        get { return m_Item; }
    }

    #endregion Get
}
