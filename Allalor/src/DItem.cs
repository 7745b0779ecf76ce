using System;
using Newtonsoft.Json;
using TypeReferences;

/// <summary>
/// Data of one inventory item, saved inside its BaseItem. The name and the rarity are its own (an
/// agent is renamed, its rarity rolled); the rest is read from the template.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DItem
{
    [JsonProperty("templateId")]
    public TemplateId TemplateId = new TemplateId();

    [JsonProperty("name")]
    public string Name;

    [JsonProperty("rarity")]
    public ERarity Rarity;

    /// <summary>
    /// Set when the item is created, cleared once the player has seen it.
    /// </summary>
    [JsonProperty("isNew")]
    public bool IsNew;

    private TItem m_Template;

    public DItem()
    {
    }

    public DItem(TItem aTemplate)
    {
        m_Template = aTemplate;
        TemplateId = aTemplate.TemplateId;
        Name = aTemplate.Name;
        Rarity = aTemplate.Rarity;
        IsNew = true;
    }

    public string Id
    {
        get { return TemplateId.Id; }
    }

    public TItem Template
    {
        get
        {
            if (m_Template == null)
            {
                m_Template = TemplateConfig.GetItem(TemplateId.Id);
            }
            return m_Template;
        }
    }

    public EItemCategory Category
    {
        get { return Template.Category; }
    }

    public ClassTypeReference ClassTypeReference
    {
        get { return Template.ClassTypeReference; }
    }

    public string Description
    {
        get { return Template.Description; }
    }

    public string AssetDictKey
    {
        get { return Template.AssetDictKey; }
    }

    public TemplateItemLot SellPrice
    {
        get { return Template.SellPrice; }
    }
}
