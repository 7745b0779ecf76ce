/*
 * Reads an integer version from a file and then deletes the file; a missing file or unparsable
 * content gives 0.
 */
using System.IO;

namespace Allalor.Igloo.AssetBundle
{
	public static class AssetBundleVersionUtil
	{
		public static int GetVersionFromFolder(FileSystemInfo versionFile)
		{
			if (!versionFile.Exists)
			{
				return 0;
			}

			int version;
			var streamReader = File.OpenText(versionFile.FullName);
			int.TryParse(streamReader.ReadToEnd(), out version);
			streamReader.Close();

            // The file is consumed, so a second call for the same file returns 0.
            File.Delete(versionFile.FullName);

            return version;
		}
	}
}
