/*
 * Template for race lore items: it fixes the category, picks RaceLoreItem as the class unless one
 * is already set, and builds DLore data.
 */
using Newtonsoft.Json;

[Beebyte.Obfuscator.Skip]
[JsonObject(MemberSerialization.OptIn)]
public class TLore : TItem
{
	[JsonProperty("LoreId")]
	public int LoreId;

	[JsonProperty("Race")]
	public TemplateId Race = new TemplateId(ETemplateType.Race);

	public TLore()
	{
		Category = EItemCategory.RaceLore;

		if (ClassTypeReference == null)
			ClassTypeReference = typeof(RaceLoreItem);
	}

	public override DItem GenerateData()
	{
		return new DLore(this);
	}
}
