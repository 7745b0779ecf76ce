using System;
using Newtonsoft.Json;

/// <summary>
/// Base of the data generated from a template and kept in the save. Only the template's id and
/// the name are saved; the template itself is looked up again on first use after a load.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DBase
{
    [JsonProperty("templateId")]
    public TemplateId TemplateId = new TemplateId();

    [JsonProperty("name")]
    public string Name;

    private TBase m_Template;

    public DBase()
    {
    }

    public DBase(TBase aTemplate)
    {
        m_Template = aTemplate;
        TemplateId = aTemplate.TemplateId;
        Name = aTemplate.Name;
    }

    public string Id
    {
        get { return TemplateId.Id; }
    }

    /// <summary>
    /// A template missing from the tables gives a bare TBase (TemplateConfig.GetTemplate).
    /// </summary>
    public TBase Template
    {
        get
        {
            if (m_Template == null)
            {
                m_Template = TemplateConfig.GetTemplate(TemplateId);
            }
            return m_Template;
        }
    }

    public string Description
    {
        get { return Template.Description; }
    }

    public string AssetDictKey
    {
        get { return Template.AssetDictKey; }
    }
}
