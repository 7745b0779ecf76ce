/*
 * Base for text substitutions: each subclass keeps a replacement value and applies it in Execute
 * to an input string, returning the rewritten string.
 */
using System;

namespace allalor.localization.driver.replacement
{
	public abstract class AbstractReplacementTag
	{
		#region Properties

		/// <summary>
		/// A replacement is the value to replace with.
		/// </summary>
		public string Replacement { get; private set; }
		#endregion Properties

		protected AbstractReplacementTag ( string replacement )
		{
			// Empty replacements are rejected along with null ones, and both throw
			// ArgumentNullException.
			if ( string.IsNullOrEmpty ( replacement ) ) throw new ArgumentNullException ( "replacement" );

			Replacement = replacement;
		}

		#region Methods

		public abstract string Execute ( string stringToReplace );
		#endregion Methods
	}
}
