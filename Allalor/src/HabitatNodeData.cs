/*
 * Payload for a built habitat: it stores the serialized race id, opens the race screen and uses
 * the race-info hexagon tile from the pool.
 */
using Beebyte.Obfuscator;
using Newtonsoft.Json;

[Skip]
public class HabitatNodeData : BaseNodeData
{
	[JsonProperty("race")]
	private string m_Race;

	public HabitatNodeData()
	{
		m_Type = ENode.Habitat;
		m_PoolObjectId = PoolObjectId.HexagoneRaceInfo;
	}

	public override EScreen Screen
	{
		get { return EScreen.HabitatRaceScreen; }
	}

	public override string Race
	{
		get { return m_Race; }
	}

	public void SetRace(string aRace)
	{
		m_Race = aRace;
	}
}
