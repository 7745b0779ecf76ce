/*
 * Previews a loot box's possible contents grouped by category, with an optional purchase button.
 * Setup reads an SScreenConfig. With a Transaction, the box is the transaction's reward item and
 * buying is enabled; without one, the given Lootbox is shown in the CannotBuy state. UpdateDisplay
 * fills the image, name and subtitle, then builds one preview item per category. Each category's
 * entry merges the lowest and highest rarity and quantity range of all loot-table items mapped to
 * it. Buying closes the popup, rolls loot and opens the loot box screen, which returns to the
 * black market.
 */
using Allalor.Igloo.AssetBundleUtil;
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupLootBoxPreview : BaseScreen
{
    #region Types

    /// <summary>
    /// When Transaction is non-null it takes precedence and Lootbox is ignored.
    /// </summary>
    public struct SScreenConfig
    {
        public TTransactionNormal Transaction;
        public TLootBox Lootbox;
    }

    /// <summary>
    /// Sent to the animator's State integer, so CanBuy is 0 and CannotBuy is 1.
    /// </summary>
    private enum EBuyState
    {
        CanBuy,
        CannotBuy
    }

    #endregion

    [SerializeField] private LootBoxPreviewItem m_LootBoxPreviewItemPrefab = null;
    [SerializeField] private RectTransform m_ContainerLootBoxPreviewItem = null;
    [SerializeField] private RawImage m_ImgLootBox = null;
    [SerializeField] private TextMeshProUGUI m_TxtLootBoxName = null;
    [SerializeField] private TextMeshProUGUI m_TxtDesc = null;
    [SerializeField] private TransactionButton m_BtnTransaction = null;
    [SerializeField] private Animator m_ContentAnimator = null;

    private TTransactionNormal m_Transaction;
    private TLootBox m_Lootbox;
    private EBuyState m_BuyState = EBuyState.CanBuy;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // Unboxing throws if aInfo is not an SScreenConfig.
        SScreenConfig config = (SScreenConfig)aInfo;
        if (config.Transaction != null)
        {
            m_Transaction = config.Transaction;
            m_Lootbox = (TLootBox)m_Transaction.RewardItem.GetItem();

            m_BtnTransaction.Setup("BlackMarket Screen",
                m_Transaction.ReasonDetails,
                new List<TemplateItemLot>() { m_Transaction.Cost },
                BtnPurchase_OnClick,
                null);

            SetBuyState(EBuyState.CanBuy);
        }
        else
        {
            m_Lootbox = config.Lootbox;

            SetBuyState(EBuyState.CannotBuy);
        }

        UpdateDisplay();

    }

    private void SetBuyState(EBuyState aBuyState)
    {
        m_BuyState = aBuyState;
        m_ContentAnimator.SetInteger("State", (int)aBuyState);
    }

    private void UpdateDisplay()
    {
        m_ImgLootBox.texture = AssetDictionaryUtil.GetBigRewardTexture(m_Lootbox.AssetDictKey);
        m_TxtLootBoxName.text = LocalizationDriverExtension.GetString(Singleton<LocalizationDriver>.Instance, ELocSections.content, m_Lootbox.Name);
        string popupDesc = LocalizationDriverExtension.GetString(Singleton<LocalizationDriver>.Instance, ELocSections.general, "UI_POPUP_LootBoxPreview_Subtitle");
        // The subtitle's placeholder receives the number of rewards the box gives.
        m_TxtDesc.text = string.Format(popupDesc, m_Lootbox.m_RewardQuantity);

        CreatePreviewItems(m_Lootbox);
    }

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

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.PopupLootBoxPreview)
        {
            Close();
        }
    }

    /// <summary>
    /// Only wired to the button when a Transaction was given, so m_Transaction is set here. The
    /// template is fetched again by id, and the transaction id is written into the loot reason
    /// text.
    /// </summary>
    private void BtnPurchase_OnClick()
    {
        Close();

        TLootBox lootBox = TemplateConfig.GetLootBox(m_Lootbox.Id);
        var lootResults = lootBox.CreateLoot(lootBox.m_RewardQuantity, "LootBox Screen", string.Format("{0}: Loot box reward", m_Transaction.Id));

        LootBoxScreen.SScreenConfig config;
        config.m_ScreenToGoWhenClosed = EScreen.BlackMarketScreen;
        config.m_LootBoxTemplate = lootBox;
        config.m_LootResults = lootResults;

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.LootBoxScreen, config);
    }

    private void CreatePreviewItems(TLootBox aLootBoxTemplate)
    {
        Dictionary<LootBoxPreviewItem.ECategory, LootBoxPreviewData> dictData = new Dictionary<LootBoxPreviewItem.ECategory, LootBoxPreviewData>();

        // The box's loot table is looked up by id, and each entry contributes its item and
        // quantity range.
        TLoot loot = TemplateConfig.GetLoot(aLootBoxTemplate.m_LootList.Id);
        foreach (TemplateItemLotChance lotChance in loot.Items)
        {
            TItem itemFound = lotChance.GetItem();
            SortPossibleItem(itemFound, lotChance.QuantityRange, ref dictData);
        }

        // Sorting enum keys orders them by underlying value, so rows follow ECategory declaration
        // order and not loot-table order.
        var sortedCategories = dictData.Keys.ToList();
        sortedCategories.Sort();

        foreach (LootBoxPreviewItem.ECategory category in sortedCategories)
        {
            LootBoxPreviewItem previewItem = Instantiate(m_LootBoxPreviewItemPrefab);
            // Passing false keeps the item's local layout relative to the container instead of its
            // world position.
            previewItem.transform.SetParent(m_ContainerLootBoxPreviewItem, false);
            previewItem.Setup(category, dictData[category]);
        }
    }

    /// <summary>
    /// Starts as Equipment, so unlisted item categories fall into Equipment. So do blueprints whose
    /// recipe output matches neither equipment flag.
    /// </summary>
    private void SortPossibleItem(TItem aItem, Rint aQtyRange, ref Dictionary<LootBoxPreviewItem.ECategory, LootBoxPreviewData> aDict)
    {
        LootBoxPreviewItem.ECategory category = LootBoxPreviewItem.ECategory.Equipment;

        switch (aItem.Category)
        {
            case EItemCategory.Blueprint:
                {
                    TBlueprint bp = aItem as TBlueprint;
                    TItem recipeItem = bp.GetRecipe().Out.GetItem();
                    // The output category is tested as a bit flag. An output sharing a bit with
                    // AgentEquipment counts as an equipment blueprint, and IsPermanent picks Perm
                    // or Tmp.
                    if ((recipeItem.Category & EItemCategory.AgentEquipment) != 0)
                    {
                        category = bp.IsPermanent ? LootBoxPreviewItem.ECategory.EquipmentBlueprintPerm : LootBoxPreviewItem.ECategory.EquipmentBlueprintTmp;
                    }
                    else if ((recipeItem.Category & EItemCategory.ShuttleEquipment) != 0)
                    {
                        category = bp.IsPermanent ? LootBoxPreviewItem.ECategory.PartBlueprintPerm : LootBoxPreviewItem.ECategory.PartBlueprintTmp;
                    }

                    break;
                }
            case EItemCategory.AgentArmor:
            case EItemCategory.AgentGear:
            case EItemCategory.AgentHelmet:
                {
                    category = LootBoxPreviewItem.ECategory.Equipment;
                    break;
                }
            case EItemCategory.ShuttleCockpit:
            case EItemCategory.ShuttleEngine:
            case EItemCategory.ShuttleHull:
                {
                    category = LootBoxPreviewItem.ECategory.Part;
                    break;
                }
            case EItemCategory.HardCurrency:
                {
                    category = LootBoxPreviewItem.ECategory.HardCurrency;
                    break;
                }
            case EItemCategory.SoftCurrency:
                {
                    category = LootBoxPreviewItem.ECategory.SoftCurrency;
                    break;
                }
            case EItemCategory.RaceLore:
                {
                    category = LootBoxPreviewItem.ECategory.Lore;
                    break;
                }
            case EItemCategory.Agent:
                {
                    category = LootBoxPreviewItem.ECategory.Agent;
                    break;
                }
            case EItemCategory.Resource:
                {
                    category = LootBoxPreviewItem.ECategory.Resource;
                    break;
                }
            case EItemCategory.AgentEquipment:
                {
                    category = LootBoxPreviewItem.ECategory.Equipment;
                    break;
                }
            case EItemCategory.ShuttleEquipment:
                {
                    category = LootBoxPreviewItem.ECategory.Part;
                    break;
                }
        }

        UpdatePreviewData(aItem, category, aQtyRange, ref aDict);
    }

    /// <summary>
    /// Creates the category entry on first sight, then widens its bounds. Example: items with
    /// quantities 1–3 and 2–5 in one category give MinQty 1 and MaxQty 5. Rarity bounds compare by
    /// enum value.
    /// </summary>
    private void UpdatePreviewData(TItem aItem, LootBoxPreviewItem.ECategory aCategory, Rint aQtyRange, ref Dictionary<LootBoxPreviewItem.ECategory, LootBoxPreviewData> aDict)
    {
        if (!aDict.ContainsKey(aCategory))
        {
            LootBoxPreviewData data = new LootBoxPreviewData();
            aDict.Add(aCategory, data);
        }

        if (aDict[aCategory].MinRarity > aItem.Rarity)
        {
            aDict[aCategory].MinRarity = aItem.Rarity;
        }

        if (aDict[aCategory].MaxRarity < aItem.Rarity)
        {
            aDict[aCategory].MaxRarity = aItem.Rarity;
        }

        if (aDict[aCategory].MinQty > aQtyRange.Min)
        {
            aDict[aCategory].MinQty = aQtyRange.Min;
        }

        if (aDict[aCategory].MaxQty < aQtyRange.Max)
        {
            aDict[aCategory].MaxQty = aQtyRange.Max;
        }
    }
}

/// <summary>
/// Starting values are sentinels, so the first item merged into a fresh entry replaces both
/// quantity bounds.
/// </summary>
public class LootBoxPreviewData
{
    /// <summary>
    /// Starts at ERarity's zero value, and any higher rarity raises it.
    /// </summary>
    public ERarity MaxRarity;
    /// <summary>
    /// Starts at Mythical, and any item of lower rarity replaces it.
    /// </summary>
    public ERarity MinRarity = ERarity.Mythical;
    public int MinQty = int.MaxValue;
    public int MaxQty = int.MinValue;

    public LootBoxPreviewData()
    {
    }
}
