using System;
using Newtonsoft.Json;

/// <summary>
/// The daily space map reset: every run sends SPACEMAP_RESET [action] to SpaceMapManager.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ResetSpaceMapAction : BaseTimedAction
{
	public ResetSpaceMapAction()
	{
	}

	public ResetSpaceMapAction(TTimedAction aTimedActionTemplate) : base(aTimedActionTemplate)
	{
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_RESET, this);
	}
}
