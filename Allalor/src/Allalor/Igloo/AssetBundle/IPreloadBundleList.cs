namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// Several bundles loaded ahead of use, done when all are.
	/// </summary>
	public interface IPreloadBundleList
	{
		bool IsDone { get; }
		void Release();
	}
}
