namespace allalor.localization.driver
{

	using System;

	using System.Collections;
	using System.Collections.Generic;

	using System.Globalization;

	using allalor.localization.driver.messaging;
	using allalor.localization.driver.utils;

	using allalor.common.log;

	using StringConvertion = utils.StringConvertion;

	/// <summary>
	/// Class using to manipulate <see cref="LocalizationSection"/> data.
	/// </summary>
	public class StringSection : IDisposable
	{
		#region Constants

		/// <summary>
		/// Indicate that the old search is identical to the new one. 
		/// This will save this search.
		/// </summary>
		private const int SearchIdentical = 0;

		/// <summary>
		/// Indicate that the old search is similar to the new one. 
		/// This will save the old search (it returned something).
		/// </summary>
		private const int SearchSimilar = 1;

		/// <summary>
		/// Indicate that the old search is somehow different to the new one. 
		/// This will ignore the old search.
		/// </summary>
		private const int SearchDifferent = -1;
		#endregion Constants

		#region Fields

		/// <summary>
		/// Stores the last search.
		/// </summary>
		private string _lastSearch = "";

		/// <summary>
		/// Stores the last search end index.
		/// </summary>
		private int _lastSearchEnd;

		/// <summary>
		/// Stores the last search start index.
		/// </summary>
		private int _lastSearchStart;

		/// <summary>
		/// Section data.
		/// </summary>
		private LocalizationSection _section;
		#endregion Fields

		#region Properties

		/// <summary>
		/// Returns null after Dispose.
		/// </summary>
		public LocalizationSection SectionData
		{
			get
			{
				return _section;
			}
		}
		#endregion Properties

		public StringSection ( LocalizationSection section )
		{
			// The section name is lowered in place below, so a null section must be rejected
			// first.
			if ( section == null )throw new ArgumentNullException ( "section" );

			_section = section;

			// Mutates the shared section object; lookups by section name elsewhere must use
			// lower-case names to match.
			_section.sectionName = _section.sectionName.ToLower ();
		}

		#region Methods

		/// <summary>
		/// Indicates if a string corresponds to a key (GUID).
		/// </summary>
		public bool TryGetString ( string stringGuid , out string result )
		{
			// Compares against the guid text at entry [0] of each pair; sortedByGuid must be
			// ordered by ordinal guid order for the search to work.
			BinarySearchCompare compareMethod = middle =>
			{
				string guid = StringConvertion.ReadUtf ( _section.guids , _section.sortedByGuid[middle][0] );
				return string.CompareOrdinal ( stringGuid , guid );
			};

			int index = BinarySearch ( _section.sortedByGuid , compareMethod );

			if ( index != -1 )
			{
				// Entry [1] of the same pair is the byte offset of the translated string in the
				// strings buffer.
				result = StringConvertion.ReadUtf ( _section.strings , _section.sortedByGuid[index][1] );
				return true;
			}
			else
			{
				Log.Info ( "No resource with guid '{0}' found." , stringGuid );
				// On a miss the key itself is returned, so callers can still show something.
				result = stringGuid;
				return false;
			}
		}

		/// <summary>
		/// Gets the string corresponding to a resource id.
		/// </summary>
		public bool TryGetString ( long resourceId , out string result )
		{
			BinarySearchCompare compareMethod = middle =>
			{
				long id = _section.sortedByResourceId[middle][0];
				// A long difference is used so large ids cannot overflow the sign that the binary
				// search reads.
				return resourceId - id;
			};

			int index = BinarySearch ( _section.sortedByResourceId , compareMethod );

			if ( index != -1 )
			{
				// The offset is stored as long but the buffer is indexed by int; Convert.ToInt32
				// throws if it exceeds int range.
				result = StringConvertion.ReadUtf ( _section.strings , Convert.ToInt32 ( _section.sortedByResourceId[index][1] ) );
				return true;
			}
			else
			{
				Log.Info ( "No resource with id '{0}' found." , resourceId );
				// On a miss the id is returned as invariant-culture text, e.g. 42 becomes "42".
				result = resourceId.ToString ( CultureInfo.InvariantCulture );
				return false;
			}
		}

