using System;
using Newtonsoft.Json;

/// <summary>
/// Versions the data expects: a save of another SavegameVersion goes through the save converters,
/// and LatestAssetBundleVersion names the asset bundles to fetch.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TVersionsConfig : TBase
{
    [JsonProperty("SavegameVersion")]
    public int SavegameVersion;

    [JsonProperty("LatestAssetBundleVersion")]
    public int LatestAssetBundleVersion;

    public TVersionsConfig()
    {
    }
}
