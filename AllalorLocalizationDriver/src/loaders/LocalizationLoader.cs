using System;
using System.Collections.Generic;

using System.Linq;

using allalor.localization.driver.messaging;

using Ionic.Zlib;

using Snowstorm.Serialization.Amf;

namespace allalor.localization.driver.loaders
{
	using common.log;

	public abstract class LocalizationLoader
	{
		#region Methods

		/// <summary>
		/// Loads the file with the specified name (or path).
		/// </summary>
		/// <param name="driver">Instance of target driver.</param>
		/// <param name="sectionOrFileName">Path of the file to load.</param>
		/// <param name="onSectionLoaded">Method to execute when one localization section is read.</param>
		/// <param name="onLoadComplete">Method to execute when the loading is done.</param>
		protected abstract void Load ( LocalizationDriver driver , string sectionOrFileName , Action<LocalizationSection> onSectionLoaded , Action<bool> onLoadComplete );

		/// <summary>
		/// Loads the file with the specified name (or path).
		/// </summary>
		/// <param name="driver">Instance of target driver.</param>
		/// <param name="sectionOrFileName">Path of the file to load.</param>
		/// <param name="onLoadComplete">Method to execute when the loading is done.</param>
		internal void StartLoad(LocalizationDriver driver, string sectionOrFileName, Action<bool> onLoadComplete)
		{
			// Each loaded section goes straight into the driver before onLoadComplete runs.
			Load(driver, sectionOrFileName, driver.AddSection, onLoadComplete);
		}

		protected virtual string BuildPath ( LocalizationDriver loadingDriver , string sectionOrFileName )
		{
			string culture = loadingDriver.Language;
			string baseDirectory = loadingDriver.Config.BaseResourcePath;

			// Without a base directory the path starts at the culture, e.g. "fr/menu".
			if ( string.IsNullOrEmpty ( baseDirectory ) ) return string.Format ( "{0}/{1}" , culture , sectionOrFileName );

			return string.Format ( "{0}/{1}/{2}" , baseDirectory , culture , sectionOrFileName );
		}

		protected virtual IEnumerable<LocalizationSection> DeserializeLocalizationFile ( byte[] fileContent )
		{
            // Files are zlib-compressed AMF; a non-zlib buffer throws here.
            byte[] uncompressed = ZlibStream.UncompressBuffer(fileContent);
			object result = AmfUtils.Deserialize ( uncompressed );

			List<Object> results = result as List<Object>;

			// A file holds either a list of sections or one section; a single object of another
			// type yields one null entry.
			return results != null ?
				results.Cast<LocalizationSection> () :
				new[] { result as LocalizationSection };
		}
		#endregion Methods
	}
}
