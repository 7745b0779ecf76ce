namespace allalor.localization.driver.configuration
{
	public class LocalizationDriverConfiguration
	{
		#region Properties

		/// <summary>
		/// Default configuration.
		/// </summary>
		public static readonly LocalizationDriverConfiguration Default = new LocalizationDriverConfiguration ();

		/// <summary>
		/// Public mutable fields on a shared Default instance; changing them affects every user of
		/// Default.
		/// </summary>
		public bool SingleFileMode = false;

		/// <summary>
		/// Where to find the base directory for localization ressources.
		/// </summary>
		public string BaseResourcePath = "Localization";
		#endregion Properties

		/// <summary>
		/// Protected so that outside code uses Default or a subclass.
		/// </summary>
		protected LocalizationDriverConfiguration () { }
	}
}
