using System;
using Newtonsoft.Json;

/// <summary>
/// A live event: a limited-time special of one type, running from StartDate to EndDate (server
/// time). The LiveEventManager runs at most one at a time.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseLiveEvent
{
    [JsonProperty("startDate")]
    public DateTime StartDate;

    [JsonProperty("endDate")]
    public DateTime EndDate;

    public abstract ELiveEventType Type { get; }

    /// <summary>
    /// True from StartDate (included) to EndDate (excluded).
    /// </summary>
    public bool IsRunning(DateTime aNow)
    {
        return aNow >= StartDate && aNow < EndDate;
    }
}
