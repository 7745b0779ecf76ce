using System;
using System.Collections.Generic;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// The server's changelog from one bundle version to the latest (read with JsonUtility): the
	/// app version the bundles need, the bundles to delete, update and add, and the download sizes.
	/// </summary>
	[Serializable]
	public class VersionChangeLog
	{
		public string mAppVersion;
		public int mLatestAssetBundlesVerion;
		public List<string> mToDelete = new List<string>();
		public List<string> mToUpdate = new List<string>();
		public List<string> mNewBundles = new List<string>();
		public long mManifestSize;
		public long mUpdateSize;
		public long mNewBundlesSize;
	}
}
