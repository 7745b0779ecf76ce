using System;
using System.Text.RegularExpressions;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class StringExtension
    {
        private static readonly Regex WHITE_SPACE_REGEX = new Regex(@"\s+");
        
        // ================================================================================================
        // Functions adding new functionality ==============================================================
        // ================================================================================================
        public static string FormatExt(this string aSource, params object[] aArgs) => string.Format(aSource, aArgs);
        
        /// <summary>
        /// Compares two specific objects using invariant culture sensitive string comparison, ignoring case.
        /// </summary>
        /// <returns>Less than zero – This instance precedes value in the sort order, that is, this instance is less than value. -or- The current instance is a null reference, and value is not a null reference.
        /// Zero – This instance occurs in the same position in the sort order as value.
        /// Greater than zero – This instance follows value in the sort order, that is, this instance exceeds value. -or- value is a null reference.</returns>
        public static int CompareInvariantExt(this string aStringA, string aStringB)
        {
            // The ignore-case flag is true here. Either argument may be null, and null sorts
            // first.
            return String.Compare(aStringA, aStringB, true, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares substrings of two specified String objects using the specified comparison options and the invariant culture, and returns an integer that indicates their relative position in the sort order.
        /// </summary>
        public static int CompareInvariantExt(this string aStringA, int aIndexA, string aStringB, int aIndexB, int aLength)
        {
            // Unlike the overload above, this one is case-sensitive despite the shared name.
            return string.Compare(aStringA, aIndexA, aStringB, aIndexB, aLength, false, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool EqualsExt(this string aStringA, String aStringB, bool aIgnoreCase = false)
        {
            StringComparison comp = aIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            // Ordinal comparison, so two null strings count as equal and null never equals a
            // non-null string.
            return (0 == string.Compare(aStringA, aStringB, comp));
        }

        public static string RemoveSpacesExt(this string aSource)
        {
            // Removes only the U+0020 space, not tabs or newlines. Use RemoveAllWhiteSpacesExt for
            // those.
            return aSource.Replace(" ", string.Empty);
        }

        public static string RemoveAllWhiteSpacesExt(this string aSource)
        {
            return WHITE_SPACE_REGEX.Replace(aSource, string.Empty);
        }

        public static string GetInternExt(this string aSource)
        {
            // An interned string stays alive for the life of the process.
            return string.Intern(aSource);
        }

        public static bool ContainsIgnoreCaseExt(this string aSource, string aToCheck)
        {
            // Null on either side gives false instead of throwing.
            if (aSource != null && aToCheck != null)
            {
                return (0 <= aSource.IndexOf(aToCheck, StringComparison.OrdinalIgnoreCase));
            }
            return false;
        }

        public static bool ContainsExt(this string aSource, string aToCheck, StringComparison aComp)
        {
            if (aSource != null && aToCheck != null)
            {
                return (0 <= aSource.IndexOf(aToCheck, aComp));
            }
            return false;
        }
        
        public static string ToSlashExt(this string aSource)
        {
            return aSource.Replace(@"\", @"/");
        }
        
        public static string ToBackSlashExt(this string aSource)
        {
            return aSource.Replace(@"/", @"\");
        }
    }
}
