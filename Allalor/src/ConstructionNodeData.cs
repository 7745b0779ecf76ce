/*
 * Payload for a tile under construction: it records the node type and race the tile will become,
 * and blocks selection, swapping and any screen. Node.EndConstruction reads RaceToBe from it to
 * build the habitat payload.
 */
using Newtonsoft.Json;


public class ConstructionNodeData : BaseNodeData
{
	/// <summary>
	/// Both fields are written to JSON only when they differ from their defaults, so an unset
	/// target type or race is left out of the saved node.
	/// </summary>
	[JsonProperty("type_to_be", DefaultValueHandling = DefaultValueHandling.Ignore)]
	protected ENode m_TypeToBe;

	[JsonProperty("race_to_be", DefaultValueHandling = DefaultValueHandling.Ignore)]
	protected string m_RaceToBe;

	public ConstructionNodeData()
	{
		m_Type = ENode.Construction;
	}

	public override EScreen Screen
	{
		get { return EScreen.None; }
	}


	public ENode TypeToBe
	{
		get { return m_TypeToBe; }
		set { m_TypeToBe = value; }
	}

	public override string RaceToBe
	{
		get { return m_RaceToBe; }
	}

	public void SetRaceToBe(string aRace)
	{
		m_RaceToBe = aRace;
	}

	public override bool IsSelectable
	{
		get { return false; }
	}

	public override bool IsSwappable
	{
		get { return false; }
	}
}
