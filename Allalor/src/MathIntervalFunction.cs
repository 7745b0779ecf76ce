using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A piecewise linear function: each interval starts at From and gives Value + Slope * (x - From)
/// until the next interval starts. Used for costs and times that grow by brackets (speed-up cost
/// by remaining seconds, skill prices by level).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public struct MathIntervalFunction
{
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class Interval
    {
        [JsonProperty("From")]
        public double From;

        [JsonProperty("Value")]
        public float Value;

        [JsonProperty("Slope")]
        public float Slope;
    }

    /// <summary>
    /// Sorted by From. Below the first From, the first interval applies.
    /// </summary>
    [JsonProperty("Intervals")]
    public List<Interval> Intervals;

    /// <summary>
    /// The value at aX rounded up, 0 without intervals. Intervals {From 0, Value 1, Slope 0.01} and
    /// {From 3600, Value 40, Slope 0.005} give 31 at 3000 and 58 at 7200.
    /// </summary>
    public int GetValueInt(double aX)
    {
        if (Intervals == null || Intervals.Count == 0)
        {
            return 0;
        }

        Interval lInterval = Intervals[0];
        for (int i = 1; i < Intervals.Count && Intervals[i].From <= aX; i++)
        {
            lInterval = Intervals[i];
        }

        return Mathf.CeilToInt((float)(lInterval.Value + lInterval.Slope * (aX - lInterval.From)));
    }
}
