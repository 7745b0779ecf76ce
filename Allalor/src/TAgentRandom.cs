using System;
using Newtonsoft.Json;

/// <summary>
/// Template of a hireable agent of a race: each agent made from it draws its name from the
/// Names random string list.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TAgentRandom : TAgent
{
    [JsonProperty("Names")]
    public TemplateId Names = new TemplateId(ETemplateType.RandomString);

    public TAgentRandom()
    {
    }

    public override DItem GenerateData()
    {
        DItem lData = base.GenerateData();
        if (!string.IsNullOrEmpty(Names.Id))
        {
            lData.Name = TemplateConfig.GetRandomString(Names.Id).GetRandomString();
        }
        return lData;
    }
}
