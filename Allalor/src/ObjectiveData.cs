using System;
using Newtonsoft.Json;

/// <summary>
/// The save's "objectivedata": the current milestone and its index in TGlobalConfig.MilestoneList.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ObjectiveData
{
	[JsonProperty("current")]
	public Milestone m_Current;

	[JsonProperty("index")]
	public int m_Index;

	/// <summary>
	/// True once the current milestone is done and waits for the player to confirm it.
	/// </summary>
	[JsonProperty("completed")]
	public bool m_IsCompleted;
}
