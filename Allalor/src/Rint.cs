using System;
using Newtonsoft.Json;

/// <summary>
/// An integer range read from the templates, both bounds included.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class Rint
{
    [JsonProperty("Min")]
    public int Min;

    [JsonProperty("Max")]
    public int Max;

    public Rint()
    {
    }

    public Rint(int aMin, int aMax)
    {
        Min = aMin;
        Max = aMax;
    }

    /// <summary>
    /// A value from Min to Max. With aMaxInclusive false, Max itself is left out (Min is still
    /// returned when Min and Max are equal): Rint(1, 3) gives 1 or 2.
    /// </summary>
    public int GetRandomValue(bool aMaxInclusive = true)
    {
        return UnityEngine.Random.Range(Min, aMaxInclusive ? Max + 1 : Max);
    }
}
