/*
 * Formats Unity colors as #RRGGBBAA hex strings, and chooses between two uniform gray values for
 * contrast using weighted luminance.
 */
using Allalor.Igloo.ExtensionMethods.Dotnet;
using UnityEngine;


namespace Allalor.Igloo.ExtensionMethods.Unity
{
    public static class ColorExtension
    {
        public static string ToColorTagExt(this Color aColor)
        {
            // The Color32 conversion maps each 0..1 channel to a byte, so opaque red gives
            // #FF0000FF.
            var col32 = (Color32)aColor;
            string htmlCol = $"#{col32.r:X2}{col32.g:X2}{col32.b:X2}{col32.a:X2}";

            return htmlCol;
        }

        public static string ToColorTagExt(this Color32 aColor)
        {
            string htmlCol = $"#{aColor.r:X2}{aColor.g:X2}{aColor.b:X2}{aColor.a:X2}";

            return htmlCol;
        }
        
        public static Color GetContrastedColorExt(this Color aColor)
        {
            int call = 0; 
            // White gives d = 0 and a channel value of 0; black gives d = 1 and a channel value of
            // 255.
            double d = 1 - (0.299f * 255 * aColor.r + 0.587f * 255 * aColor.g + 0.114f * 255 * aColor.b) / 255f; 
            if (d < 0.5) call = 0; else call = 255; 
            return new Color(call, call, call); 
        }
    }
}
