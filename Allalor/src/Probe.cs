using Beebyte.Obfuscator;

[Skip]
public class Probe : BaseContainerEquipable
{
	#region Public methods ----
	public Probe() : base()
	{
	}

	public Probe(DItem aBaseItemData) : base(aBaseItemData)
	{
	}

	/// <summary>
	/// Factory override, so the base item code can build a Probe from item data.
	/// </summary>
	public override BaseItem Create(DItem aBaseItemData)
	{
		return new Probe(aBaseItemData);
	}

	/// <summary>
	/// A new probe waits in Alpha, where the space map launches probes from.
	/// </summary>
	public override void OnInventoryAdd()
	{
		DProbe data = GetData<DProbe>();
		if (data.SubZoneId == TemplateConfig.NULL_ID)
		{
			data.SubZoneId = SpaceMapManager.ALPHA_ID;
		}
	}
	#endregion ----
}
