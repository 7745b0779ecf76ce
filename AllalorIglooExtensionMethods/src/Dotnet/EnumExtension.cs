/*
 * Looks up the public field named by the enum value's ToString and returns its first T attribute,
 * or null when there is none.
 */
using System;
using UnityEngine;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class EnumExtension
    {
        public static T GetAttributeExt<T>(this Enum aEnumValue) where T : System.Attribute
        {
            T result = aEnumValue.GetType().GetFieldExt(aEnumValue.ToString()).GetCustomAttributeExt<T>(false);
            return result;
        }
    }
}
