/*
 * Reference-counted handle for one downloaded asset bundle, stepped as an enumerator by the
 * operation engine. Load and each asset request add a reference, and Unload removes one. The
 * download starts only from the idle state. When the count reaches zero and keepActive is off, the
 * bundle, the WWW request and one reference on each dependency are released. MoveNext keeps the
 * bundle pending until every dependency is done, then takes the bundle from the finished request.
 */
using System;
using Allalor.Igloo.AssetBundle.Actions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Allalor.Igloo.AssetBundle
{
	internal sealed class AssetBundleInstance : DownloadAction
	{
        private readonly Hash128 hash;
        private readonly EUnloadPolicy unloadPolicy;
        private UnityEngine.AssetBundle assetBundle;
        private Func<AssetBundleInstance[]> getDependencies;
        private bool keepActive;
        private bool unloadedWhileLoading;
        /// <summary>
        /// Counts Load, LoadAsset and LoadAssetAsync calls; e.g. two Loads then one Unload leave 1,
        /// so the bundle stays loaded until the second Unload.
        /// </summary>
        private short loadCount;
        private string url;
        private WWW webRequest;

	    public AssetBundleInstance(string url, Hash128 hash, EUnloadPolicy unloadPolicy, Func<AssetBundleInstance[]> getDependencies)
	    {
		    this.url = url;
		    this.hash = hash;
		    this.unloadPolicy = unloadPolicy;
		    this.getDependencies = getDependencies;
		}

		public AssetBundleInstance[] Dependencies { get; private set; }

		public AssetBundleInstance Load()
		{
			if (Dependencies == null)
			{
				// Dependencies are resolved on the first Load, by which time the system's name
				// tables exist.
				Dependencies = getDependencies();
			}

			loadCount++;

			// A bundle that is loading, loaded or failed only gains a reference; a failed one
			// stays failed until an Unload resets its state.
			if (IsDone || IsLoading || HasError)
			{
				return this;
			}

			assetBundle = null;
			HasError = false;
			Error = string.Empty;
			IsDone = false;
			IsLoading = true;
			unloadedWhileLoading = false;

			webRequest = WWW.LoadFromCacheOrDownload(url, hash);

			return this;
		}

		public override void Dispose()
		{
			// Zeroing the count first makes the following Unload land on 0 and release everything
			// unless keepActive is set.
			loadCount = 0;
			Unload();

			getDependencies = null;
			url = null;
			base.Dispose();
		}

		public AssetBundleRequest LoadAssetAsync<T>(string assetName)
		{
			if (HasError)
			{
				throw new Exception("Cannot request asset " + assetName + " from bundle. There was an error loading the bundle : " + Error);
			}

			loadCount++;

			var operation = assetBundle.LoadAssetAsync<T>(assetName);

			return operation;
		}

		public T LoadAsset<T>(string assetName) where T : Object
		{
			if (HasError)
			{
				throw new Exception("Cannot request asset " + assetName + " from bundle. There was an error loading the bundle : " + Error);
			}

			loadCount++;

			return assetBundle.LoadAsset<T>(assetName);
		}

		public void Unload()
		{
            // Clamped so that extra Unload calls cannot drive the count below zero.
            loadCount = (short)Mathf.Max(0, --loadCount);

			if (keepActive || loadCount > 0)
			{
				return;
			}

			if (assetBundle != null)
			{
				// With DestroyReferences, Unity's Unload(true) also destroys objects already
				// loaded from the bundle.
				assetBundle.Unload(unloadPolicy == EUnloadPolicy.DestroyReferences);
				assetBundle = null;
			}

			if (webRequest != null)
			{
				webRequest.Dispose();
				webRequest = null;
			}
			
			HasError = false;
			Error = string.Empty;
			IsDone = false;
			// Remembers that a load in progress was cancelled, so MoveNext can end quietly instead
			// of throwing.
			unloadedWhileLoading |= IsLoading;
			IsLoading = false;
			if (Dependencies != null)
			{
				// Releasing this bundle drops one reference from each of its dependencies.
				foreach (var dependency in Dependencies)
				{
					dependency.Unload();
				}
			}
		}

		public override bool MoveNext()
		{
			if (!base.MoveNext())
			{
				return false;
			}

			if (HasError || IsDone)
			{
				return false;
			}
			if (IsLoading == false)
			{
				if (unloadedWhileLoading)
				{
					unloadedWhileLoading = false;
					return false;
				}
				throw new Exception("Trying to update a bundle which load wasn't started");
			}

			// wait until dependencies are downloaded
			foreach (var dependency in Dependencies)
			{
				// Any dependency failure fails this bundle, and any dependency still pending keeps
				// it waiting until the next step.
				if (dependency.HasError)
				{
					HasError = true;
					Error = $"There was an error loading a dependency: {dependency.Error}";
					return false;
				}
				if (!dependency.IsDone)
				{
					return true;
				}
			}

			// An error reported by WWW takes precedence over completion.
			if (webRequest.error != null)
			{
				HasError = true;
				Error = webRequest.error;
				return false;
			}
			else if (webRequest.isDone)
			{
				assetBundle = webRequest.assetBundle;

				if (assetBundle == null)
				{
					HasError = true;
					Error = "The assetbundle is null";
					return false;
				}

				IsLoading = false;
				IsDone = true;
			}
			return !IsDone;
		}

		public void SetKeepActive(bool value)
		{
			keepActive = value;
		}
	}
}
