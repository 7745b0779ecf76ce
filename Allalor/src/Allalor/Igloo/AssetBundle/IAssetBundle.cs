namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// A bundle loaded ahead of use and kept until released.
	/// </summary>
	public interface IAssetBundle
	{
		bool IsDone { get; }
		bool HasError { get; }
		void Release();
	}
}
