using System;
using Newtonsoft.Json;

/// <summary>
/// A timed production whose template (TProduction) names the recipe it makes and where it is made
/// (factory or hangar).
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseProductionAction : BaseTimedAction
{
	protected BaseProductionAction()
	{
	}

	protected BaseProductionAction(TProduction aProduction) : base(aProduction)
	{
	}

	public TProduction ProdTemplate
	{
		get { return (TProduction)TimedActionTemplate; }
	}

	public TRecipe ProdRecipeConfig
	{
		get { return ProdTemplate.GetRecipe(); }
	}

	public EProductionType ProductionActionType
	{
		get { return ProdTemplate.ProductionType; }
	}

	/// <summary>
	/// Adds aQuantity times the recipe's product to the inventory as a crafted item and returns
	/// the instance given to the inventory.
	/// </summary>
	protected BaseItem GiveProduct(int aQuantity, string aLocation)
	{
		TRecipe recipe = ProdRecipeConfig;
		BaseItem product = Manager.Inventory.Create(recipe.Out.TemplateId.Id);
		Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(product, recipe.Out.Quantity * aQuantity, EventReasons.ItemUpgrade, aLocation, "Item crafted", true));
		return product;
	}
}
