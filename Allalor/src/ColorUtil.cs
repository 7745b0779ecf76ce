using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours written in the templates as hex strings.
/// </summary>
public static class ColorUtil
{
    /// <summary>
    /// Reads "#RRGGBB", "RRGGBB", "#RRGGBBAA" or "RRGGBBAA". Anything else gives white.
    /// </summary>
    public static Color GetColor(string aHex)
    {
        if (string.IsNullOrEmpty(aHex))
        {
            return Color.white;
        }

        string hex = aHex.TrimStart('#');
        uint value;
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            Debug.LogWarning("ColorUtil :: GetColor :: not a hex colour: " + aHex);
            return Color.white;
        }

        if (hex.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }

        return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
    }
}
