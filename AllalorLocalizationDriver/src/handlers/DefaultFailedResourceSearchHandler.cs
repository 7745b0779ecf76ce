/*
 * Handles a failed resource search by returning the lookup key itself: a guid comes back unchanged
 * and a numeric id comes back as its decimal text.
 */
using System.Globalization;

namespace allalor.localization.driver.handlers
{
    public class DefaultFailedResourceSearchHandler : FailedResourceSearchHandler
    {
        #region Overrides of FailedResourceSearchHandler
        public override string Handle ( string sectionName , string stringGuid )
        {
            return stringGuid;
        }

        public override string Handle ( string sectionName , long resourceId )
        {
            // Invariant culture gives the same digits under any locale, e.g. 1234 becomes "1234".
            return resourceId.ToString ( CultureInfo.InvariantCulture );
        }
        #endregion Overrides of FailedResourceSearchHandler
    }
}
