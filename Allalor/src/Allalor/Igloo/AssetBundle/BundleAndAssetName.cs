/*
 * Serializable pair of bundle name and asset name; the public fields let Unity serialization fill
 * it, and the read-only properties satisfy IBundleAndAssetName.
 */
using System;

namespace Allalor.Igloo.AssetBundle
{
	[Serializable]
	public class BundleAndAssetName : IBundleAndAssetName
	{
		public string bundleName;
		public string assetName;

		public string AssetName
		{ 
			get
			{
				return assetName;
			}
		}
		public string BundleName
		{
			get
			{
				return bundleName;
			}
		}

		public BundleAndAssetName(string bundleName, string assetName)
		{
			this.bundleName = bundleName;
			this.assetName = assetName;
		}
	}
}
