/*
 * Names one asset and its bundle for IAssetBundleSystem.LoadAssetList.
 */
namespace Allalor.Igloo.AssetBundle
{
	public interface IBundleAndAssetName
	{
		string AssetName { get; }
		string BundleName { get; }
	}
}
