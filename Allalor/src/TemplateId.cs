/*
 * Identifies a template by its type and string id; the Id starts empty rather than null.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TemplateId
{
    [JsonProperty("type")]
    public ETemplateType Type;

    [JsonProperty("id")]
    public string Id = string.Empty;

    public TemplateId()
    {
    }

    public TemplateId(ETemplateType aType, string aId = "")
    {
        Type = aType;
        Id = aId;
    }

    /// <summary>
    /// The lookup uses this whole id; the "as" cast yields null when the template found is not a T.
    /// </summary>
    public T GetTemplate<T>() where T : TBase
    {
        return TemplateConfig.GetTemplate(this) as T;
    }
}
