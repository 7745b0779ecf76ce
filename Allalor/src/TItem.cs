using System;
using Newtonsoft.Json;
using TypeReferences;
using UnityEngine;
using allalor.common.patterns;
using allalor.localization.driver;

/// <summary>
/// Template of everything the inventory holds. ClassTypeReference names the runtime class
/// (BaseItem or a subclass) that InventoryManager.Create builds around the generated data.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TItem : TBase
{
    [JsonProperty("category")]
    public EItemCategory Category;

    [JsonProperty("rarity")]
    public ERarity Rarity;

    /// <summary>
    /// Null until a subclass constructor or the data sets it.
    /// </summary>
    [JsonProperty("ClassTypeReference")]
    public ClassTypeReference ClassTypeReference;

    /// <summary>
    /// Price of one unit at the black market; null when the item can't be bought or sold there.
    /// </summary>
    [JsonProperty("buyPrice")]
    public TemplateItemLot BuyPrice;

    [JsonProperty("sellPrice")]
    public TemplateItemLot SellPrice;

    /// <summary>
    /// Zone the resource comes from; an empty id means Alpha.
    /// </summary>
    [JsonProperty("location")]
    public TemplateId Location = new TemplateId(ETemplateType.Zone);

    public TItem()
    {
    }

    public virtual DItem GenerateData()
    {
        return new DItem(this);
    }

    /// <summary>
    /// Localized name of a category, from the key "UI_ItemCategory_" plus the category name.
    /// </summary>
    public static string GetCategoryLoc(EItemCategory aCategory)
    {
        return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_ItemCategory_" + aCategory);
    }

    public static Sprite GetEquipmentCategoryIco(EItemCategory aCategory)
    {
        return AssetDictionaryUtil.GetSprite(TemplateConfig.GetItemCategory(aCategory).AssetDictKey);
    }

    /// <summary>
    /// Localized name of a rarity, from the key "UI_Rarity_" plus the rarity name.
    /// </summary>
    public static string GetLocByRarity(ERarity aRarity)
    {
        return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_Rarity_" + aRarity);
    }
}
