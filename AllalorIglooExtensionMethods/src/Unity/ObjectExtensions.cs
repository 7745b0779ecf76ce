using System;

namespace Allalor.Igloo.ExtensionMethods.Unity
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Avoid editor bug error : "a scripted object (probably UnityEditor.PropertyEditor) has a different serialization layout when loading. Loaded Version: 3"
        /// ... == Also seems to fix the way some serialization keeps adress the assigned objects
        /// </summary>
        public static void DontUnloadWhenUnused(this UnityEngine.Object aObject)
        {
            // The Unity null check also skips destroyed objects, so no flags are written to them.
            if (aObject == null) return;
            // This assignment replaces every existing hideFlags bit rather than adding to them.
            aObject.hideFlags = UnityEngine.HideFlags.DontUnloadUnusedAsset;
        }
    }
}
