using System;

using System.Text;

using allalor.common.utils;

namespace allalor.localization.driver.utils
{
	/// <summary>
	/// Utility class used to convert string to byte array and read back in byte array.
	/// </summary>
	public static class StringConvertion
	{
		#region Methods

		/// <summary>
		/// Converts a string to a byte array in UTF 8 format using an encoding length short on 2 bytes.
		/// </summary>
		[Obsolete ( "Use ToAmfByteArray(string) instead." )]
		public static byte[] ToAMFByteArray ( string str )
		{
			return ToAmfByteArray ( str );
		}

		/// <summary>
		/// Converts a string to a byte array in UTF 8 format using an encoding length short on 2 bytes.
		/// </summary>
		public static byte[] ToAmfByteArray ( string str )
		{
			byte[] utf8Array = Encoding.UTF8.GetBytes ( str );

			byte[] prefix = new byte[2];

			// Length of text (UInt16)
			if ( utf8Array.Length > System.Int16.MaxValue )
			{
				throw new ArgumentException ( string.Format ( "Trying to serialize a string that is '{0}' bytes long, maximum is {1}." , utf8Array.Length , System.Int16.MaxValue ) );
			}

			var textLength = (short) utf8Array.Length;
			// Big-endian length prefix, e.g. 300 bytes gives 0x01 0x2C.
			prefix[0] = (byte) ( textLength >> 8 & 0xFF );
			prefix[1] = ( (byte) ( textLength & 0xFF ) );

			return ArrayUtils.Concat ( prefix , utf8Array );
		}


		/// <summary>
		/// Translate one utf-8-2 string at specified index in the data array.
		/// </summary>
		/// <param name="data">Input array.</param>
		/// <param name="startIndex">Start index.</param>
		/// <returns>Utf string.</returns>
		[Obsolete ( "Use ReadUtf(byte[]) instead." )]
		public static string ReadUTF ( byte[] data , int startIndex = 0 )
		{
			return ReadUtf ( data , startIndex );
		}

		/// <summary>
		/// Translate one utf-8-2 string at specified index in the data array.
		/// </summary>
		/// <param name="data">Input array.</param>
		/// <param name="startIndex">Start index.</param>
		/// <returns>Utf string.</returns>
		public static string ReadUtf ( byte[] data , int startIndex = 0 )
		{
			int prefixLength = 2;
			byte[] prefixArray = new byte[prefixLength];
			// Throws if fewer than two bytes remain after startIndex.
			System.Array.Copy ( data , startIndex , prefixArray , 0 , prefixLength );

			if ( BitConverter.IsLittleEndian )
			{
				// The prefix is stored big-endian, so it is flipped on little-endian machines
				// before BitConverter reads it.
				Array.Reverse ( prefixArray );
			}

			short length = BitConverter.ToInt16 ( prefixArray , 0 );

			// length counts bytes, not characters; startIndex points at the prefix, not the text.
			return Encoding.UTF8.GetString ( data , startIndex + prefixLength , length );
		}
		#endregion Methods
	}
}
