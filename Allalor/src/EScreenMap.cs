using Allalor.Igloo.EnumMapper;
using UnityEngine;

/// <summary>
/// The ScreenData of every EScreen: where its prefab is, its layer, sounds and stacking. One asset,
/// read from Resources the first time Value is used.
/// </summary>
public class EScreenMap : EnumMapper<EScreen, ScreenData>
{
    public const string RESOURCE_PATH = "EScreenMap";

    private static EScreenMap s_Value;

    public static EScreenMap Value
    {
        get
        {
            if (s_Value == null)
            {
                s_Value = Resources.Load<EScreenMap>(RESOURCE_PATH);
            }
            return s_Value;
        }
    }
}
