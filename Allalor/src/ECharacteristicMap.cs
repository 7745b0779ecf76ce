using System;
using Allalor.Igloo.EnumMapper;
using UnityEngine;

/// <summary>
/// The display data of every ECharacteristic (its stat icon). One asset, read from Resources the
/// first time Value is used.
/// </summary>
public class ECharacteristicMap : EnumMapper<ECharacteristic, ECharacteristicMap.CharacteristicData>
{
    [Serializable]
    public class CharacteristicData
    {
        public Sprite Icon;
    }

    public const string RESOURCE_PATH = "ECharacteristicMap";

    private static ECharacteristicMap s_Value;

    public static ECharacteristicMap Value
    {
        get
        {
            if (s_Value == null)
            {
                s_Value = Resources.Load<ECharacteristicMap>(RESOURCE_PATH);
            }
            return s_Value;
        }
    }
}
