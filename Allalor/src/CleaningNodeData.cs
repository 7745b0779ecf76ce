/*
 * Payload for a tile being cleaned: it opens no screen and can be neither selected nor swapped.
 */
using Newtonsoft.Json;


public class CleaningNodeData : BaseNodeData
{
	public CleaningNodeData()
	{
		m_Type = ENode.Cleaning;
	}

	public override EScreen Screen
	{
		get { return EScreen.None; }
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
