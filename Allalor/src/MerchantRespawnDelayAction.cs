using System;
using Newtonsoft.Json;

/// <summary>
/// The delay before a merchant whose offer was bought can appear again. At its end it reports
/// MERCHANT_RESPAWN_DELAY_OVER [action].
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class MerchantRespawnDelayAction : BaseTimedAction
{
	[JsonProperty("merchant")]
	private string m_MerchantId;

	public MerchantRespawnDelayAction()
	{
	}

	public MerchantRespawnDelayAction(TTimedAction aTimedActionTemplate, string aMerchantId) : base(aTimedActionTemplate)
	{
		m_MerchantId = aMerchantId;
	}

	public string MerchantId
	{
		get { return m_MerchantId; }
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastReport(CDDispatchId.MERCHANT_RESPAWN_DELAY_OVER, this);
	}
}
