/*
 * Holds the per-node payload that is stored in JSON and read back by the grid. Subclasses replace
 * m_Type and m_PoolObjectId in their constructors and override the virtual properties. The
 * defaults here describe an empty tile: no race, the habitat race screen, selectable and
 * swappable. NodeView uses Type and PoolObjectId to pick which pooled tile to show.
 */
using System.ComponentModel;
using Newtonsoft.Json;


[JsonObject("node_data", MemberSerialization = MemberSerialization.OptIn)]
public class BaseNodeData
{
	private static int s_DataCount;

	private int m_DataId;

	[JsonProperty("type")]
	[DefaultValue(ENode.SpaceWaste)]
	protected ENode m_Type;

	/// <summary>
	/// Not serialized. Subclasses that show a pooled tile set it in their constructor.
	/// </summary>
	protected PoolObjectId m_PoolObjectId;

	public BaseNodeData()
	{
		// Each instance takes the next counter value, so the first payload gets id 0, the next 1,
		// and so on. The id is not serialized, so a payload rebuilt from JSON gets a new id.
		m_DataId = s_DataCount++;
		m_Type = ENode.Empty;
	}

	public int DataId
	{
		get { return m_DataId; }
	}

	public virtual EScreen Screen
	{
		get { return EScreen.HabitatRaceScreen; }
	}

	public ENode Type
	{
		get { return m_Type; }
	}

	public PoolObjectId PoolObjectId
	{
		get { return m_PoolObjectId; }
	}

	public virtual string Race
	{
		get { return string.Empty; }
	}

	public virtual string RaceToBe
	{
		get { return string.Empty; }
	}

	public virtual bool IsSelectable
	{
		get { return true; }
	}

	public virtual bool IsSwappable
	{
		get { return true; }
	}
}
