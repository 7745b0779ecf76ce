using System;
using Newtonsoft.Json;

/// <summary>
/// Cleaning of the space waste on a grid node ("TIMEDACTION_Clean"). When done it sends
/// GRID_NODE_CLEANING_END [Node], which GridManager applies.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class CleaningAction : BaseNodeAction
{
	public CleaningAction()
	{
	}

	public CleaningAction(TTimedAction aTimedActionTemplate, Node aNode) : base(aTimedActionTemplate, aNode)
	{
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_END, Node);
	}
}
