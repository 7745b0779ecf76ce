using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Mission discovery in a subzone while shuttles or probes (its owners) are there: every run it
/// sends DISCOVER_MISSION_COMPLETE [action] and SpaceMapManager spawns a mission. There is one per
/// subzone; it leaves the manager when its last owner leaves.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DiscoverMissionAction : BaseTimedAction
{
	[JsonProperty("subZone")]
	private string m_SubZoneId;

	[JsonProperty("owners")]
	private List<string> m_OwnerIds = new List<string>();

	public DiscoverMissionAction()
	{
	}

	public DiscoverMissionAction(TTimedAction aTimedActionTemplate, string aSubZoneId, params BaseItem[] aOwners) : base(aTimedActionTemplate)
	{
		m_SubZoneId = aSubZoneId;
		AddOwner(aOwners);
	}

	public string SubZoneId
	{
		get { return m_SubZoneId; }
	}

	public void AddOwner(params BaseItem[] aOwners)
	{
		for (int i = 0; i < aOwners.Length; i++)
		{
			if (aOwners[i] != null && !m_OwnerIds.Contains(aOwners[i].UniqueId))
			{
				m_OwnerIds.Add(aOwners[i].UniqueId);
			}
		}
	}

	public bool ContainsOwner(BaseItem aOwner)
	{
		return aOwner != null && m_OwnerIds.Contains(aOwner.UniqueId);
	}

	/// <summary>
	/// The action is removed with its last owner.
	/// </summary>
	public void RemoveOwner(BaseItem aOwner)
	{
		if (aOwner == null || !m_OwnerIds.Remove(aOwner.UniqueId))
		{
			return;
		}

		if (m_OwnerIds.Count == 0)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, this);
		}
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.DISCOVER_MISSION_COMPLETE, this);
	}
}
