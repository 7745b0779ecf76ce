/*
 * Fills one small description row of a bundle with name, rarity and quantity texts. It selects an
 * animator Type and Rarity the same way as the big card and caches both so OnEnable can reapply
 * them after a disable. Either Setup overload writes all three texts before it sets the type.
 */
using allalor.localization.driver;
using TMPro;
using UnityEngine;

public class BlackMarketBundleItemDesc : MonoBehaviour
{
    /// <summary>
    /// Values map onto the animator's Type parameter. There is no currency member here, so currency
    /// items fall to Item.
    /// </summary>
    public enum EDescType
    {
        Item,
        Resource,
        Lootbox,
        Agent
    }

    [SerializeField] private Animator m_Animator;
    [SerializeField] private TextMeshProUGUI m_NameText;
    [SerializeField] private TextMeshProUGUI m_RarityText;
    [SerializeField] private TextMeshProUGUI m_QuantityText;

    private EDescType m_DescType;
    private ERarity m_Rarity;

    private void OnEnable()
    {
        SetAnimRarity(m_Rarity);
        SetAnimType(m_DescType);
    }

    public void Setup(TAgentTier aAgentTier, int aQuantity)
    {
        m_NameText.text = TItem.GetCategoryLoc(EItemCategory.Agent);
        SetRarity(aAgentTier.Rarity);
        SetQuantity(aQuantity);
        SetAnimType(EDescType.Agent);
    }

    public void Setup(TItem aItem,int aQuantity)
    {
        // The category name is written first and replaced only for lootboxes, which show their own
        // localized name.
        m_NameText.text = TItem.GetCategoryLoc(aItem.Category);
        SetRarity(aItem.Rarity);
        SetQuantity(aQuantity);

        if(aItem.Category == EItemCategory.Resource)
        {
            SetAnimType(EDescType.Resource);
        }
        else if(aItem.Category == EItemCategory.Lootbox)
        {
            m_NameText.text = LocalizationDriver.Instance.GetString(ELocSections.content, aItem.Name);
            SetAnimType(EDescType.Lootbox);
        }
        else
        {
            SetAnimType(EDescType.Item);
        }
    }

    private void SetRarity(ERarity aRarity)
    {
        string txtRarity = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_POPUP_LootBoxPreview_Rarity");
        m_RarityText.text = string.Format(txtRarity, TItem.GetLocByRarity(aRarity).ToUpper());
        SetAnimRarity(aRarity);
    }

    private void SetQuantity(int aQuantity)
    {
        string txtQuantity = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_PREFAB_ItemCard_Quantity");
        // Unlike the big card, the quantity goes into the pattern without thousands spacing.
        m_QuantityText.text = string.Format(txtQuantity, aQuantity);
    }

    private void SetAnimType(EDescType aDescType)
    {
        m_DescType = aDescType;
        m_Animator.SetInteger("Type", (int)aDescType);
    }

    private void SetAnimRarity(ERarity aRarity)
    {
        m_Rarity = aRarity;
        m_Animator.SetInteger("Rarity", (int)aRarity);
    }
}
