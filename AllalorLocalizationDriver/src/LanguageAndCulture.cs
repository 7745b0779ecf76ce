/*
 * Pairs a non-empty language string with a non-null CultureInfo, set only at construction, so
 * instances compare equal (via ==, != or Equals) whenever both parts match.
 */
namespace allalor.localization.driver
{
    using System;
    using System.Globalization;
    
    public class LanguageAndCulture
    {
        public string Language { get; private set; }

        public CultureInfo CultureInfo { get; private set; }

        public LanguageAndCulture(string language, CultureInfo cultureInfo)
        {
            // Null and empty both throw ArgumentNullException, so the equality and hash members
            // below can dereference both properties without checks.
            if (string.IsNullOrEmpty(language)) {
                throw new ArgumentNullException("language");
            }
            
            if (cultureInfo == null) {
                throw new ArgumentNullException("cultureInfo");
            }

            Language = language;
            CultureInfo = cultureInfo;
        }

        #region Equality
        
        public static bool operator ==(LanguageAndCulture first, LanguageAndCulture second)
        {
            if (ReferenceEquals(first, second)) {
                return true;
            }

            // Casting to object avoids recursing into this operator; a single null side means
            // unequal, since both-null returned above.
            if ((object)first == null || (object)second == null) {
                return false;
            }

            // Language uses ordinal string comparison, so "en" and "EN" differ.
            return first.Language == second.Language && first.CultureInfo.Equals(second.CultureInfo);
        }

        public static bool operator !=(LanguageAndCulture first, LanguageAndCulture second)
        {
            return !(first == second);
        }

        public override bool Equals(object obj)
        {
            var other = obj as LanguageAndCulture;
            if ((object)other == null) {
                return false;
            }

            return this == other;
        }

        /// <summary>
        /// Delegates to the operator, so a null argument yields false.
        /// </summary>
        public bool Equals(LanguageAndCulture other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            // XOR over exactly the two compared parts keeps equal instances hashing equal.
            return Language.GetHashCode() ^ CultureInfo.GetHashCode();
        }

        #endregion

        #region Debug
        
        public override string ToString()
        {
            return string.Format("[LanguageAndCulture Language='{0}', CultureInfo='{1}']", Language, CultureInfo);
        }

        #endregion
    }
}
