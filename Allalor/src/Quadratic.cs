using System;
using UnityEngine;

/// <summary>
/// The function A*x*x + B*x + C, used for prices that grow with a count (habitat prices) and for
/// view scales.
/// </summary>
[Serializable]
public struct Quadratic
{
    public static readonly Quadratic ZERO_QUADRATIC = new Quadratic(0f, 0f, 0f);

    public float A;
    public float B;
    public float C;

    public Quadratic(float aA, float aB, float aC)
    {
        A = aA;
        B = aB;
        C = aC;
    }

    public float GetValueFloat(float aX)
    {
        return A * aX * aX + B * aX + C;
    }

    /// <summary>
    /// The value rounded down: A 0, B 10, C 5 at x 2.5 gives 30.
    /// </summary>
    public int GetValueFloor(float aX)
    {
        return Mathf.FloorToInt(GetValueFloat(aX));
    }
}
