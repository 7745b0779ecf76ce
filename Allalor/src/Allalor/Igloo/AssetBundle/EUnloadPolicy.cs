namespace Allalor.Igloo.AssetBundle
{
	/// <summary>
	/// What unloading a bundle does to the objects already loaded from it.
	/// </summary>
	public enum EUnloadPolicy
	{
		KeepReferences,
		DestroyReferences
	}
}
