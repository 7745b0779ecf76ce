/*
 * Pairs a danger level with a success chance and a delay value applied when a situation fails.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class TemplateDangerLevel
{
    [JsonProperty("DangerLevel")]
    public EDangerLevel DangerLevel;

    [JsonProperty("SuccessChance")]
    public Rfloat SuccessChance;

    [JsonProperty("DelayOnSituationFail")]
    public float DelayOnSituationFail;

    public TemplateDangerLevel()
    {
    }

    /// <summary>
    /// The delay defaults to 0 when omitted, so callers can build a level from its danger level and
    /// success chance alone.
    /// </summary>
    public TemplateDangerLevel(EDangerLevel aDangerLevel, Rfloat aSuccessChance, float aDelayOnSituationFail = 0f)
    {
        DangerLevel = aDangerLevel;
        SuccessChance = aSuccessChance;
        DelayOnSituationFail = aDelayOnSituationFail;
    }
}
