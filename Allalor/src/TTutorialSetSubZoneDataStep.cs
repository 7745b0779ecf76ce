using System;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// This tutorial step configures subzone data
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSetSubZoneDataStep : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Both ids start initialized, so the runtime data's .Id access only fails if the JSON writes
    /// null here.
    /// </summary>
    [JsonProperty("subzone")]
    public TemplateId SubZone = new TemplateId();

    [JsonProperty("race")]
    public TemplateId Race = new TemplateId();

    /// <summary>
    /// Defaults to Rint(0, 0) when "powerLevel" is missing.
    /// </summary>
    [JsonProperty("powerLevel")]
    public Rint PowerLevelRange = new Rint(0, 0);

    /// Used when configuring multiple skills. Must be of the same type as other skills
    [JsonProperty("recommendedSkills")]
    public List<TemplateId> RecommendedSkillList = new List<TemplateId>();

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSetSubzoneDataStep(
            new DTutorialSetSubZoneDataStep(this));
    }

    #endregion
}
