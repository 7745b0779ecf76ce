/*
 * Per-race list of reputation rewards by level, reached through TRace.GetReputationRewardTable.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TReputationRewardTable : TBase
{
    #region Variables

    [JsonProperty("LevelRewards")]
    public List<ReputationReward> LevelRewards = new List<ReputationReward>();

    #endregion
}
