using System.IO;
using UnityEngine;

namespace Allalor.Igloo.AssetBundle
{
	public static class Util
	{
		/// <summary>
		/// Joins path or URL parts with '/', adding one only where neither side has it, so
		/// "file://" and "/data/x" give "file:///data/x".
		/// </summary>
		public static string CombinePath(params string[] parts)
		{
			string result = string.Empty;
			foreach (string part in parts)
			{
				if (string.IsNullOrEmpty(part))
				{
					continue;
				}
				if (result.Length > 0 && !result.EndsWith("/") && !part.StartsWith("/"))
				{
					result += "/";
				}
				result += part;
			}
			return result;
		}

		public static bool FileInPersistentDataPath(string folder, string fileName)
		{
			return File.Exists(Path.Combine(Application.persistentDataPath, folder, fileName));
		}

		/// <summary>
		/// The streaming assets folder, as a URL (file:// where it is a plain path) when asked.
		/// </summary>
		public static string GetStreamingAssetsPath(bool asUrl)
		{
			string path = Application.streamingAssetsPath;
			return asUrl && !path.Contains("://") ? "file://" + path : path;
		}
	}
}
