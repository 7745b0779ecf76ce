/*
 * Cuts a path down to the part after its first /Resources/ folder: Assets/Resources/Ui/Icon.png
 * becomes Ui/Icon.png with the extension kept, and a path without that segment gives an empty
 * string.
 */
using System;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using UnityEngine;

namespace Allalor.Igloo.ExtensionMethods.Unity
{
    public static class AssetPathExtension
    {
        public static string ToResourcesRelativePathExt(this string aSource)
        {
            int resourcesPos = aSource.ToSlashExt().IndexOf("/Resources/", StringComparison.Ordinal);
            if (resourcesPos == -1) return string.Empty;
            resourcesPos = resourcesPos + "/Resources/".Length;

            int length = aSource.Length - resourcesPos;

            string result = aSource.Substring(resourcesPos, length);
            return result;
        }
    }
}
