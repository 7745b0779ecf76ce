using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Template of a tutorial: its ordered step template ids, the tutorial that follows it, and
/// whether the game keeps auto saving while it runs.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorial : TBase
{
    /// <summary>
    /// Ids of TTutorialStep templates, run in this order.
    /// </summary>
    [JsonProperty("Steps")]
    public List<TemplateId> Steps = new List<TemplateId>();

    /// <summary>
    /// Started when this one finishes, if its id contains "TUTORIAL"; an empty id ends the chain.
    /// </summary>
    [JsonProperty("NextTutorial")]
    public TemplateId NextTutorial = new TemplateId(ETemplateType.Tutorial);

    [JsonProperty("AutoSaveEnabled")]
    public bool AutoSaveEnabled;

    /// <summary>
    /// A fresh run of this tutorial, from its first step.
    /// </summary>
    public Tutorial CreateTutorial()
    {
        return new Tutorial(new DTutorial(this));
    }
}
