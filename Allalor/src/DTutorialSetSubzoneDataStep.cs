using System;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for configuring data used in sub zone popup screen in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSetSubZoneDataStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSetSubZoneDataStep()
    {
    }

    /// Default constructor
    public DTutorialSetSubZoneDataStep(TTutorialSetSubZoneDataStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    public string SubZone
    {
        // Returns only the Id strings; dereferencing .Id throws if the JSON set "subzone" or
        // "race" to null.
        get { return ((TTutorialSetSubZoneDataStep)Template).SubZone.Id; }
    }

    public string Race
    {
        get { return ((TTutorialSetSubZoneDataStep)Template).Race.Id; }
    }

    public Rint PowerLevelRange
    {
        get { return ((TTutorialSetSubZoneDataStep) Template).PowerLevelRange; }
    }

    public List<string> SkillList
    {
        // Converted from template ids on every access, so keep the result if reading it in a loop.
        get { return TemplateConfig.TemplateIdListToStringList(((TTutorialSetSubZoneDataStep)Template).RecommendedSkillList); }
    }


    #endregion
}
