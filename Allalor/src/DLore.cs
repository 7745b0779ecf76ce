/*
 * Exposes a lore item's race id and lore number, both read from its template, which must be a
 * TLore.
 */
using Newtonsoft.Json;

[Beebyte.Obfuscator.Skip]
[JsonObject(MemberSerialization.OptIn)]
public class DLore : DItem
{
	public DLore()
		: base()
	{
	}

	public DLore(TItem aTemplate)
		: base(aTemplate)
	{
	}

	public string Race
	{
		get { return ((TLore)Template).Race.Id; }
	}

	public int LoreId
	{
		get { return ((TLore)Template).LoreId; }
	}
}
