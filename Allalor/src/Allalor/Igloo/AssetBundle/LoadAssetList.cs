using System.Collections.Generic;
using Allalor.Igloo.AssetBundle.Actions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// The handles of several assets requested together; a coroutine may yield it until all are
	/// done.
	/// </summary>
	internal sealed class LoadAssetList : CustomYieldInstruction, IAssetList
	{
		private readonly List<ILoadAsset<Object>> handles;

		public LoadAssetList(List<ILoadAsset<Object>> handles)
		{
			this.handles = handles;
		}

		public IList<ILoadAsset<Object>> Assets
		{
			get { return handles; }
		}

		public bool IsDone
		{
			get { return handles.TrueForAll(handle => handle.IsDone); }
		}

		public void Release()
		{
			foreach (ILoadAsset<Object> handle in handles)
			{
				handle.Release();
			}
		}

		public override bool keepWaiting
		{
			get { return !IsDone; }
		}
	}
}
