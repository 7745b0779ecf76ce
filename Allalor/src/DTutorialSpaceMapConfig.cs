using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for setting map config
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSpaceMapConfig : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSpaceMapConfig()
    {
    }

    /// Default constructor
    public DTutorialSpaceMapConfig(TTutorialSpaceMapConfig aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Interface

    /// <summary>
    /// Both flags default to false when their keys are absent, so omitting a key is the same as
    /// writing false.
    /// </summary>
    public bool DiscoveryEnabled
    {
        get { return ((TTutorialSpaceMapConfig) Template).DiscoveryEnabled; }
    }

    public bool MissionMarkersDisplayed
    {
        get { return ((TTutorialSpaceMapConfig) Template).MissionMarkersDisplayed; }
    }

    #endregion
}
