/*
 * Entry points of the asset bundle system: an Initialize coroutine with a completion flag, and
 * requests by bundle name for assets, asset lists, scenes and preloaded bundles. Each request
 * returns a handle that exposes Release.
 */
using System.Collections;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundle.Actions;

namespace Allalor.Igloo.AssetBundle
{
	public interface IAssetBundleSystem
	{
		bool InitializationComplete { get; }
		IEnumerator Initialize();
		void Update();
		void AddVariant(string variantName);
		long GetDownloadSize(IEnumerable<string> bundleNames);
		ILoadAsset<T> LoadAsset<T>(string bundleName, string assetName, bool async) where T : UnityEngine.Object;
		IAssetList LoadAssetList(IEnumerable<IBundleAndAssetName> assets);
		IAssetList LoadAssetList(IEnumerable<IBundleAndAssetName> assets, bool async);
		ILoadScene LoadScene(string bundleName, string sceneName, bool isAdditive);
		IAssetBundle PreloadAssetBundle(string bundleName);
		IPreloadBundleList PreloadAssetBundleList(IEnumerable<string> bundleNames);
	}
}
