/*
 * Shows a shuttle that is still being built. Refresh takes the build action, puts the output
 * shuttle's card sprite into the image it is given, prices the speed-up button from the time left,
 * and registers StandardUpdate with the normal update loop. Each update then rewrites the
 * remaining-time text and re-prices the button. When the action is finished or cleared, the update
 * unregisters itself. The speed-up button completes the action at once, claim executes it and
 * broadcasts its removal, and cancel reopens the shuttle builder with the action.
 */
using UnityEngine;
using UnityEngine.UI;

//-------------------------------------------------------------------------
public class BuildingShuttleDisplay : MonoBehaviour
{
    [Header("Build Shuttle")]
    [SerializeField]
    TransactionButton m_SpeedUpButton = null;
    [SerializeField]
    TMPro.TextMeshProUGUI m_RemainingTime = null;
    [SerializeField] TemplateItemLot m_ButtonPrice = default(TemplateItemLot);

    /// <summary>
    /// Set by Refresh and set back to null by OnClaimClicked; StandardUpdate treats null as the
    /// signal to stop ticking.
    /// </summary>
    ShipBuildAction m_ShipBuildAction = null;

    public ShipBuildAction ShipBuildAction { get { return m_ShipBuildAction; } }
    public TransactionButton SpeedUpButton { get { return m_SpeedUpButton; } }
    //-------------------------------------------------------------------------
    //Build Shuttle
    public void Refresh(BaseTimedAction aBaseTimedAction, Image aShuttleImage)
    {
        // A direct cast, so a timed action of another type throws here instead of becoming null.
        m_ShipBuildAction = (ShipBuildAction)aBaseTimedAction;
        if (m_ShipBuildAction == null) { Debug.LogError("BuildingShuttleDisplay::Setup, m_ShipBuildAction is null"); }

        TShuttle shuttle = (TShuttle)m_ShipBuildAction.ProdRecipeConfig.GetTItemOut();

        aShuttleImage.sprite = AssetDictionaryUtil.GetCardSprite(shuttle.AssetDictKey);
        TBracketCostTable speedUpBracketTable = TemplateConfig.GetBracketCostTable(TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id);
        // The price comes from the global default speed-up bracket table, evaluated at the
        // remaining build time in seconds.
        int price = speedUpBracketTable.MathIntervalFunction.GetValueInt(m_ShipBuildAction.GetTimeRemaining().TotalSeconds);
        m_SpeedUpButton.Setup("ShuttleBay Screen", "Speed up crafting shuttle",
                              price, TemplateConfig.GetCurrency(speedUpBracketTable.Currency.Id),
                              OnAccelerateBuildClicked);

        // Starts per-update ticking, which stops when StandardUpdate sees the action finished or
        // cleared, or when the object is destroyed.
        Manager.Update.Register(EUpdateType.Normal, StandardUpdate);
    }

    //-------------------------------------------------------------------------
    void OnDestroy()
    {
        // Manager.Update can already be gone during teardown, so it is checked before
        // unregistering.
        if (Manager.Update != null)
        {
            Manager.Update.Unregister(EUpdateType.Normal, StandardUpdate);
        }
    }

    public void StandardUpdate()
    {
        // Unregisters from inside its own callback once there is nothing left to count down, for
        // example right after OnClaimClicked nulls the action.
        if (m_ShipBuildAction == null || m_ShipBuildAction.IsFinished)
        {
            Manager.Update.Unregister(EUpdateType.Normal, StandardUpdate);
            return;
        }

        m_RemainingTime.text = m_ShipBuildAction.GetTimeRemainingInText();

        // Same pricing as in Refresh, repeated on each update so the button price follows the
        // shrinking remaining time.
        TBracketCostTable speedUpBracketTable = TemplateConfig.GetBracketCostTable(TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id);
        int price = speedUpBracketTable.MathIntervalFunction.GetValueInt(m_ShipBuildAction.GetTimeRemaining().TotalSeconds);
        m_SpeedUpButton.UpdatePrice(price, TemplateConfig.GetCurrency(speedUpBracketTable.Currency.Id));
    }

    //-------------------------------------------------------------------------
    void OnAccelerateBuildClicked()
    {
        // Handed to the speed-up button as its callback in Refresh.
        m_ShipBuildAction.ExecuteNow();
    }

    //-------------------------------------------------------------------------
    public void OnClaimClicked()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.WOW_MOMENT_CLAIM_REWARD);
        // Executes the action once, then broadcasts its removal from the timed actions. The
        // reference is then dropped, so the next StandardUpdate unregisters.
        m_ShipBuildAction.Execute(1);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, m_ShipBuildAction);
        m_ShipBuildAction = null;
    }

    //-------------------------------------------------------------------------
    public void OnCancelMenuClicked()
    {
        // Passes true and the current action to the builder screen;
        // PanelShuttleHangar.OnBuildClicked opens the same screen with false only.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.ShuttleBuilder, new object[] { true, m_ShipBuildAction });
    }
}
