namespace allalor.localization.driver.loaders
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Loader reading localization files from Unity resources.
	/// </summary>
	public class UnityResourcesLocalizationLoader : LocalizationLoader
	{
		#region Overrides of LocalizationLoader

		/// <summary>
		/// Loads the file with the specified name (or path).
		/// </summary>
		/// <param name="driver">Instance of target driver.</param>
		/// <param name="sectionOrFileName">Path of the file to load.</param>
		/// <param name="onSectionLoaded">Method to execute when one localization section is read.</param>
		/// <param name="onLoadComplete">Method to execute when the loading is done.</param>
		protected override void Load ( LocalizationDriver driver , string sectionOrFileName , Action<messaging.LocalizationSection> onSectionLoaded , Action<bool> onLoadComplete )
		{
			string path = BuildPath ( driver , sectionOrFileName );

			bool success = false;

			try
			{
				// Resources.Load takes the path without a file extension.
				TextAsset file = Resources.Load<TextAsset>( path );

				if ( file == null )
				{
					common.log.Log.Error ( "File not found at path '{0}'." , path );
				}
				else
				{
					foreach ( var section in DeserializeLocalizationFile ( file.bytes ) )
					{
						// A throw here leaves earlier sections already added while success stays
						// false.
						onSectionLoaded ( section );
					}

					success = true;
				}
			}
			catch ( Exception exception )
			{
				common.log.Log.Error ( "Caught exception when loading localization section '{0}' with path '{1}' : \n\t{2}" , sectionOrFileName , path , exception );
			}
			finally
			{
				// Always called exactly once, with false for a missing file or any exception.
				onLoadComplete ( success );
			}
		}
		#endregion Overrides of LocalizationLoader
	}
}
