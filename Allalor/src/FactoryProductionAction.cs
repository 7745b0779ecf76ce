using System;
using Newtonsoft.Json;

/// <summary>
/// An item crafted in a factory construction slot. When done, the recipe's product goes into the
/// inventory (ITEM_ADD, crafted).
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class FactoryProductionAction : BaseProductionAction
{
	public FactoryProductionAction()
	{
	}

	public FactoryProductionAction(TProduction aProduction) : base(aProduction)
	{
	}

	public override void OnComplete()
	{
		GiveProduct(1, "Factory Screen");
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}
}
