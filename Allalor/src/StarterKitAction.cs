using System;
using Newtonsoft.Json;

/// <summary>
/// The time the starter kit stays on offer. It reports STARTER_KIT_START [action] when it starts
/// and STARTER_KIT_END [action] when the offer ends or the kit is bought (ExecuteNow).
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class StarterKitAction : BaseTimedAction
{
	[JsonProperty("transaction")]
	private string m_TransactionId;

	public StarterKitAction()
	{
	}

	public StarterKitAction(TTimedAction aTimedActionTemplate, TTransactionStarterKit aTransaction) : base(aTimedActionTemplate)
	{
		m_TransactionId = aTransaction.Id;
	}

	public TTransactionStarterKit Transaction
	{
		get { return TemplateConfig.GetTransaction(m_TransactionId) as TTransactionStarterKit; }
	}

	public override void OnAdded()
	{
		Manager.CDCore.BroadcastReport(CDDispatchId.STARTER_KIT_START, this);
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastReport(CDDispatchId.STARTER_KIT_END, this);
	}
}
