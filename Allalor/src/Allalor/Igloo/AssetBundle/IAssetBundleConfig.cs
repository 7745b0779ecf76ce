using UnityEngine;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Where the asset bundle system finds its bundles and how it treats them.
	/// </summary>
	public interface IAssetBundleConfig
	{
		string AssetBundlesFolder { get; }
		string ChangeLogFolder { get; set; }
		string CurrentVersionFileName { get; }
		ILogger Logger { get; }
		string ManifestName { get; }
		RuntimePlatform Platform { get; }
		EUnloadPolicy UnloadPolicy { get; }
		string UploadAddress { get; }
		bool UsePersistentData { get; }
		bool UseServer { get; }
		bool UseStreamingAssets { get; }
		string[] Variant { get; }
	}
}
