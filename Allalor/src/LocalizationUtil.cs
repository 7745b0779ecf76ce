using System.Globalization;

/// <summary>
/// Culture-aware formatting for the store texts.
/// </summary>
public static class LocalizationUtil
{
    /// <summary>
    /// Formats a price with aDecimals decimals and the current culture's separators: 4.99 gives
    /// "4.99" in English and "4,99" in French.
    /// </summary>
    public static string FormatCurrency(decimal aPrice, int aDecimals)
    {
        return aPrice.ToString("N" + aDecimals, CultureInfo.CurrentCulture);
    }
}