		/// <summary>
		/// Gets a LocalizerIndexRange from a start string.
		/// </summary>
		/// <param name="startString">Must starts and contain the string to search.</param>
		public LocalizerIndexRange GetStringIndexRange ( string startString )
		{
			LocalizerIndexRange indexRange = new LocalizerIndexRange ();
			indexRange.SectionName = _section.sectionName;

			// Check null or empty string
			if ( string.IsNullOrEmpty ( startString ) ) return indexRange;

			// Check bounds and lenght
			startString = startString.ToLower ();
			// Entries are byte offsets into strings, ordered by their text.
			List<int> sortedByUtf = _section.sortedByUTF;

			int start = 0;
			int end = sortedByUtf.Count - 1;


			// A search that extends the previous one, e.g. "ab" after "a", only looks inside the
			// previous result range.
			int oldSearchResult = CompareWithOldSearch ( startString );

			// Compare with last search.
			if ( oldSearchResult == SearchIdentical )
			{
				indexRange.IsFound = true;
				indexRange.Start = _lastSearchStart;
				indexRange.End = _lastSearchEnd;
				return indexRange;
			}

			// Notify to search only in the range of the found search
			if ( oldSearchResult == SearchSimilar )
			{
				// Safe to narrow: every string starting with the longer prefix also starts with
				// the shorter one.
				start = _lastSearchStart;
				end = _lastSearchEnd;
			}

			byte[] strings = _section.strings;

			BinarySearchCompare compareMethod = middle =>
			{
				string stringRead = StringConvertion.ReadUtf ( strings , sortedByUtf[middle] );

				// Each candidate is cut to the search length so "ab" matches "abc" and "abd"
				// alike, turning the lookup into a prefix match.
				int minLenght = startString.Length < stringRead.Length ? startString.Length : stringRead.Length;

				// Cut at the first string
				stringRead = stringRead.Substring ( 0 , minLenght );

				// Lower-casing after cutting keeps the comparison case-insensitive; the search was
				// lowered above.
				stringRead = stringRead.ToLower ();

				return string.CompareOrdinal ( startString , stringRead );
			};

			// First pass finds the lowest matching index, the second the highest; both bound the
			// run of matching strings.
			int minIndex = BinarySearch ( sortedByUtf , compareMethod , start , end , true );

			// Last search is kept unchanged on a miss, so the next call still compares with the
			// previous hit.
			if ( minIndex == -1 ) return indexRange;

			indexRange.Start = minIndex;
			indexRange.End = BinarySearch ( sortedByUtf , compareMethod , minIndex , sortedByUtf.Count - 1 , false );
			indexRange.IsFound = true;

			_lastSearch = startString;
			_lastSearchStart = indexRange.Start;
			_lastSearchEnd = indexRange.End;

			return indexRange;
		}

		/// <summary>
		/// Gets a serie of strings from an index range (typically a search).
		/// </summary>
		public IEnumerable<string> GetString ( LocalizerIndexRange aIndexRange )
		{
			if ( !aIndexRange.IsFound ) yield break;

			if ( !aIndexRange.IsValid ( _section.sortedByUTF.Count ) )
			{
				Log.Error ( "Invalid indices specified (start='{0}', end='{1}')." , aIndexRange.Start , aIndexRange.End );
				yield break;
			}

			// Count of items in the inclusive range, e.g. Start 3, End 5 gives 3.
			int end = aIndexRange.End - aIndexRange.Start + 1;

			byte[] strings = _section.strings;

			List<int> sortedByUtf = _section.sortedByUTF;
			int itemIndex = aIndexRange.Start;

			for ( int i = 0; i < end; i++ )
			{
				yield return StringConvertion.ReadUtf ( strings , sortedByUtf[itemIndex] );
				itemIndex++;
			}
		}

		/// <summary>
		/// Exact, case-sensitive text lookup, then a linear scan of sortedByGuid for the pair
		/// pointing at the same string offset; returns an empty string if nothing matches.
		/// </summary>
		public string GetStringGuid ( string localizedString )
		{
			string guid = string.Empty;
			List<int> sortedByUtf = _section.sortedByUTF;

			byte[] strings = _section.strings;

			BinarySearchCompare compareMethod = middle =>
			{
				string sutf = StringConvertion.ReadUtf ( strings , sortedByUtf[middle] );
				return string.CompareOrdinal ( localizedString , sutf );
			};

			int utfIndex = BinarySearch ( sortedByUtf , compareMethod );

			if ( utfIndex != -1 )
			{
				int index = sortedByUtf[utfIndex];

				foreach ( List<int> item in _section.sortedByGuid )
				{
					if ( item[1] == index )
					{
						guid = StringConvertion.ReadUtf ( _section.guids , item[0] );
						break;
					}
				}
			}
			else
			{
				Log.Info ( "Guid not found for localizedString '{0}'." , localizedString );
			}

			return guid;
		}

		/// <summary>
		/// Gets the resource id corresponding to the string at the specified index with an index range.
		/// </summary>
		/// <param name="indexRange">Range used to find the string id and the string.</param>
		/// <param name="stringIndex">Index of the string we want the index.</param>
		public long GetResourceId ( LocalizerIndexRange indexRange , int stringIndex )
		{
			long resourceId = 0;

			if ( !indexRange.IsValid ( _section.resourceIdSortedByUTF.Count ) || !indexRange.IsFound )
			{
				Log.Error ( "IndexRange is invalid." );
				return resourceId;
			}

			if ( stringIndex < 0 || stringIndex >= indexRange.Length )
			{
				Log.Error ( "String index is invalid." );
				return resourceId;
			}

			// stringIndex is relative to the range, so it is shifted by Start;
			// resourceIdSortedByUTF shares its order with sortedByUTF.
			resourceId = _section.resourceIdSortedByUTF[stringIndex + indexRange.Start];

			return resourceId;
		}

