using System;
using Newtonsoft.Json;

/// <summary>
/// Duration of a timed action. Templates of the data (TProductions) are found by id; actions
/// started in code build their own with the constructors below.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTimedAction : TBase
{
    [JsonProperty("TimeSpanCompletion")]
    public TimeSpan TimeSpanCompletion;

    /// <summary>
    /// A repeating action starts over when it completes (space map reset, mission spawns).
    /// </summary>
    [JsonProperty("IsRepeating")]
    public bool IsRepeating;

    /// <summary>
    /// A pausable action stops counting while paused (Pause/Resume, the tutorial's pause step).
    /// </summary>
    [JsonProperty("IsPausable")]
    public bool IsPausable = true;

    public TTimedAction()
    {
    }

    /// <summary>
    /// A copy of another template, its id included.
    /// </summary>
    public TTimedAction(TTimedAction aTemplate)
    {
        TemplateId = aTemplate.TemplateId;
        Name = aTemplate.Name;
        Description = aTemplate.Description;
        AssetDictKey = aTemplate.AssetDictKey;
        TimeSpanCompletion = aTemplate.TimeSpanCompletion;
        IsRepeating = aTemplate.IsRepeating;
        IsPausable = aTemplate.IsPausable;
    }

    public TTimedAction(int aDays, int aHours, int aMinutes, int aSeconds, int aMilliseconds, bool aIsRepeating, bool aIsPausable)
        : this(new TimeSpan(aDays, aHours, aMinutes, aSeconds, aMilliseconds), aIsRepeating, aIsPausable)
    {
    }

    public TTimedAction(TimeSpan aTimeSpanCompletion, bool aIsRepeating, bool aIsPausable)
    {
        TemplateId = new TemplateId(ETemplateType.TimedAction);
        TimeSpanCompletion = aTimeSpanCompletion;
        IsRepeating = aIsRepeating;
        IsPausable = aIsPausable;
    }
}
