/// <summary>
/// Tops up each configured item to at least its lot quantity (ITEM_ADD of the shortfall), so the
/// following steps can rely on it, then finishes. Items already held in that quantity are left
/// alone.
/// </summary>
public class TutorialEnsureItemQuantity : TutorialStep<DTutorialEnsureItemQuantity>
{
    #region CONSTRUCTORS
    public TutorialEnsureItemQuantity(DTutorialEnsureItemQuantity aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        for (int i = 0; i < Data.ItemLots.Count; i++)
        {
            TemplateItemLot lot = Data.ItemLots[i];
            int missing = (int)lot.Quantity - Manager.Inventory.GetItemQuantityById(lot.TemplateId.Id);
            if (missing > 0)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(Manager.Inventory.Create(lot.TemplateId.Id), missing, EventReasons.Gift, "Tutorial", "Tutorial ensures item quantity"));
            }
        }

        NotifyCurrentStepFinished();
    }
    #endregion
}
