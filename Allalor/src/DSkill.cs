/*
 * Skill data held by an agent, built either from a TSkill or by copying another DSkill. The copy
 * constructor carries level, unlock state and the equipment flag, but passes no template to the
 * base.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

[Serializable]
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class DSkill : DItem
{
    #region Variables

    [JsonProperty("level")]
    public int Level;
    [JsonProperty("isunlock"), DefaultValue(true)]
    public bool IsUnlock;
    [JsonProperty("isFromEquipment")]
    public bool IsFromEquipment { get; set; }

    #endregion

    #region Functions

    public DSkill()
    {
    }

    public DSkill(TSkill aTemplate) : base(aTemplate)
    {
        Level = aTemplate.Level;
        IsUnlock = aTemplate.IsUnlock;
    }

    public DSkill(DSkill aData)
    {
        Level = aData.Level;
        IsUnlock = aData.IsUnlock;
        IsFromEquipment = aData.IsFromEquipment;
    }

    #endregion
}
