using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
[System.Serializable]
public class TProbe : TCharacteristic
{
	[JsonProperty("ModelSpaceMap")] public string ModelSpaceMap;
	/// <summary>
	/// Copied into each DProbe at creation; later template edits don't reach existing probes.
	/// </summary>
	[JsonProperty("LifeSpan")] public int LifeSpan;

	public TProbe()
		: base()
	{
		// Defaults the item class to Probe only when nothing set it already.
		if (ClassTypeReference == null)
			ClassTypeReference = typeof(Probe);
	}

	/// <summary>
	/// Create  probe data
	/// </summary>
	/// <returns></returns>
	public override DItem GenerateData()
	{
		return new DProbe(this);
	}
}
