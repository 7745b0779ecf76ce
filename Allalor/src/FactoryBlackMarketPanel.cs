/*
 * Picks the prefab for a transaction's category, instantiates it and runs its Setup, returning the
 * card or null. Currency transactions split by type into the IAP hard-currency panel or the normal
 * soft panel. Lootbox and agent transactions get their own prefabs, and bundles produce a card
 * only when featured.
 */
using UnityEngine;

public class FactoryBlackMarketPanel : MonoBehaviour
{
    [SerializeField] private BlackMarketIAPPanel m_PrefabHardPanel = null;
    [SerializeField] private BlackMarketNormalPanel m_PrefabSoftPanel = null;
    [SerializeField] private BlackMarketNormalPanel m_PrefabAgentPanel = null;
    [SerializeField] private BlackMarketLootBoxPanel m_PrefabLootBoxPanel = null;
    [SerializeField] private BlackMarketBundlePanel m_PrefabBundlePanel = null;

    public BlackMarketPanel CreateCardFromTransaction(TTransaction aTransaction)
    {
        switch (aTransaction.TransactionCategory)
        {
            case ETransactionCategory.Currency:
                {
                    if(aTransaction is TTransactionIAP)
                    {
                        return Create(m_PrefabHardPanel, aTransaction);
                    }
                    else
                    {
                        return Create(m_PrefabSoftPanel, aTransaction);
                    }                
                }
            case ETransactionCategory.LootBox:
                return Create(m_PrefabLootBoxPanel, aTransaction);
            case ETransactionCategory.Agent:
                return Create(m_PrefabAgentPanel, aTransaction);
            case ETransactionCategory.Bundle:
            {
                if(aTransaction.IsFeatured)
                {
                    return Create(m_PrefabBundlePanel, aTransaction);
                }
                // A bundle that is not featured falls through to return null, as does any category
                // without a case, so callers must handle a missing card.
                break;
            }
        }

        return null;
    }

    private BlackMarketPanel Create<T>(T aPrefab, TTransaction aTransaction) where T : BlackMarketPanel
    {
        // Uses Unity's object truth test, which is false for a null or destroyed prefab. Each
        // failure is logged and null is returned.
        if (aPrefab)
        {
            T panel = Instantiate(aPrefab);
            if (panel)
            {
                // Setup runs on the new instance before it is returned.
                panel.Setup(aTransaction);
                return panel;
            }

            Debug.LogError("BlackMarketPanel :: Create :: Prefab " + aPrefab + "cannot be instantiated!");
        }
        else
        {
            Debug.LogError("BlackMarketPanel :: Create :: Prefab " + aPrefab + "not found!");
        }

        return null;
    }
}
