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
		// Replaces the characteristic default set by the base constructor; the data's own class
		// type is read after this.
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
