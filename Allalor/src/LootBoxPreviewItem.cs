using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;

/// <summary>
/// One line of a loot box preview: a kind of reward the box may give, with its quantity range and
/// rarity range (the animator's "Category", "MinRarity" and "MaxRarity"). The categories are
/// listed in the order of this enum.
/// </summary>
public class LootBoxPreviewItem : MonoBehaviour
{
    public enum ECategory
    {
        Agent,
        Equipment,
        Part,
        EquipmentBlueprintPerm,
        EquipmentBlueprintTmp,
        PartBlueprintPerm,
        PartBlueprintTmp,
        Resource,
        Lore,
        SoftCurrency,
        HardCurrency
    }

    private const string LOC_CATEGORY = "UI_POPUP_LootBoxPreview_Category_";

    [SerializeField] private TextMeshProUGUI m_CategoryText;
    [SerializeField] private TextMeshProUGUI m_QuantityText;
    [SerializeField] private Animator m_Animator;

    public ECategory Category { get; private set; }

    public void Setup(ECategory aCategory, LootBoxPreviewData aData)
    {
        Category = aCategory;
        if (m_CategoryText != null)
        {
            m_CategoryText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, LOC_CATEGORY + aCategory);
        }
        if (m_QuantityText != null)
        {
            m_QuantityText.text = aData.MinQty == aData.MaxQty
                ? FormatUtil.SpacedThousandsInteger(aData.MinQty)
                : FormatUtil.SpacedThousandsInteger(aData.MinQty) + "-" + FormatUtil.SpacedThousandsInteger(aData.MaxQty);
        }
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger("Category", (int)aCategory);
            m_Animator.SetInteger("MinRarity", (int)aData.MinRarity);
            m_Animator.SetInteger("MaxRarity", (int)aData.MaxRarity);
        }
    }
}
