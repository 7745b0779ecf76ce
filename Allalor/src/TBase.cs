using System;
using Newtonsoft.Json;

/// <summary>
/// Base of every template. TemplateId.Type tells TemplateConfig.AddTemplate which table the
/// template goes into, and TemplateId.Id is its key there.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TBase
{
    [JsonProperty("templateId")]
    public TemplateId TemplateId = new TemplateId();

    /// <summary>
    /// Name and Description are localization keys of the content section.
    /// </summary>
    [JsonProperty("name")]
    public string Name = string.Empty;

    [JsonProperty("description")]
    public string Description = string.Empty;

    /// <summary>
    /// Base key of the template's art in the AssetDictionary (AssetDictionaryUtil adds the
    /// suffixes).
    /// </summary>
    [JsonProperty("assetDictKey")]
    public string AssetDictKey = string.Empty;

    public TBase()
    {
    }

    public string Id
    {
        get { return TemplateId.Id; }
    }
}
