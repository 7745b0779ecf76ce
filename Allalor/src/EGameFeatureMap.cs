using Allalor.Igloo.EnumMapper;
using UnityEngine;

/// <summary>
/// The GameFeatureData of every EGameFeature. One asset, read from Resources the first time it is
/// used.
/// </summary>
public class EGameFeatureMap : EnumMapper<EGameFeature, GameFeatureData>
{
    public const string RESOURCE_PATH = "EGameFeatureMap";

    private static EGameFeatureMap s_Value;

    public static EGameFeatureMap Value
    {
        get
        {
            if (s_Value == null)
            {
                s_Value = Resources.Load<EGameFeatureMap>(RESOURCE_PATH);
            }
            return s_Value;
        }
    }

    public static GameFeatureData GetValue(EGameFeature aFeature)
    {
        return Value[aFeature];
    }
}
