using System;
using Newtonsoft.Json;

/// <summary>
/// Construction of a habitat on a grid node, lasting the race's ConstructionTime. When done it
/// sends GRID_NODE_RACE_CONSTRUCTION_END [Node], which GridManager applies.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ConstructionAction : BaseNodeAction
{
	public ConstructionAction()
	{
	}

	public ConstructionAction(TTimedAction aTimedActionTemplate, Node aNode) : base(aTimedActionTemplate, aNode)
	{
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END, Node);
	}
}
