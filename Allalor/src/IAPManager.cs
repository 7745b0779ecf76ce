using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the store (Unity IAP). Once the templates are loaded
/// (CONFIG_GAME_UPDATE) it initialises the store with one consumable product per IAP transaction
/// template, by its UnifiedId. IAP_BUY [TTransactionIAP] starts a purchase; its
/// outcome is reported as IAP_BUY [transaction, success, product, error]. Nothing is granted here:
/// the listeners of that report (ShopModule, PopupStarterKit) grant a paid purchase.
/// </summary>
public class IAPManager : AbstractManager, ICDCommandListener, IStoreListener
{
    IStoreController m_StoreController;

    /// <summary>
    /// The transaction whose purchase the store is processing; one at a time.
    /// </summary>
    TTransactionIAP m_PendingTransaction;

    public override void Register()
    {
        Manager.IAP = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "IAPManager");
    }

    void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        List<TTransaction> transactions = TemplateConfig.GetAllTransactions();
        for (int i = 0; i < transactions.Count; i++)
        {
            TTransactionIAP transactionIAP = transactions[i] as TTransactionIAP;
            if (transactionIAP != null && !string.IsNullOrEmpty(transactionIAP.UnifiedId))
            {
                builder.AddProduct(transactionIAP.UnifiedId, ProductType.Consumable);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// The store's product for this id, or null while the store is not initialised or when it
    /// does not know the id.
    /// </summary>
    public Product GetProductFromUnifiedId(string aUnifiedId)
    {
        if (m_StoreController == null)
        {
            return null;
        }
        return m_StoreController.products.WithID(aUnifiedId);
    }

    /// <summary>
    /// False while the store is not initialised (no store, no connection).
    /// </summary>
    public bool IsAvailableForPurchase()
    {
        return m_StoreController != null;
    }

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.CONFIG_GAME_UPDATE:
                if (m_StoreController == null)
                {
                    InitializePurchasing();
                }
                break;
            case CDDispatchId.IAP_BUY:
                Buy((TTransactionIAP)aCDDispatch.m_Params[0]);
                break;
        }
    }

    void Buy(TTransactionIAP aTransaction)
    {
        Product product = GetProductFromUnifiedId(aTransaction.UnifiedId);
        if (product == null || !product.availableToPurchase)
        {
            ReportPurchase(aTransaction, false, product, "ProductUnavailable");
            return;
        }
        if (m_PendingTransaction != null)
        {
            ReportPurchase(aTransaction, false, product, "ExistingPurchasePending");
            return;
        }

        m_PendingTransaction = aTransaction;
        m_StoreController.InitiatePurchase(product);
    }

    void ReportPurchase(TTransactionIAP aTransaction, bool aSuccess, Product aProduct, string aError)
    {
        Manager.CDCore.BroadcastReport(CDDispatchId.IAP_BUY, aTransaction, aSuccess, aProduct, aError);
    }

    /// <summary>
    /// The pending transaction if it is for this product, else the transaction template with this
    /// UnifiedId (a purchase the store resumed).
    /// </summary>
    TTransactionIAP TakeTransaction(Product aProduct)
    {
        TTransactionIAP transaction = m_PendingTransaction;
        m_PendingTransaction = null;
        if (transaction != null && transaction.UnifiedId == aProduct.definition.id)
        {
            return transaction;
        }

        List<TTransaction> transactions = TemplateConfig.GetAllTransactions();
        for (int i = 0; i < transactions.Count; i++)
        {
            TTransactionIAP transactionIAP = transactions[i] as TTransactionIAP;
            if (transactionIAP != null && transactionIAP.UnifiedId == aProduct.definition.id)
            {
                return transactionIAP;
            }
        }
        return null;
    }

    #region IStoreListener

    public void OnInitialized(IStoreController aController, IExtensionProvider aExtensions)
    {
        m_StoreController = aController;
        Manager.CDCore.BroadcastReport(CDDispatchId.IAP_LAUNCH, true);
    }

    public void OnInitializeFailed(InitializationFailureReason aError)
    {
        Debug.LogWarning("IAPManager :: store initialisation failed: " + aError);
        Manager.CDCore.BroadcastReport(CDDispatchId.IAP_LAUNCH, false);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs aArgs)
    {
        TTransactionIAP transaction = TakeTransaction(aArgs.purchasedProduct);
        if (transaction != null)
        {
            ReportPurchase(transaction, true, aArgs.purchasedProduct, string.Empty);
        }
        else
        {
            Debug.LogWarning("IAPManager :: no transaction for product " + aArgs.purchasedProduct.definition.id);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product aProduct, PurchaseFailureReason aReason)
    {
        TTransactionIAP transaction = TakeTransaction(aProduct);
        ReportPurchase(transaction, false, aProduct, aReason.ToString());
    }

    #endregion
}
