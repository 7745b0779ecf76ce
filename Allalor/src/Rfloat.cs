using System;
using UnityEngine;

/// <summary>
/// A float range, serialized by the engine and by the templates as its two public bounds.
/// </summary>
[Serializable]
public struct Rfloat
{
    public float Min;
    public float Max;

    public Rfloat(float aMin, float aMax)
    {
        Min = aMin;
        Max = aMax;
    }

    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(Min, Max);
    }

    /// <summary>
    /// A whole number within the range, both ends included: Rfloat(9.5, 12) gives 10, 11 or 12.
    /// </summary>
    public int GetRandomInt()
    {
        return UnityEngine.Random.Range(Mathf.CeilToInt(Min), Mathf.FloorToInt(Max) + 1);
    }

    public bool IsValueInRange(float aValue)
    {
        return aValue >= Min && aValue <= Max;
    }
}
