using System;
using UnityEngine;

namespace Allalor.Igloo.AssetBundle.Security
{
	/// <summary>
	/// Reads and writes the encrypted asset bundle config. The cipher is not part of this build:
	/// no file can be read or written through it, so the config load fails and the game starts
	/// without asset bundles.
	/// </summary>
	public class SecureFileHelper
	{
		private readonly int version;

		public SecureFileHelper(byte[] key, int version)
		{
			this.version = version;
		}

		/// <summary>
		/// Reports that the content cannot be read and gives an empty text.
		/// </summary>
		public string ReadBytes(byte[] content)
		{
			Debug.LogError("SecureFileHelper :: the encrypted file (format " + version + ") cannot be read: this build holds no decoder");
			return string.Empty;
		}

		public void WriteFile(string path, byte[] content)
		{
			throw new InvalidOperationException("SecureFileHelper :: " + path + " cannot be written: this build holds no encoder");
		}
	}
}