		public List <long> GetResourceIds ( LocalizerIndexRange indexRange )
		{
			List<long> resourceIds = new List<long> ();

			if ( !indexRange.IsValid ( _section.resourceIdSortedByUTF.Count ) || !indexRange.IsFound )
			{
				Log.Error ( "IndexRange is invalid." );
				return resourceIds;
			}

			// Exclusive upper bound, e.g. Start 2 and Length 3 reads indices 2, 3 and 4.
			int end = indexRange.Start + indexRange.Length;

			for ( int i = indexRange.Start; i < end; i++ )
			{
				resourceIds.Add ( _section.resourceIdSortedByUTF[i] );
			}

			return resourceIds;
		}

		internal List<string> GetStrings ()
		{
			List<string> keys = new List<string> ();

			List<int> sortedByUtf = _section.sortedByUTF;

			int length = sortedByUtf.Count;

			for ( int i = 0 ; i < length ; i++ )
			{
				keys.Add ( StringConvertion.ReadUtf ( _section.strings , sortedByUtf[i] ) );
			}

			return keys;
		}

		protected int CompareWithOldSearch ( string search )
		{
			int result = SearchDifferent;

			// No previous search yet, so nothing can be reused.
			if ( _lastSearch == "" ) return result;

			int newSearchLength = search.Length;
			int oldSearchLength = _lastSearch.Length;

			// If old search is longer than the new one, ignore the old search
			if ( oldSearchLength > newSearchLength ) return result;

			string startOfNewSearch = search.Substring ( 0 , oldSearchLength );

			int compare = string.CompareOrdinal ( _lastSearch , startOfNewSearch );

			// If the strings are the same, we got 2 search case
			if ( compare == 0 )
			{
				// - The strings have the same size : the old search matches
				if ( oldSearchLength == newSearchLength )
				{
					result = SearchIdentical;
				}
					// - The strings are differents : we must search in the old search indices
				else
				{
					result = SearchSimilar;
				}
			}

			// In all other cases, we ignore the old one.
			return result;
		}

		/// <summary>
		/// Function used to compare one data in the list to the reference data.
		/// </summary>
		/// <param name="middle">Middle index of the current search.</param>
		protected delegate long BinarySearchCompare ( int middle );

		/// <summary>
		/// Searchs a data in a sorted list using binary search.
		/// </summary>
		/// <returns>-1 if nothing was found.</returns>
		protected int BinarySearch ( IList list , BinarySearchCompare compareMethod )
		{
			//Range of all the string

			int start = 0;
			int end = list.Count - 1;
			while ( start <= end )
			{
				// A positive result means the key sorts after the middle item, so the search moves
				// up.
				int middle = ( start + end) / 2;

				long result = compareMethod ( middle );

				if ( result == 0 )
				{
					// Result is "equal", we're done.
					return middle;
				}
				if ( result > 0 )
				{
					//Search in the top of the list
					start = middle + 1;
				}
				else if ( result < 0 )
				{
					//Search in the bottom of the list
					end = middle - 1;
				}
			}
			return -1;
		}

		/// <summary>
		/// Searchs a data in a sorted list using binary search.
		/// </summary>
		/// <param name="list">List to search in.</param>
		/// <param name="compareMethod">Method used to compare the data from the list to the reference.</param>
		/// <param name="start">Index to start the search in.</param>
		/// <param name="end">Index to end the search in.</param>
		/// <param name="findFirst">Indicates if we should find the first index in results.</param>
		protected int BinarySearch ( IList list , BinarySearchCompare compareMethod , int start , int end , bool findFirst )
		{
			// Stays -1 if no index compares equal in [start, end].
			int found = -1;
			int middle;

			while ( start <= end )
			{
				// On a match the loop keeps narrowing towards the requested side, keeping the
				// latest match in found.
				middle = ( start + end) / 2;

				long result = compareMethod ( middle );

				if ( result == 0 )
				{
					// Result is "equal", we're done.
					// Just make sure if we go for the first or last item
					if ( findFirst )
					{
						// Find first : reduce max to result
						end = middle - 1;
					}
					else
					{
						// Find last : reduce min to result
						start = middle + 1;
					}

					// If the current search is the same as the last search, we break
					if ( middle == found )
					{
						// The same index matched twice, so the range cannot narrow further.
						break;
					}

					found = middle;
				}
				else if ( result > 0 )
				{
					//Search in the top of the list
					start = middle + 1;
				}
				else if ( result < 0 )
				{
					//Search in the bottom of the list
					end = middle - 1;
				}
			}

			return found;
		}
		#endregion Methods

		#region Interface Implementations

		public void Dispose ()
		{
			// Later calls on this instance then throw, since every method reads _section.
			_section = null;
		}
		#endregion Interface Implementations

		#region Framework Overrides
		public override int GetHashCode ()
		{
			// Throws once disposed because SectionData is null.
			return SectionData.GetHashCode ();
		}
		#endregion Framework Overrides
	}
}
