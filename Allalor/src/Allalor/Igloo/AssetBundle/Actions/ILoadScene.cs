namespace Allalor.Igloo.AssetBundle.Actions
{
	/// <summary>
	/// A scene being loaded; Release(true) unloads it.
	/// </summary>
	public interface ILoadScene
	{
		string Error { get; }
		bool HasError { get; }
		bool IsDone { get; }
		void Release(bool unloadScene);
	}
}
