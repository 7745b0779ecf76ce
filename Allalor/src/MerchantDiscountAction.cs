using System;
using Newtonsoft.Json;

/// <summary>
/// A merchant's special offer standing in a subzone. The offer is drawn from the merchant's items
/// by weight. At its end (or once bought) it reports MERCHANT_DISCOUNT_EXPIRED [action].
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class MerchantDiscountAction : BaseTimedAction
{
	[JsonProperty("merchant")]
	private string m_MerchantId;

	[JsonProperty("subZone")]
	private string m_SubZoneId;

	[JsonProperty("offer")]
	private int m_OfferIndex;

	[JsonProperty("marker")]
	private int m_MarkerIndex = -1;

	public MerchantDiscountAction()
	{
	}

	public MerchantDiscountAction(TTimedAction aTimedActionTemplate, TMerchant aMerchant, string aSubZoneId) : base(aTimedActionTemplate)
	{
		m_MerchantId = aMerchant.Id;
		m_SubZoneId = aSubZoneId;
		m_OfferIndex = RollOffer(aMerchant);
	}

	public string MerchantId
	{
		get { return m_MerchantId; }
	}

	public string SubZoneId
	{
		get { return m_SubZoneId; }
	}

	public int OfferIndex
	{
		get { return m_OfferIndex; }
	}

	/// <summary>
	/// The marker point used in the subzone, -1 while none is taken.
	/// </summary>
	public int MarkerIndex
	{
		get { return m_MarkerIndex; }
		set { m_MarkerIndex = value; }
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastReport(CDDispatchId.MERCHANT_DISCOUNT_EXPIRED, this);
	}

	/// <summary>
	/// Weighted draw over the offers; uniform when no weight is set, 0 without offers.
	/// </summary>
	private static int RollOffer(TMerchant aMerchant)
	{
		float totalWeight = 0f;
		for (int i = 0; i < aMerchant.Items.Count; i++)
		{
			totalWeight += aMerchant.Items[i].Item.Weight;
		}

		if (totalWeight <= 0f)
		{
			return aMerchant.Items.Count > 0 ? UnityEngine.Random.Range(0, aMerchant.Items.Count) : 0;
		}

		float roll = UnityEngine.Random.Range(0f, totalWeight);
		float sum = 0f;
		for (int i = 0; i < aMerchant.Items.Count; i++)
		{
			sum += aMerchant.Items[i].Item.Weight;
			if (roll <= sum)
			{
				return i;
			}
		}
		return aMerchant.Items.Count - 1;
	}
}
