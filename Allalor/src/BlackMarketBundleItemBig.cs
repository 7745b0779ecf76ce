/*
 * Fills one large reward card for a bundle entry, either an agent tier or an item, and drives its
 * Animator through two integer parameters, Type and Rarity. Each Setup path writes the texts and
 * textures of one group of serialized fields. It ends by choosing the EDescType that selects which
 * group the animator shows. The chosen type and rarity are cached in fields so OnEnable can push
 * them to the animator again.
 */
using allalor.localization.driver;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class BlackMarketBundleItemBig : MonoBehaviour
{
    /// <summary>
    /// The integer value of each member is what SetAnimType writes to the animator's Type
    /// parameter, so the order here must match the animator's states, from Item as 0 up to Currency
    /// as 4.
    /// </summary>
    public enum EDescType
    {
        Item,
        Resource,
        Lootbox,
        Agent,
        Currency
    }

    [SerializeField] private Animator m_Animator;

    [Header("Item")]
    [SerializeField] private RawImage m_ItemIcon;
    [SerializeField] private Image m_ItemCategoryIcon;
    [SerializeField] private TextMeshProUGUI m_PowerAmountText;
    [SerializeField] private TextMeshProUGUI m_ItemQuantityText;
    [SerializeField] private TextMeshProUGUI m_EquipmentQuantityText;
    [SerializeField] private TextMeshProUGUI m_ItemNameText;

    [Header("Agent")]
    [SerializeField] private TextMeshProUGUI m_AgentName;
    [SerializeField] private TextMeshProUGUI m_AgentRarity;
    [SerializeField] private TextMeshProUGUI m_AgentQty;

    [Header("Lootbox")]
    [SerializeField] private RawImage m_LootboxIcon;
    [SerializeField] private TextMeshProUGUI m_LootboxName;
    [SerializeField] private TextMeshProUGUI m_LootboxQuantity;

    private EDescType m_DescType;
    private ERarity m_Rarity;

    /// <summary>
    /// Animator parameters can be lost while the object is disabled, so the cached rarity and type
    /// are reapplied on each enable. Before any Setup they are the enums' default values.
    /// </summary>
    private void OnEnable()
    {
        SetAnimRarity(m_Rarity);
        SetAnimType(m_DescType);
    }

    /// <summary>
    /// The agent card shows the localized Agent category name rather than a per-agent name, and
    /// SetRarity also updates the animator's Rarity.
    /// </summary>
    public void Setup(TAgentTier aAgentTier, int aQuantity)
    {
        m_AgentName.text = TItem.GetCategoryLoc(EItemCategory.Agent);
        SetRarity(m_AgentRarity, aAgentTier.Rarity);
        SetQuantity(m_AgentQty, aQuantity);
        SetAnimType(EDescType.Agent);
    }

    /// <summary>
    /// Rarity is pushed first for every item. Exact matches for Lootbox, the two currencies and
    /// Resource are tested before the bitwise Equipment test, so only other categories sharing a
    /// bit with the Equipment mask reach the equipment view.
    /// </summary>
    public void Setup(TItem aItem, int aQuantity)
    {
        SetAnimRarity(aItem.Rarity);

        if(aItem.Category == EItemCategory.Lootbox)
        {
            SetAnimType(EDescType.Lootbox);

            m_LootboxName.text = LocalizationDriver.Instance.GetString(ELocSections.content, aItem.Name);
            m_LootboxIcon.texture = AssetDictionaryUtil.GetBigRewardTexture(aItem.AssetDictKey);

            // The lootbox quantity label is hidden for a quantity of 1 or less, so a single box
            // shows no count.
            if (aQuantity > 1)
            {
               m_LootboxQuantity.gameObject.SetActive(true);
               SetQuantity(m_LootboxQuantity, aQuantity);
            }
            else
            {
                m_LootboxQuantity.gameObject.SetActive(false);
            }          
        }
        else
        {
            m_ItemIcon.texture = AssetDictionaryUtil.GetBigRewardTexture(aItem.AssetDictKey);

            if (aItem.Category == EItemCategory.HardCurrency || aItem.Category == EItemCategory.SoftCurrency)
            {
                SetAnimType(EDescType.Currency);            
                // Currency amounts skip the localized quantity pattern and show only the number as
                // spaced by SpacedThousandsInteger.
                SetQuantity(m_ItemQuantityText, aQuantity, false);
            }
            else if (aItem.Category == EItemCategory.Resource)
            {
                SetAnimType(EDescType.Resource);
                SetQuantity(m_ItemQuantityText, aQuantity);
            }
            else if((aItem.Category & EItemCategory.Equipment) != 0)
            {
                // The cast assumes every equipment item is a TCharacteristic; any other item type
                // throws an InvalidCastException here.
                TCharacteristic equipment = (TCharacteristic)aItem;
                // Shows the total of the Power stat as an integer string.
                m_PowerAmountText.text = equipment.GetStatTotalValue(ECharacteristic.Power).Total.ToString();
                m_ItemCategoryIcon.sprite = TItem.GetEquipmentCategoryIco(aItem.Category);
                m_ItemNameText.text = LocalizationDriver.Instance.GetString(ELocSections.content, aItem.Name);

                if (aQuantity > 1)
                {
                    m_EquipmentQuantityText.gameObject.SetActive(true);
                    SetQuantity(m_EquipmentQuantityText, aQuantity);
                }

                SetAnimType(EDescType.Item);
            }
            else
            {   //default
                SetQuantity(m_ItemQuantityText, aQuantity);
                SetAnimType(EDescType.Item);
            }
        }
    }

    private void SetRarity(TextMeshProUGUI aRarityText, ERarity aRarity)
    {
        string txtRarity = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_POPUP_LootBoxPreview_Rarity");
        aRarityText.text = string.Format(txtRarity, TItem.GetLocByRarity(aRarity).ToUpper());
        SetAnimRarity(aRarity);
    }

    /// <summary>
    /// When aLocalize is true, the spaced number is placed into the localized quantity pattern
    /// through string.Format. When it is false, the label holds the bare spaced number.
    /// </summary>
    private void SetQuantity(TextMeshProUGUI aQuantityText, int aQuantity, bool aLocalize = true)
    {
        if(aLocalize)
        {
            string txtQuantity = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_PREFAB_ItemCard_Quantity");
            aQuantityText.text = string.Format(txtQuantity, FormatUtil.SpacedThousandsInteger(aQuantity));
        }
        else
        {
            aQuantityText.text = FormatUtil.SpacedThousandsInteger(aQuantity);
        }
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
