namespace Allalor.Igloo.AssetBundle.Actions
{
	/// <summary>
	/// An asset requested from a bundle; a coroutine may yield it until it is done.
	/// </summary>
	public interface ILoadAsset<T> where T : UnityEngine.Object
	{
		T Asset { get; }
		bool IsDone { get; }
		bool HasError { get; }
		string Error { get; }
		void Release();
	}
}
