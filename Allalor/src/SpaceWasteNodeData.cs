/*
 * Payload for a waste tile: it uses the pooled waste hexagon, opens the buy popup and cannot be
 * swapped.
 */
using Newtonsoft.Json;


public class SpaceWasteNodeData : BaseNodeData
{
	public SpaceWasteNodeData()
	{
		m_Type = ENode.SpaceWaste;
		m_PoolObjectId = PoolObjectId.HexagoneWaste;
	}

	public override EScreen Screen
	{
		get { return EScreen.BuyPopup; }
	}

	public override bool IsSwappable
	{
		get { return false; }
	}
}
