using System;
using Newtonsoft.Json;

/// <summary>
/// Agency settings: hiring and rerolling agents, and the prices and training times of skills.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TAgency : TBase
{
    [JsonProperty("HireAgentPrice")]
    public TemplateItemLot HireAgentPrice = new TemplateItemLot();

    [JsonProperty("RerollAgentPrice")]
    public TemplateItemLot RerollAgentPrice = new TemplateItemLot();

    /// <summary>
    /// Agents offered at each hire.
    /// </summary>
    [JsonProperty("AgentHireQty")]
    public int AgentHireQty = 1;

    [JsonProperty("RerollSkillPrice")]
    public TemplateItemLot RerollSkillPrice = new TemplateItemLot();

    /// <summary>
    /// Price of a new skill by the number of skills the agent has, paid in AquireSkillCurrency.
    /// </summary>
    [JsonProperty("AcquireSkillPrice")]
    public MathIntervalFunction AcquireSkillPrice;

    [JsonProperty("AquireSkillCurrency")]
    public TemplateId AquireSkillCurrency = new TemplateId(ETemplateType.Currency);

    /// <summary>
    /// Price of a skill level by the level reached, paid in IncreaseSkillCurrency.
    /// </summary>
    [JsonProperty("IncreaseSkillPrice")]
    public MathIntervalFunction IncreaseSkillPrice;

    [JsonProperty("IncreaseSkillCurrency")]
    public TemplateId IncreaseSkillCurrency = new TemplateId(ETemplateType.Currency);

    /// <summary>
    /// Seconds of training by the level reached.
    /// </summary>
    [JsonProperty("TrainingSkillTime")]
    public MathIntervalFunction TrainingSkillTime;

    [JsonProperty("SkillMaxLevel")]
    public int SkillMaxLevel;

    public TAgency()
    {
    }
}
