using System.Collections.Generic;
using UnityEngine;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Several bundles preloaded by hand, done when all are; Release drops them all.
	/// </summary>
	internal sealed class ManualAssetBundleListLoad : CustomYieldInstruction, IPreloadBundleList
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

		public override bool keepWaiting
		{
			get { return !IsDone; }
		}
	}
}
