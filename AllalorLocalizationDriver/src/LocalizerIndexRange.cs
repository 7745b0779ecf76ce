namespace allalor.localization.driver
{

	using System;

	/// <summary>
	/// Range of indexes.
	/// </summary>
	public class LocalizerIndexRange
	{
		#region Properties

		public string SectionName { get; set; }

		public string Search { get; set; }

		/// <summary>
		/// If a start if found, it is set to a value of zero or more.
		/// </summary>
		public int Start { get; set; }

		public int End { get; set; }

		/// <summary>
		/// Inclusive count: a single item (Start == End) gives 1; not found gives 0.
		/// </summary>
		public int Length
		{
			get
			{
				int value = 1;

				if ( !IsFound )
				{
					value = 0;
				}
				else if ( !( End == Start ) )
				{

					value = End - Start + 1;
				}

				return value;
			}
			// Only shrinks the range; a value not below the current Length leaves it unchanged.
			set
			{
				// Negative or zero means the range is not available anymore
				if ( value <= 0 )
				{
					// Zero or less clears the range back to the constructor state.
					IsFound = false;
					Start = -1;
					End = -1;
				}
					// Anything else means the range end is reset
				else if ( value < Length )
				{
					// If it is one, its a single search
					if ( value == 1 )
					{
						End = Start;
					}
						// Otherwise, he's still a range
					else
					{
						// Keeps Start and moves End, e.g. Start 4 with Length 3 gives End 6.
						End = Start + value - 1;
					}
				}
			}
		}

		/// <summary>
		/// A flag.
		/// </summary>
		public bool IsFound { get; set; }
		#endregion Properties

		/// <summary>
		/// Constructor.
		/// </summary>
		public LocalizerIndexRange ()
		{
			Start = -1;
			End = -1;
			IsFound = false;
		}


		#region Methods

		public bool IsValid ( int listLength )
		{
			// Checks bounds only; does not check Start <= End or IsFound.
			return Start > -1 && Start < listLength && End > -1 && End < listLength;
		}
		#endregion Methods
	}
}
