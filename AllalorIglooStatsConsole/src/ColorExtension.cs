/*
 * Turns a Color into a rich-text hex tag by bytes, red then alpha: Color.red gives "#FF0000FF".
 */
using UnityEngine;

namespace Allalor.Igloo.StatsConsole {
    public static class ColorExtension {
        public static string ToColorTagExt(this Color aColor) {
            Color32 color32 = aColor;
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color32.r, color32.g, color32.b, color32.a);
        }
    }
}
