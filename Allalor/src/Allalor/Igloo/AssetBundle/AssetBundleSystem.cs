/*
 * Front end for asset bundles. Initialize runs SystemLoad, whose callback adopts its name tables,
 * applies the configured variants and sets InitializationComplete; the other methods need those
 * tables. A bundle request maps a base name through bundleNameMap to the current variant's full
 * name and its AssetBundleInstance, then takes a reference on it. Newly started bundles and their
 * dependencies are queued on an AsyncOperationEngine, which advances only when Update is called.
 * Asset loaders are cached by asset name and removed through their release callback.
 */
using System.Collections;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundle.Actions;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Net;
using System;
using System.Linq;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Use this system in order to download assetBundleManifest and asserBundle
	/// </summary>
	public class AssetBundleSystem : IAssetBundleSystem
	{
		private readonly IAssetBundleConfig config;
		/// <summary>
		/// Keyed by asset name alone, so a second request for the same asset name reuses the first
		/// loader whatever bundle is named.
		/// </summary>
		private readonly Dictionary<string, AssetLoader> assetLoaderByName;
		private readonly AsyncOperationEngine operationEngine;
		private readonly string[] variants;
		private Dictionary<string, List<BundleName>> bundleByVariant;
		private Dictionary<string, AssetBundleInstance> bundleInstanceByBundleName;
		private Dictionary<string, BundleName> bundleNameFromBaseName;
		private Dictionary<string, BundleName> bundleNameFromFullName;
		private Dictionary<string, string> bundleNameMap;

		public AssetBundleSystem(IAssetBundleConfig config)
		{
			this.config = config;
			// Logger is static, so the logger of the most recently constructed system serves every
			// static log call.
			Logger = config.Logger;
			variants = config.Variant;
			assetLoaderByName = new Dictionary<string, AssetLoader>();
			operationEngine = new AsyncOperationEngine();
		}

		private static ILogger Logger { get; set; }
		internal static void Log(string message, Object obj = null)
		{
			if (Logger != null)
			{
				Logger.Log("AssetBundleManager", message, obj);
			}
		}
		internal static void LogWarning(string message, UnityEngine.Object obj = null)
		{
			if (Logger != null)
			{
				Logger.LogWarning("AssetBundleManager", message, obj);
			}
		}

		internal static void LogError(string message, UnityEngine.Object obj = null)
		{
			if (Logger != null)
			{
				Logger.LogError("AssetBundleManager", message, obj);
			}
		}

		/// <summary>
		/// Points each base name used by the variant at that variant's full name, e.g. "ui" moves
		/// from "ui.sd" to "ui.hd", so later GetBundle calls return the new instance;
		/// bundleByVariant is null until initialization completes.
		/// </summary>
		public void AddVariant(string variantName)
		{
			List<BundleName> bundles;
			if (!bundleByVariant.TryGetValue(variantName, out bundles))
			{
				Debug.LogWarning(string.Format("Variant'{0}' is not used by any bundles from the loaded manifest", variantName));
			}
			else
			{
				foreach (BundleName bundle in bundles)
				{
					bundleNameMap[bundle.BaseName] = bundle.FullName;
				}
			}
		}
		

		 
		public bool InitializationComplete { get; private set; }

		/// <summary>
		/// Load the asset bundle manifest. Required to allow the use of the systems
		/// </summary>
		public IEnumerator Initialize()
		{
			var systemLoad = new SystemLoad(config, OnLoadComplete, AssetBundleInstanceFactory);
			// The returned enumerator must be driven to completion, because the tables are set
			// only through OnLoadComplete at its end.
			return systemLoad.Load();
		}

		public ILoadAsset<T> LoadAsset<T>(string bundleName, string assetName, bool async) where T : UnityEngine.Object
		{
			AssetLoader assetLoader;

			if (assetLoaderByName.TryGetValue(assetName, out assetLoader))
			{
				// A cached loader created async cannot be handed out synchronously until it
				// reports CanLoadSync.
				if (async == false && !assetLoader.CanLoadSync)
				{
					throw new Exception(string.Format("Cannot synchronously request asset [{0}]. It was requested async and is not fully loaded yet.", assetName));
				}
				return assetLoader.GetHandle<T>();
			}

			// GetBundleNameFromBasename throws KeyNotFoundException for an unknown base name.
			var bundle = GetBundle(GetBundleNameFromBasename(bundleName));
			LoadBundleAndDependencies(bundle);

			// The release callback removes the cache entry, so a later request creates a fresh
			// loader.
			assetLoader = new AssetLoader(bundle, assetName, () => { ReleaseAssetLoader(assetName); }, async);
			assetLoaderByName.Add(assetName, assetLoader);
			// Only async loaders are queued on the engine.
			if (async)
			{
				operationEngine.Add(assetLoader);
			}

			return assetLoader.GetHandle<T>();
		}

		public IAssetList LoadAssetList(IEnumerable<IBundleAndAssetName> assets)
		{
			return LoadAssetList(assets, true);
		}

		public IAssetList LoadAssetList(IEnumerable<IBundleAndAssetName> assets, bool async)
		{
			var handles = new List<ILoadAsset<Object>>();

			foreach (var bundleAndAssetName in assets)
			{
				// Each entry goes through LoadAsset, so cache hits and the sync check apply to
				// each asset separately.
				var assetHandle = LoadAsset<Object>(bundleAndAssetName.BundleName, bundleAndAssetName.AssetName, async);
				handles.Add(assetHandle);
			}

			return new LoadAssetList(handles);
		}

		public ILoadScene LoadScene(string bundleName, string sceneName, bool isAdditive)
		{
			var bundle = GetBundle(GetBundleNameFromBasename(bundleName));
			LoadBundleAndDependencies(bundle);

			var loadScene = new LoadScene(bundle, sceneName, isAdditive
				? UnityEngine.SceneManagement.LoadSceneMode.Additive
				: UnityEngine.SceneManagement.LoadSceneMode.Single);

			return loadScene.Load();
		}

		public IAssetBundle PreloadAssetBundle(string bundleName)
		{
			var bundle = GetBundle(GetBundleNameFromBasename(bundleName));
			LoadBundleAndDependencies(bundle);

			var assetBundle = new ManualAssetBundleLoad(bundle);

			return assetBundle;
		}

		public IPreloadBundleList PreloadAssetBundleList(IEnumerable<string> bundleNames)
		{
			var instances = new List<IAssetBundle>();

			foreach (var bundleName in bundleNames)
			{
				var bundle = GetBundle(GetBundleNameFromBasename(bundleName));
				LoadBundleAndDependencies(bundle);
				instances.Add(new ManualAssetBundleLoad(bundle));
			}

			return new ManualAssetBundleListLoad(instances);
		}

		public void UnloadAssetBundle(string bundleName)
		{
			var bundle = GetBundle(GetBundleNameFromBasename(bundleName));
			// Drops one reference; the bundle is released only when its count reaches zero and it
			// is not kept active.
			bundle.Unload();
		}

		/// <summary>
		/// Sums Content-Length from a blocking HEAD request per bundle, each addressed as
		/// UploadAddress/AssetBundlesFolder/platform/full name; e.g. responses of 1000 and 2500
		/// give 3500. A missing or unparsable header adds nothing, while a failed request throws
		/// from GetResponse.
		/// </summary>
		public long GetDownloadSize(IEnumerable<string> bundleNames)
		{
			long sizeInByte = 0;
			var platform = PlatformUtil.GetPlatformForAssetBundles(config.Platform);

			Func<string, string> getDownloadAddress = (x) =>
			{
				return Util.CombinePath(config.UploadAddress, config.AssetBundlesFolder, platform, x);
			};

            foreach ( var bundleName in bundleNames )
            {
				// The full name comes from the base-name table, not from bundleNameMap, so
				// AddVariant does not redirect it.
				var bundleFullName = GetBundleNameFromBasename(bundleName).FullName;
                var downloadAddress = getDownloadAddress(bundleFullName);
				var req = WebRequest.Create(downloadAddress);
				req.Method = "HEAD";
				using(var resp = req.GetResponse())
				{
					long i;
					if ( long.TryParse(resp.Headers.Get("Content-Length"), out i) )
					{
						sizeInByte += i;
					}
				}
			}

			return sizeInByte;
		}

		public void Update()
		{
			// Queued bundle and asset loads progress only when this is called.
			operationEngine.Update();
		}

		private void OnLoadComplete(SystemLoad systemLoad)
		{
			// The dictionaries are taken by reference before systemLoad.Dispose nulls its own
			// properties, so they remain available here.
			bundleInstanceByBundleName = systemLoad.BundleInstanceByBundleName;
			bundleByVariant = systemLoad.BundleByVariant;
			bundleNameMap = systemLoad.BundleNameMap;
			bundleNameFromFullName = systemLoad.BundleNameFromFullName;
			bundleNameFromBaseName = systemLoad.BundleNameFromBaseName;

			// Variants are applied in config order, so a later variant overrides an earlier one
			// for a shared base name.
			foreach (var variant in variants)
			{
				AddVariant(variant);
			}

			systemLoad.Dispose();
			InitializationComplete = true;
		}

		private void ReleaseAssetLoader(string assetName)
		{
			assetLoaderByName.Remove(assetName);
		}

		private void LoadBundleAndDependencies(AssetBundleInstance bundle)
		{
			// Bundles already loading, done or failed are not re-added, so the engine never steps
			// one twice; each request still takes a reference, and their dependencies were
			// counted when they first loaded.
			if (bundle.HasError == false && !bundle.IsDone && !bundle.IsLoading)
			{
				operationEngine.Add(bundle.Load());
			}
			else
			{
				bundle.Load();
				return;
			}

			foreach (var dependency in bundle.Dependencies)
			{
				LoadBundleAndDependencies(dependency);
			}
		}
		
		/// <summary>
		/// Looks up the exact manifest name, hash and variant included, and throws
		/// KeyNotFoundException when it is absent.
		/// </summary>
		private BundleName GetBundleNameFromFullname(string bundleName)
		{
			return bundleNameFromFullName[bundleName];
		}

		private BundleName GetBundleNameFromBasename(string bundleName)
		{
			return bundleNameFromBaseName[bundleName];
		}

		private AssetBundleInstance GetBundle(BundleName bundleName)
		{
			string fullname;
			// Mapping through bundleNameMap is what lets a variant switch change which instance is
			// returned for the same base name.
			if ( !bundleNameMap.TryGetValue(bundleName.BaseName, out fullname) )
			{
				throw new Exception(string.Format("Bundle name [{0}] doesn't exists.", bundleName.BaseName));
			}

			var bundle = bundleInstanceByBundleName[fullname];

			return bundle;
		}

		private AssetBundleInstance AssetBundleInstanceFactory(string url, Hash128 hash,
			EUnloadPolicy unloadPolicy, string[] dependencies)
		{
			// Dependency names are captured and resolved lazily because this factory runs during
			// SystemLoad.Load, before OnLoadComplete has set the tables that GetDependencies
			// reads.
			return new AssetBundleInstance(url, hash, unloadPolicy, () => { return GetDependencies(dependencies); });
		}

		private AssetBundleInstance[] GetDependencies(IList<string> dependenciesName)
		{
			var dependencies = new AssetBundleInstance[dependenciesName.Count];
			for (var i = 0; i < dependenciesName.Count; i++)
			{
				// Each dependency's full name is reduced to its base name and mapped again, so a
				// dependency resolves to its currently selected variant.
				dependencies[i] = GetBundle(GetBundleNameFromFullname(dependenciesName[i]));
			}

			return dependencies;
		}
	}
}
