using System;
using UnityEngine;

/// <summary>
/// Shows an enum field as a flag mask in the inspector; the runtime reads the field as is.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BitMaskAttribute : PropertyAttribute
{
    public Type PropType;

    public BitMaskAttribute(Type aType)
    {
        PropType = aType;
    }
}
