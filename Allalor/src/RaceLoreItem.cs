using System;
using Newtonsoft.Json;

/// <summary>
/// A piece of a race's lore (DLore: race and lore index), shown by LoreLayout once owned.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class RaceLoreItem : BaseItem
{
	public RaceLoreItem()
	{
	}

	public RaceLoreItem(DItem aItemData) : base(aItemData)
	{
	}

	public override BaseItem Create(DItem aItemData)
	{
		return new RaceLoreItem(aItemData);
	}
}
