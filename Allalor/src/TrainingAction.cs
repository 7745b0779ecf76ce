using System;
using Newtonsoft.Json;

/// <summary>
/// An agent training one of its skills. When done it sends AGENT_INCREASE_SKILL [Agent, skill id],
/// which the agent applies; taken away before (TIMED_ACTION_REMOVE) it reports
/// AGENT_INCREASE_SKILL_CANCEL [Agent, skill id].
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TrainingAction : BaseTimedAction
{
	[JsonProperty("agent")]
	private string m_AgentId;

	[JsonProperty("skill")]
	private string m_SkillId;

	private Agent m_Agent;

	public TrainingAction()
	{
	}

	public TrainingAction(TTimedAction aTimedActionTemplate, Agent aAgent, string aSkillId) : base(aTimedActionTemplate)
	{
		m_Agent = aAgent;
		m_AgentId = aAgent.UniqueId;
		m_SkillId = aSkillId;
	}

	public string AgentId
	{
		get { return m_AgentId; }
	}

	public string SkillId
	{
		get { return m_SkillId; }
	}

	public Agent Agent
	{
		get { return FindItem(ref m_Agent, m_AgentId); }
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.AGENT_INCREASE_SKILL, Agent, m_SkillId);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	public override void OnRemoved()
	{
		if (!IsFinished)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.AGENT_INCREASE_SKILL_CANCEL, Agent, m_SkillId);
		}
	}
}
