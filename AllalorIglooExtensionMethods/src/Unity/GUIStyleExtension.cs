using Allalor.Igloo.ExtensionMethods.Dotnet;

namespace Allalor.Igloo.ExtensionMethods.Unity
{
    using UnityEngine;

    public static class GUIStyleExtension
    {
        /// <summary>
        /// Helper function that resize a GUIStyle height to fit a given string content.
        /// </summary>
        public static GUIStyle ResizeExt(this GUIStyle aStyle, GUIContent aContent)
        {
            // Only the height is fixed, and the style is changed in place. A shared style such as
            // a skin entry therefore changes for every user.
            aStyle.fixedHeight = aStyle.CalcSize(aContent).y;
            return aStyle;
        }

        public static GUIStyle ResizeExt(this GUIStyle aStyle, string aContent) => aStyle.ResizeExt(new GUIContent(aContent));
    }
}
