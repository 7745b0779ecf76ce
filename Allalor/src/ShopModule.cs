using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grants what the shop's store purchases pay for. On a successful IAP_BUY report it adds the
/// transaction's reward (a bundle's lots, else the reward item) and saves. Starter kits are left to
/// PopupStarterKit, which opens their rewards itself; failed or unpaid purchases grant nothing.
/// </summary>
public class ShopModule : AbstractManager, ICDReportListener
{
    const string LOCATION = "Shop Screen";

    public override void Register()
    {
        Manager.ShopModule = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "ShopModule");
    }

    void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.IAP_BUY:
                {
                    TTransactionIAP transaction = aCDDispatch.m_Params[0] as TTransactionIAP;
                    bool success = (bool)aCDDispatch.m_Params[1];
                    if (success && transaction != null && !(transaction is TTransactionStarterKit))
                    {
                        GrantReward(transaction);
                    }
                }
                break;
        }
    }

    void GrantReward(TTransactionIAP aTransaction)
    {
        string reasonDetails = aTransaction.Id + ": IAP transaction bought";
        string rewardId = aTransaction.RewardItem.TemplateId.Id;
        if (TemplateConfig.TemplateBundles.ContainsKey(rewardId))
        {
            TBundle bundle = TemplateConfig.TemplateBundles[rewardId];
            // Currencies go straight to the inventory; CreateRewards adds the other lots (agents,
            // items, loot box contents) and skips the currencies.
            for (int i = 0; i < bundle.Items.Count; i++)
            {
                TItem item = bundle.Items[i].GetItem();
                if ((item.Category & EItemCategory.Currency) != 0)
                {
                    Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(Manager.Inventory.Create(item), bundle.Items[i].Quantity, EventReasons.IAP, LOCATION, reasonDetails));
                }
            }
            bundle.CreateRewards(aTransaction, LOCATION, reasonDetails);
        }
        else
        {
            TItem item = aTransaction.RewardItem.GetItem();
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(Manager.Inventory.Create(item), aTransaction.RewardItem.Quantity, EventReasons.IAP, LOCATION, reasonDetails));
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
    }
}
