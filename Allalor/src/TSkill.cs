/*
 * Skill template; GenerateData builds a DSkill that copies its level and unlock state.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TSkill : TItem
{
    #region Variables

    [JsonProperty("level")]
    public int Level = 0;
    [JsonProperty("isunlock")]
    public bool IsUnlock;

    #endregion

    #region Functions

    public override DItem GenerateData()
    {
        return new DSkill(this);
    }

    #endregion
}
