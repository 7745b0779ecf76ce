/*
 * Replaces every match of a regular expression in the input with the fixed replacement text kept
 * by the base class.
 */
namespace allalor.localization.driver.replacement
{
	using System;

	using System.Text.RegularExpressions;

	public class RegExpReplacementTag : AbstractReplacementTag
	{
		#region Properties

		/// <summary>
		/// Regular expression to search for.
		/// </summary>
		public Regex TagToReplace { get; private set; }
		#endregion Properties

		public RegExpReplacementTag ( Regex tagToReplace , string replacement ) : base ( replacement )
		{
			TagToReplace = tagToReplace;
		}

		#region Overrides of AbstractReplacementTag

		public override string Execute ( string stringToReplace )
		{
			// Regex.Replace reads $ sequences in Replacement as substitutions, e.g. $1 inserts the
			// first capture group of each match.
			return TagToReplace.Replace ( stringToReplace , Replacement );
		}
		#endregion Overrides of AbstractReplacementTag
	}
}
