/*
 * Links a loot box template by id with the price of each hack step and the total hack price, each
 * given as an item lot.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class TLootBoxHack : TBase
{
	[JsonProperty("LootboxId")]
	public TemplateId LootboxId = new TemplateId();

	[JsonProperty("Hack Price Step")]
	public TemplateItemLot HackPriceStep = new TemplateItemLot();

	[JsonProperty("Total Hack Price")]
	public TemplateItemLot TotalHackPrice = new TemplateItemLot();

	private TLootBox m_LootBox;

	public TLootBox LootBox
	{
		// With no cached box, each read looks the item up again; the id must name a TLootBox for
		// the cast to succeed.
		get { return m_LootBox ?? (TLootBox)TemplateConfig.GetItem(LootboxId.Id); }
	}
}
