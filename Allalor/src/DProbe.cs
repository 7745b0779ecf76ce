using Newtonsoft.Json;
using System.ComponentModel;

[JsonObject(MemberSerialization.OptIn)]
[System.Serializable]
public class DProbe : DCharacteristic
{
	[JsonProperty("subZoneId")]
	[DefaultValue("NULL")]
	public string SubZoneId;

	/// <summary>
	/// Readonly, so code can set it only in a constructor; the template value is copied at
	/// creation.
	/// </summary>
	[JsonProperty("lifespan")]
	public readonly int LifeSpan;

	/// <summary>
	/// Index of the marker point currently in
	/// Used to restore the player position on the starmap on load
	/// </summary>
	[JsonProperty("markerPointIndex")]
	[DefaultValue(-1)]
	public int MarkerIndex = -1;

	public DProbe()
		: base()
	{ }

	public DProbe(TProbe aTemplate)
		: base(aTemplate)
	{
		// "NULL" marks a probe not placed in a subzone and matches the declared default.
		SubZoneId = "NULL";
		LifeSpan = aTemplate.LifeSpan;
	}
}
