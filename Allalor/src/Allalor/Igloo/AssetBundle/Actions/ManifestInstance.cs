/*
 * Steps a WWW download of a manifest bundle through MoveNext and, once it arrives, loads the
 * AssetBundleManifest asset from it. The Get methods forward to that manifest, which stays null
 * until IsDone is true. Dispose frees the request.
 */
using UnityEngine;

namespace Allalor.Igloo.AssetBundle.Actions
{
	/// <summary>
	/// Downloads the manifest bundle at a URL and reads its AssetBundleManifest: the bundles of the
	/// build, their hashes and dependencies.
	/// </summary>
	internal sealed class ManifestInstance : DownloadAction
	{
		private const string MANIFEST_ASSET_NAME = "AssetBundleManifest";

		private WWW webRequest;
		private AssetBundleManifest manifest;

		public ManifestInstance(string url)
		{
			webRequest = new WWW(url);
			IsLoading = true;
		}

		/// <summary>
		/// Returns true while the request is in flight. On completion it sets either HasError or
		/// IsDone and returns false, and every later call returns false at once.
		/// </summary>
		public override bool MoveNext()
		{
			if (!base.MoveNext() || IsDone || HasError)
			{
				return false;
			}
			if (!webRequest.isDone)
			{
				return true;
			}

			IsLoading = false;
			// A network error is kept as Error, and the bundle is not read.
			if (webRequest.error != null)
			{
				HasError = true;
				Error = webRequest.error;
				return false;
			}

			UnityEngine.AssetBundle bundle = webRequest.assetBundle;
			// A bundle that is missing, or that lacks the manifest asset, is also an error, and
			// the message names the URL.
			manifest = bundle != null ? bundle.LoadAsset<AssetBundleManifest>(MANIFEST_ASSET_NAME) : null;
			if (manifest == null)
			{
				HasError = true;
				Error = "No " + MANIFEST_ASSET_NAME + " in " + webRequest.url;
				return false;
			}
			IsDone = true;
			return false;
		}

		public string[] GetAllAssetBundles()
		{
			return manifest.GetAllAssetBundles();
		}

		public string[] GetAllAssetBundlesWithVariant()
		{
			return manifest.GetAllAssetBundlesWithVariant();
		}

		public string[] GetAllDependencies(string bundleName)
		{
			return manifest.GetAllDependencies(bundleName);
		}

		public Hash128 GetAssetBundleHash(string bundleName)
		{
			return manifest.GetAssetBundleHash(bundleName);
		}

		public override void Dispose()
		{
			if (webRequest != null)
			{
				webRequest.Dispose();
				webRequest = null;
			}
			base.Dispose();
		}
	}
}
