namespace allalor.localization.driver.handlers
{
    /// <summary>
    /// Abstract class allowing the developpper to define a default way to handle a failed resource search.
    /// </summary>
    public abstract class FailedResourceSearchHandler
    {
        #region Methods

        /// <summary>
        /// Returns the text to show when no string is found for the key in the named section.
        /// </summary>
        public abstract string Handle(string sectionName , string stringGuid );

        public abstract string Handle(string sectionName , long resourceId );
        #endregion Methods
    }
}
