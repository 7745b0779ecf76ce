using System;
using Newtonsoft.Json;

/// <summary>
/// A factory blueprint: a stackable item whose data (DBlueprint) names the production it crafts.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Blueprint : BaseStackableItem
{
	public Blueprint()
	{
	}

	public Blueprint(DItem aItemData) : base(aItemData)
	{
	}

	public override BaseItem Create(DItem aItemData)
	{
		return new Blueprint(aItemData);
	}
}
