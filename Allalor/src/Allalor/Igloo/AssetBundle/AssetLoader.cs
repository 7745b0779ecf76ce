using System;
using System.Collections;
using Allalor.Igloo.AssetBundle.Actions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Loads one asset from its bundle once the bundle is loaded, and hands out handles on it. An
	/// async loader is stepped by the operation engine; a sync one reads the asset on first use.
	/// When the last handle is released the bundle reference is dropped and the loader leaves the
	/// system's cache.
	/// </summary>
	internal sealed class AssetLoader : IEnumerator
	{
		private readonly AssetBundleInstance bundle;
		private readonly string assetName;
		private readonly bool async;
		private Action onRelease;
		private AssetBundleRequest request;
		private Object asset;
		private int handleCount;

		public AssetLoader(AssetBundleInstance bundle, string assetName, Action onRelease, bool async)
		{
			this.bundle = bundle;
			this.assetName = assetName;
			this.onRelease = onRelease;
			this.async = async;
		}

		public bool IsDone { get; private set; }

		public bool HasError
		{
			get { return bundle.HasError; }
		}

		public string Error
		{
			get { return bundle.Error; }
		}

		/// <summary>
		/// A loader made for async use can only be read synchronously once its asset is there.
		/// </summary>
		public bool CanLoadSync
		{
			get { return !async || IsDone; }
		}

		public Object Asset
		{
			get
			{
				if (!IsDone && !async && bundle.IsDone)
				{
					asset = bundle.LoadAsset<Object>(assetName);
					IsDone = true;
				}
				return asset;
			}
		}

		public ILoadAsset<T> GetHandle<T>() where T : Object
		{
			handleCount++;
			return new Handle<T>(this);
		}

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			if (IsDone || bundle.HasError)
			{
				return false;
			}
			if (!bundle.IsDone)
			{
				return true;
			}
			if (request == null)
			{
				request = bundle.LoadAssetAsync<Object>(assetName);
			}
			if (!request.isDone)
			{
				return true;
			}
			asset = request.asset;
			IsDone = true;
			return false;
		}

		public void Reset()
		{
		}

		private void ReleaseHandle()
		{
			if (--handleCount > 0 || onRelease == null)
			{
				return;
			}
			bundle.Unload();
			onRelease();
			onRelease = null;
		}

		private sealed class Handle<T> : CustomYieldInstruction, ILoadAsset<T> where T : Object
		{
			private AssetLoader loader;

			public Handle(AssetLoader loader)
			{
				this.loader = loader;
			}

			public T Asset
			{
				get { return loader != null ? loader.Asset as T : null; }
			}

			public bool IsDone
			{
				get { return loader == null || loader.IsDone || loader.HasError; }
			}

			public bool HasError
			{
				get { return loader != null && loader.HasError; }
			}

			public string Error
			{
				get { return loader != null ? loader.Error : string.Empty; }
			}

			public void Release()
			{
				if (loader != null)
				{
					loader.ReleaseHandle();
					loader = null;
				}
			}

			public override bool keepWaiting
			{
				get { return !IsDone && !(loader.CanLoadSync && loader.Asset != null); }
			}
		}
	}
}
