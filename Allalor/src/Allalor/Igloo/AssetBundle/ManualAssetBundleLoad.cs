using UnityEngine;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// A bundle preloaded by hand: it stays loaded until Release drops the reference taken when it
	/// was requested.
	/// </summary>
	internal sealed class ManualAssetBundleLoad : CustomYieldInstruction, IAssetBundle
	{
		private AssetBundleInstance bundle;

		public ManualAssetBundleLoad(AssetBundleInstance bundle)
		{
			this.bundle = bundle;
		}

		public bool IsDone
		{
			get { return bundle == null || bundle.IsDone || bundle.HasError; }
		}

		public bool HasError
		{
			get { return bundle != null && bundle.HasError; }
		}

		public void Release()
		{
			if (bundle != null)
			{
				bundle.Unload();
				bundle = null;
			}
		}

		public override bool keepWaiting
		{
			get { return !IsDone; }
		}
	}
}
