/*
 * Replaces every literal occurrence of a tag string in the input with the fixed replacement text
 * kept by the base class.
 */
using System;

namespace allalor.localization.driver.replacement
{
	public class StringReplacementTag : AbstractReplacementTag
	{
		#region Properties

		/// <summary>
		/// String to search for.
		/// </summary>
		public string TagToReplace { get; private set; }
		#endregion Properties

		public StringReplacementTag ( string tagToReplace , string replacement ) : base ( replacement )
		{
			TagToReplace = tagToReplace;
		}

		#region Overrides of AbstractReplacementTag

		public override string Execute ( string stringToReplace )
		{
			// String.Replace matches ordinally and returns the input unchanged when the tag is
			// absent, e.g. "Hi {name}" with tag "{name}" and replacement "Bob" gives "Hi Bob".
			return stringToReplace.Replace ( TagToReplace , Replacement );
		}
		#endregion Overrides of AbstractReplacementTag
	}
}
