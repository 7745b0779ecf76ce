/*
 * Risk/reward entries that DSituation hands to its choices in rotation by index.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TRiskRewardTable : TBase
{
	#region Variables

	[JsonProperty("riskRewardList")]
	public List<RiskReward> riskRewardList = new List<RiskReward>();

	#endregion
}
