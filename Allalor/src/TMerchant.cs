/*
 * Merchant template data. Each offer pairs a weighted item lot with its cost, and the merchant
 * adds an offer duration, a respawn delay, a zone and a power-level range that defaults to 1 to 1.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

public class MerchantOffer
{
	[JsonProperty("Item")]
	public TemplateItemLotChance Item = new TemplateItemLotChance();

	[JsonProperty("Cost")]
	public TemplateItemLot Cost = new TemplateItemLot();
}

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TMerchant : TBase
{
	[JsonProperty("OfferDuration")]
	public TimeSpan OfferDuration;

	[JsonProperty("RespawnDelay")]
	public TimeSpan RespawnDelay;

	[JsonProperty("Items")]
	public List<MerchantOffer> Items = new List<MerchantOffer>();

	[JsonProperty("Zone")]
	public TemplateId Zone = new TemplateId();

	[JsonProperty("PowerLevel")]
	public Rint PowerLevel = new Rint(1, 1);
}
