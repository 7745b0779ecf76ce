using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The videos the game plays (cutscenes), downloaded by VideoManager.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TVideoConfig : TBase
{
    [JsonProperty("VideoList")]
    public List<DVideo> VideoList = new List<DVideo>();

    public TVideoConfig()
    {
    }

    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public DVideo GetVideo(string aVideoId)
    {
        return VideoList.Find(aVideo => aVideo.Id == aVideoId);
    }
}
