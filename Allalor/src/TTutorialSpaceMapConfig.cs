/*
 * Template with two space map switches, for discovery and for mission markers, wrapped for runtime
 * use by CreateData.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Config step for setting space map params
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSpaceMapConfig : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Both flags are false unless the JSON sets them.
    /// </summary>
    [JsonProperty("DiscoveryEnabled")]
    public bool DiscoveryEnabled;

    [JsonProperty("MissionMarkersDisplayed")]
    public bool MissionMarkersDisplayed;

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSpaceMapConfig(
            new DTutorialSpaceMapConfig(this));
    }

    #endregion
}
