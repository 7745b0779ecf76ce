using System.Collections.Generic;
using Allalor.Igloo.AssetBundle.Actions;
using Object = UnityEngine.Object;

namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Several assets loaded together, done when all are.
	/// </summary>
	public interface IAssetList
	{
		IList<ILoadAsset<Object>> Assets { get; }
		bool IsDone { get; }
		void Release();
	}
}
