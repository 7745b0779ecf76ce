using System;
using System.Globalization;
using System.Text;

/// <summary>
/// Number and time formatting for the UI texts.
/// </summary>
public static class FormatUtil
{
    /// <summary>
    /// Groups the digits by three with spaces: 1234567 gives "1 234 567", -12000 gives "-12 000".
    /// Also callable as an extension, value.SpacedThousandsInteger().
    /// </summary>
    public static string SpacedThousandsInteger(this int aValue)
    {
        string digits = Math.Abs((long)aValue).ToString(CultureInfo.InvariantCulture);
        StringBuilder builder = new StringBuilder();
        if (aValue < 0)
        {
            builder.Append('-');
        }
        for (int i = 0; i < digits.Length; i++)
        {
            if (i > 0 && (digits.Length - i) % 3 == 0)
            {
                builder.Append(' ');
            }
            builder.Append(digits[i]);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Countdown text: "2d 05h" past a day, "05h 03m" past an hour, else "03m 09s". A negative span
    /// shows as "00m 00s".
    /// </summary>
    public static string DisplayTimeFormat(TimeSpan aTime)
    {
        if (aTime < TimeSpan.Zero)
        {
            aTime = TimeSpan.Zero;
        }

        if (aTime.Days > 0)
        {
            return string.Format("{0}d {1:00}h", aTime.Days, aTime.Hours);
        }
        if (aTime.Hours > 0)
        {
            return string.Format("{0:00}h {1:00}m", aTime.Hours, aTime.Minutes);
        }
        return string.Format("{0:00}m {1:00}s", aTime.Minutes, aTime.Seconds);
    }
}
