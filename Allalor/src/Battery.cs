using System;
using Newtonsoft.Json;

/// <summary>
/// An energy battery floating in a subzone of the space map until a shuttle there collects it.
/// Saved with the zone's BatterySpawnAction.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Battery
{
	[JsonProperty("data")]
	private DBattery m_BatteryData;

	[JsonProperty("marker")]
	private int m_MarkerIndex = -1;

	public Battery()
	{
	}

	public Battery(TBattery aTemplate, string aSubZoneId)
	{
		m_BatteryData = new DBattery(aTemplate, aSubZoneId);
	}

	public DBattery BatteryData
	{
		get { return m_BatteryData; }
	}

	/// <summary>
	/// The marker point used in the subzone, -1 while none is taken.
	/// </summary>
	public int MarkerIndex
	{
		get { return m_MarkerIndex; }
		set { m_MarkerIndex = value; }
	}
}
