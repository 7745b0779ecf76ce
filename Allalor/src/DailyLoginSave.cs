using System;
using Newtonsoft.Json;

/// <summary>
/// The save's "dailyloginsave": the reward pack running (its index in the daily reward templates),
/// when it started, how many of its days were claimed and when the last one was.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DailyLoginSave
{
	[JsonProperty("pack")]
	public int m_PackIndex;

	[JsonProperty("packStart")]
	public DateTime m_PackStartDate;

	[JsonProperty("daysClaimed")]
	public int m_DaysClaimed;

	[JsonProperty("lastClaim")]
	public DateTime m_LastClaimDate;
}
