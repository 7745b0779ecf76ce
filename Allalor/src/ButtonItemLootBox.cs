/*
 * Shows one reward in a loot box result: an agent-hire tier, a template item or an owned item.
 * Each card has a big reward picture, rarity, quantity, duplicate note and entry transition, all
 * mirrored into Animator parameters and cached for OnEnable to reapply. The owned-item Setup keeps
 * the item and a click callback, then fills the card through the template Setup. Items whose
 * category allows a preview get an interactive button; its click runs the caller's callback and
 * then opens a preview popup with the item and amount.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonItemLootBox : MonoBehaviour
{
    public enum EPreview
    {
        NoPreview,
        Preview
    }

    public enum EQty
    {
        NoQty,
        Qty
    }

    public enum ETransition
    {
        In,
        Idle
    }

    [SerializeField]
    private RawImage m_RawImage;

    [SerializeField]
    private TextMeshProUGUI m_QtyText;

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private Button m_Button;

    [SerializeField]
    private TextMeshProUGUI m_TxtDuplicate;

    private readonly string m_PopupPreviewTitleLoc = "UI_POPUP_PreviewItem_Title";

    private Action m_OnButtonClicked;

    private BaseItem m_Item;

    /// <summary>
    /// Defaults to Idle, so a card enabled before any Setup does not play the In transition.
    /// </summary>
    private ETransition m_Transition = ETransition.Idle;

    private bool m_IsDuplicate;

    private ERarity m_Rarity;

    private EQty m_Qty;

    private EPreview m_Preview;

    private int m_Amount;

    public Button Button
    {
        get
        {
            return m_Button;
        }
    }

    private void OnEnable()
    {
        SetRarity(m_Rarity);
        SetQty(m_Qty);
        SetPreview(m_Preview);
        SetIsDuplicate(m_IsDuplicate);
        SetTransition(m_Transition);
    }

    /// <summary>
    /// The agent-tier card uses a fixed hire-agent texture and stays non-interactive, so it never
    /// offers a preview.
    /// </summary>
    public void Setup(TAgentTier aAgentTier)
    {
        m_RawImage.texture = AssetDictionaryUtil.GetTexture("HireAgent");
        SetRarity(aAgentTier.Rarity);
        m_Button.interactable = false;
    }

    public void Setup(BaseItem aItem, int aQty, Action aOnButtonClick, ETransition aTransition = ETransition.Idle, bool aIsDupe = false, bool aAllowPreview = true)
    {
        m_Item = aItem;
        m_OnButtonClicked = aOnButtonClick;
        // The template is found by the item's template id, so the texture, rarity, category and
        // sell price come from the template, not the owned instance.
        TItem itemData = TemplateConfig.GetItem(aItem.GetData().TemplateId.Id);
        Setup(itemData, aQty, aTransition, aIsDupe, aAllowPreview);
    }

    public void Setup(TItem aItem, int aQty, ETransition aTransition = ETransition.Idle, bool aIsDupe = false, bool aAllowPreview = true)
    {
        // Blueprints show the picture of the item their recipe produces rather than one of their
        // own.
        if (aItem is TBlueprint)
        {
            TBlueprint tBlueprint = (TBlueprint)aItem;
            m_RawImage.texture = AssetDictionaryUtil.GetBlueprintBigReward(tBlueprint.GetRecipe().GetTItemOut().AssetDictKey);
        }

        else
        {
            m_RawImage.texture = AssetDictionaryUtil.GetBigRewardTexture(aItem.AssetDictKey);
        }
        SetRarity(aItem.Rarity);
        // With previews disallowed, the category is not checked and the Preview state keeps its
        // previous value.
        if (aAllowPreview)
        {
            SetPreview(aItem.Category);
        }

        else
        {
            m_Button.interactable = false;
        }
        UpdateDuplicate(aItem, aIsDupe);
        SetTransition(aTransition);
        m_Amount = aQty;
        // One or fewer units, including zero, hides the quantity: 1 selects NoQty while 5 selects
        // Qty. The text is set either way.
        SetQty(aQty <= 1 ? EQty.NoQty : EQty.Qty);
        m_QtyText.text = FormatUtil.SpacedThousandsInteger(aQty);
    }

    private void UpdateDuplicate(TItem aItem, bool aIsDupe)
    {
        SetIsDuplicate(aIsDupe);
        string format = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_GENERIC_Duplicate");
        // The duplicate note fills the localized template with the item's sell price, cast to int.
        m_TxtDuplicate.text = string.Format(format, FormatUtil.SpacedThousandsInteger((int)aItem.SellPrice.Quantity));
    }

    private void SetTransition(ETransition aTransition)
    {
        m_Transition = aTransition;
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger("Transition", (int)aTransition);
        }
    }

    private void SetIsDuplicate(bool aIsDuplicate)
    {
        m_IsDuplicate = aIsDuplicate;
        if (m_Animator.isInitialized)
        {
            m_Animator.SetBool("IsDuplicate", aIsDuplicate);
        }
    }

    private void SetPreview(EItemCategory eItemCategory)
    {
        switch (eItemCategory)
        {
            case EItemCategory.SoftCurrency:
                SetPreview(EPreview.NoPreview);
                m_Button.interactable = false;
                break;
            case EItemCategory.HardCurrency:
            case EItemCategory.Resource:
            case EItemCategory.RaceLore:
                SetPreview(EPreview.NoPreview);
                m_Button.interactable = false;
                break;
            default:
                SetPreview(EPreview.Preview);
                m_Button.interactable = true;
                // Added after the caller's callback, so a click runs that callback first and then
                // opens the preview.
                m_OnButtonClicked += ShowDetail;
                break;
        }
    }

    public void SetRarity(ERarity aRarity)
    {
        m_Rarity = aRarity;
        SetAnimatorInteger("Rarity", (int)aRarity);
    }

    public void SetPreview(EPreview aPreview)
    {
        m_Preview = aPreview;
        SetAnimatorInteger("Preview", (int)aPreview);
    }

    public void SetQty(EQty aQty)
    {
        m_Qty = aQty;
        SetAnimatorInteger("Qty", (int)aQty);
    }

    private void SetAnimatorInteger(string aName, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aName, aValue);
        }
    }

    public void Btn_OnClick()
    {
        if (m_OnButtonClicked != null)
        {
            m_OnButtonClicked();
        }
    }

    private void ShowDetail()
    {
        string title = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_POPUP_PreviewItem_Title");
        string okText = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_BTN_Ok");
        // The popup receives the stored item, the Setup quantity as a float, the localized title
        // and OK label, and true.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupPreview, new object[] { m_Item, (float)m_Amount, title, okText, true });
    }

    public void Desactivate()
    {
        // Turns off the Button component itself, unlike the interactable flag used elsewhere.
        m_Button.enabled = false;
    }

    public bool HasPreview()
    {
        return EPreview.Preview == m_Preview;
    }
}
