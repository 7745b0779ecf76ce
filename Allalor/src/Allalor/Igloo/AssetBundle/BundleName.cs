/*
 * Pairs a bundle's full manifest name with its base name stripped of hash and variant.
 */
namespace Allalor.Igloo.AssetBundle
{
	internal sealed class BundleName
	{
		public BundleName(string fullName, string baseName)
		{
			FullName = fullName;
			BaseName = baseName;
		}

		public string BaseName { get; private set; }
		public string FullName { get; private set; }
	}
}
