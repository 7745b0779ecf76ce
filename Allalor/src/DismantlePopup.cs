/*
 * Setup reads a DismantleConfig, hands its PopupConfig to the base popup, keeps the item and fills
 * the resource container with one pooled panel per lot that Manager.Inventory.GetDismantleResult
 * returns for it. Confirming broadcasts DISMANTLE_ITEM with the kept item before the base confirm
 * runs, and OnDestroy gives the panels back to the pool.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Confirms dismantling an equipment item and shows the resources it gives back. Confirming sends
/// DISMANTLE_ITEM [item] (InventoryManager removes it and adds the resources).
/// </summary>
public class DismantlePopup : BasePopup
{
    /// <summary>
    /// Opening info: the popup texts, the item and the resources title.
    /// </summary>
    public class DismantleConfig
    {
        public PopupConfig m_PopupConfig;
        public BaseContainerEquipable m_DismantleItem;
        public string m_ResourceTxt;
    }

    [SerializeField] private TextMeshProUGUI m_ResourceText;
    [SerializeField] private RectTransform m_ResourceContainer;

    private BaseContainerEquipable m_DismantleItem;
    private readonly List<PanelResourceContent> m_ResourcePanels = new List<PanelResourceContent>();

    public override void Setup(object aInfo)
    {
        DismantleConfig config = (DismantleConfig)aInfo;
        base.Setup(config.m_PopupConfig);
        m_DismantleItem = config.m_DismantleItem;

        if (m_ResourceText != null)
        {
            m_ResourceText.text = config.m_ResourceTxt;
        }

        if (m_DismantleItem != null && m_ResourceContainer != null)
        {
            // Skipped when there is no item or no container, so the popup can open with texts
            // only.
            List<TemplateItemLot> result = Manager.Inventory.GetDismantleResult(m_DismantleItem);
            for (int i = 0; i < result.Count; i++)
            {
                PanelResourceContent panel = Manager.Pool.GetFromPool(PoolObjectId.InventoryIcon) as PanelResourceContent;
                // Lot quantities are floats and are rounded up for display, e.g. 2.3 shows 3.
                panel.SetupForBuyMissingResources(result[i].GetItem(), Mathf.CeilToInt(result[i].Quantity));
                panel.transform.SetParent(m_ResourceContainer, false);
                m_ResourcePanels.Add(panel);
            }
        }
    }

    public override void BtnConfirm_OnClick()
    {
        if (m_DismantleItem != null)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.DISMANTLE_ITEM, m_DismantleItem);
            // Cleared so that a second confirm sends no second DISMANTLE_ITEM for the same item.
            m_DismantleItem = null;
        }
        base.BtnConfirm_OnClick();
    }

    private void OnDestroy()
    {
        // Entries that Unity already destroyed compare equal to null and are skipped instead of
        // being returned.
        for (int i = 0; i < m_ResourcePanels.Count; i++)
        {
            if (m_ResourcePanels[i] != null)
            {
                m_ResourcePanels[i].ReturnToPool();
            }
        }
        m_ResourcePanels.Clear();
    }
}
