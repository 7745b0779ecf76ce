using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the reward carried by the deep link the game was opened with (Application.absoluteURL),
/// in the form "scheme://reward?id=TEMPLATE_ID&amp;qty=N", read once the templates are loaded
/// (CONFIG_GAME_UPDATE). When the game starts with a reward, DeepLinkPopup opens; it shows the
/// reward and grants it, then calls Clear. A link without a known item id carries no reward.
/// </summary>
public class DeepLinkManager : AbstractManager, ICDCommandListener, ICDReportListener
{
    string m_RewardId;
    int m_RewardQuantity;

    public bool HasReward
    {
        get { return !string.IsNullOrEmpty(m_RewardId); }
    }

    public override void Register()
    {
        Manager.DeepLinkManager = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "DeepLinkManager");
    }

    public void OnCommand(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.CONFIG_GAME_UPDATE)
        {
            ReadDeepLink(Application.absoluteURL);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.GAME_STARTED && HasReward)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DeepLinkPopup, new PopupConfig());
        }
    }

    /// <summary>
    /// Takes the reward of a deep link; a link without one leaves the current reward as it is.
    /// The quantity defaults to 1.
    /// </summary>
    public void ReadDeepLink(string aUrl)
    {
        Uri uri;
        if (string.IsNullOrEmpty(aUrl) || !Uri.TryCreate(aUrl, UriKind.Absolute, out uri))
        {
            return;
        }

        string id = null;
        int quantity = 1;
        string[] pairs = uri.Query.TrimStart('?').Split('&');
        for (int i = 0; i < pairs.Length; i++)
        {
            string[] pair = pairs[i].Split('=');
            if (pair.Length != 2)
            {
                continue;
            }
            string value = Uri.UnescapeDataString(pair[1]);
            if (pair[0] == "id")
            {
                id = value;
            }
            else if (pair[0] == "qty")
            {
                int.TryParse(value, out quantity);
            }
        }

        if (string.IsNullOrEmpty(id) || !TemplateConfig.TemplateItems.ContainsKey(id) || quantity <= 0)
        {
            Debug.LogWarning("DeepLinkManager :: no reward in the deep link " + aUrl);
            return;
        }

        m_RewardId = id;
        m_RewardQuantity = quantity;
    }

    public TItem GetRewardTemplate()
    {
        return HasReward ? TemplateConfig.GetItem(m_RewardId) : null;
    }

    public int GetRewardQuantity()
    {
        return m_RewardQuantity;
    }

    /// <summary>
    /// A new inventory item of the reward's template, to be added with ITEM_ADD.
    /// </summary>
    public BaseItem GetRewardItem()
    {
        return HasReward ? Manager.Inventory.Create(m_RewardId) : null;
    }

    public void Clear()
    {
        m_RewardId = null;
        m_RewardQuantity = 0;
    }
}
