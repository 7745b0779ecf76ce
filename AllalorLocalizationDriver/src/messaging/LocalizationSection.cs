namespace allalor.localization.driver.messaging
{
	using System.Collections.Generic;

	using allalor.common.typeregistry;

	/// <summary>
	/// Localization section data container class.
	/// </summary>
	[RemoteClass ( alias = "com.garrarel.snowstorm.core.resource.amf.LocalizationSection" )]
	public class LocalizationSection
	{
		/// <summary>
		/// Lowered in place when a StringSection wraps this object.
		/// </summary>
		public string sectionName;
		
		/// <summary>
		/// Both sorted lists assume ordinal byte order of the text; resourceIdSortedByUTF lines up
		/// one-to-one with sortedByUTF.
		/// </summary>
		public string cultureCode;

		/// <summary>
		/// Localized strings indices sorted by utf 8 char code value.
		/// </summary>
		public List<int> sortedByUTF;

		/// <summary>
		/// Resource ids indices sorted by utf 8 char code value.
		/// </summary>
		public List<long> resourceIdSortedByUTF;

		/// <summary>
		/// Indices for guid data in the guids section index 0, and for strings sections in index 1.
		/// </summary>
		public List<List<int>> sortedByGuid;

		/// <summary>
		/// Indices for guid data in the resource ids section index 0, and for strings sections in index 1.
		/// </summary>
		public List<List<long>> sortedByResourceId;

		/// <summary>
		/// Contains the data for guids.
		/// </summary>
		public byte[] guids;

		/// <summary>
		/// Contains the data for strings.
		/// </summary>
		public byte[] strings;
	}
}
