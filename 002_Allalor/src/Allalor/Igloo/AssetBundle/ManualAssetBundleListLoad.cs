using System.Collections;
using System.Collections.Generic;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Several bundles preloaded by hand, done when all are; Release drops them all.
	/// </summary>
	internal sealed class ManualAssetBundleListLoad : IEnumerator, IPreloadBundleList
	{
		private readonly List<IAssetBundle> bundles;

		public ManualAssetBundleListLoad(List<IAssetBundle> bundles)
		{
			this.bundles = bundles;
		}

		public bool IsDone
		{
			get { return bundles.TrueForAll(bundle => bundle.IsDone); }
		}

		public void Release()
		{
			foreach (IAssetBundle bundle in bundles)
			{
				bundle.Release();
			}
		}

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return !IsDone;
		}

		public void Reset()
		{
		}
	}
}
