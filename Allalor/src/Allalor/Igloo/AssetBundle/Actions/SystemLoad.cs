/*
 * Finds and loads the asset bundle manifest, trying streaming assets first, then persistent data,
 * then the server. It then builds the lookup tables that map each manifest bundle name to its base
 * name, its variant and an AssetBundleInstance. Load is a coroutine that yields on the manifest
 * and on file-existence checks. Only after every bundle is registered does it pass itself to the
 * onComplete callback, which copies the dictionaries out before Dispose drops them. Each bundle's
 * URL follows the same source priority, with the server URL as the last resort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Allalor.Igloo.AssetBundle.Actions
{
	internal sealed class SystemLoad : IDisposable
	{
		private readonly string baseDownloadingUrl;
		private readonly string baseFolder;
		private readonly bool checkServer;
		private readonly bool checkPersistentDataPath;
		private readonly bool checkStreamingAsset;
		private readonly string manifestName;
		private readonly string platform;
		private readonly string env;
		private readonly EUnloadPolicy unloadPolicy;

		private Func<string, Hash128, EUnloadPolicy, string[], AssetBundleInstance> assetbundleInstanceFactory;
		private ManifestInstance manifest;
		private Action<SystemLoad> onComplete;

		public SystemLoad(IAssetBundleConfig config, Action<SystemLoad> onComplete, Func<string, Hash128, EUnloadPolicy, string[], AssetBundleInstance> assetbundleInstanceFactory)
		{
			this.onComplete = onComplete;
			this.assetbundleInstanceFactory = assetbundleInstanceFactory;
			// The download URL comes from the static AssetBundleConfig.Instance, not from the
			// config argument, so AssetBundleConfig.LoadAsync must have set Instance before this
			// constructor runs.
			this.baseDownloadingUrl = AssetBundleConfig.Instance.DownloadUrl;
			this.baseFolder = config.AssetBundlesFolder;
			this.platform = PlatformUtil.GetPlatformForAssetBundles(config.Platform);
			// The manifest file name carries the latest bundle version as a suffix, e.g.
			// ManifestName "Bundles" with version 7 gives "Bundles7".
			this.manifestName = config.ManifestName + TemplateConfig.VersionsConfig().LatestAssetBundleVersion;
			this.checkServer = config.UseServer;
			this.checkStreamingAsset = config.UseStreamingAssets;
			this.checkPersistentDataPath = config.UsePersistentData;
			this.unloadPolicy = config.UnloadPolicy;

			BundleInstanceByBundleName = new Dictionary<string, AssetBundleInstance>();
			BundleByVariant = new Dictionary<string, List<BundleName>>();
			BundleNameMap = new Dictionary<string, string>();
			BundleNameFromFullName = new Dictionary<string, BundleName>();
			BundleNameFromBaseName = new Dictionary<string, BundleName>();
		}

		public Dictionary<string, List<BundleName>> BundleByVariant { get; private set; }
		public Dictionary<string, AssetBundleInstance> BundleInstanceByBundleName { get; private set; }
		public Dictionary<string, BundleName> BundleNameFromBaseName { get; private set; }
		public Dictionary<string, BundleName> BundleNameFromFullName { get; private set; }
		public Dictionary<string, string> BundleNameMap { get; private set; }

		public void Dispose()
		{
			BundleInstanceByBundleName = null;
			BundleByVariant = null;
			BundleNameMap = null;
			BundleNameFromFullName = null;
			BundleNameFromBaseName = null;

			assetbundleInstanceFactory = null;
			onComplete = null;
		}

		public IEnumerator Load()
		{
			manifest = null;

			// Streaming assets has priority
			if (checkStreamingAsset)
			{
				var url = StreamingAssetRelative(manifestName);
				manifest = new ManifestInstance(url);
				// A streaming-assets manifest is awaited here so that a failed read can fall
				// through to the other sources; manifests from the later sources are only awaited
				// further down.
				yield return manifest;
				if (manifest.HasError)
				{
					manifest = null;
				}
			}

			// The persistent path is used only when the file already exists there, so a missing
			// local copy falls through to the server.
			if (manifest == null && checkPersistentDataPath && Util.FileInPersistentDataPath(baseFolder, manifestName))
			{
				var url = PersistentDataPathRelative(manifestName);
				manifest = new ManifestInstance(url);
			}

			if (manifest == null && checkServer)
			{
				var url = UrlRelative(manifestName);
				manifest = new ManifestInstance(url);
			}

			if (manifest == null)
			{
				// Reached when no enabled source produced a manifest; onComplete is then never
				// called.
				throw new Exception("no manifest");
			}

			yield return manifest;
			if (manifest.HasError)
			{
				throw new Exception(string.Format("Error while loading the assetbundle manifest --> {0}", manifest.Error));
			}

			var bundleNames = manifest.GetAllAssetBundles();

			var bundleWithVariant = manifest.GetAllAssetBundlesWithVariant();

			foreach (var bundleName in bundleNames)
			{
				// The hash is stripped by replacing "_" + hash in the text, e.g. "ui_3fa2" with
				// hash "3fa2" gives base name "ui".
				var hash = manifest.GetAssetBundleHash(bundleName);

				// Remove the hash from the bundle name
				var baseName = bundleName.Replace("_" + hash, string.Empty);

				BundleName name;
				// For a variant bundle, the variant is the text after the last dot of the base
				// name, e.g. "ui.hd" gives variant "hd" and base name "ui".
				if (Array.IndexOf(bundleWithVariant, bundleName) != -1)
				{
					var tab = baseName.Split('.');
					var variant = tab[tab.Length - 1];
					// Remove the variant from the bundle name
					baseName = baseName.Replace("." + variant, string.Empty);

					name = new BundleName(bundleName, baseName);

					List<BundleName> variantList;
					// Only the bundle that first introduces a variant sets a default BundleNameMap
					// entry; AssetBundleSystem.AddVariant later points base names at the
					// configured variants.
					if (!BundleByVariant.TryGetValue(variant, out variantList))
					{
						variantList = new List<BundleName>();
						BundleByVariant.Add(variant, variantList);

						BundleNameMap[baseName] = bundleName;
					}

					variantList.Add(name);
				}
				else
				{
					name = new BundleName(bundleName, baseName);
					// Add throws on a repeated base name among plain bundles, while variant
					// bundles share one base name and write through the indexer.
					BundleNameMap.Add(baseName, bundleName);
				}

				// BundleNameFromBaseName keeps the last BundleName seen for a base name; the
				// full-name table uses Add, so a repeated full name throws.
				BundleNameFromBaseName[baseName] = name;
				BundleNameFromFullName.Add(bundleName, name);

				string url = null;

				// Each bundle's location is probed in the same order as the manifest: a
				// streaming-assets copy must exist, checked with a yielded WwwFile, and a
				// persistent copy must be on disk.
				if (checkStreamingAsset)
				{
					url = StreamingAssetRelative(bundleName);
					var wwwFile = new WwwFile(url);
					yield return wwwFile;
					if (!wwwFile.Exists)
					{
						url = null;
					}
					wwwFile.Dispose();
				}

				if (string.IsNullOrEmpty(url) && checkPersistentDataPath && Util.FileInPersistentDataPath(baseFolder, bundleName))
				{
					url = PersistentDataPathRelative(bundleName);
				}

				// The server URL is the fallback whenever neither local source yielded a URL,
				// whether or not checkServer is set.
				if (string.IsNullOrEmpty(url))
				{
					url = UrlRelative(bundleName);
				}

				string tempName = bundleName;

				// The factory receives dependency full names rather than instances, because the
				// other bundles may not be registered yet.
				BundleInstanceByBundleName.Add(bundleName, assetbundleInstanceFactory(url, hash, unloadPolicy, manifest.GetAllDependencies(tempName)));
			}

			// Called only after all bundles are registered; any exception above skips it and
			// leaves AssetBundleSystem uninitialized.
			onComplete(this);
		}

		private string StreamingAssetRelative(string bundleName)
		{
			return Util.CombinePath(Util.GetStreamingAssetsPath(true), baseFolder, bundleName);
		}

		private string PersistentDataPathRelative(string bundleName)
		{
			return Util.CombinePath("file://", Application.persistentDataPath, baseFolder, bundleName);
		}

		private string UrlRelative(string bundleName)
		{
            var env = AssetBundleConfig.Instance.EnvFolder;

            // Builds base URL / "v" + version + folder / env / platform / name, with the version
            // joined directly to baseFolder, e.g. version 7 and folder "Bundles" give the segment
            // "v7Bundles".
            return Util.CombinePath(baseDownloadingUrl, "v" + TemplateConfig.VersionsConfig().LatestAssetBundleVersion + baseFolder, env, platform, bundleName);
		}
	}
}
