using UnityEngine;

/// <summary>
/// The districts of Alpha, over the grid screen. A tap on a district's label (DistrictLabel3D)
/// goes to a bought district's grid and offers an unlocked one in the BuyPopup, whose transaction
/// button pays before its confirm buys the district; a locked one is refused.
/// </summary>
public class DistrictScreen : BaseScreen
{
    public override void OnReport(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.INPUT_TAP)
        {
            OnInputTap((TouchExt)aCDDispatch.m_Params[0]);
        }

        base.OnReport(aCDDispatch);
    }

    private void OnInputTap(TouchExt aTouch)
    {
        RaycastHit l_Hit;
        if (aTouch.IsOverUI() || Camera.main == null || !Physics.Raycast(Camera.main.ScreenPointToRay(aTouch.Position), out l_Hit, Mathf.Infinity))
        {
            return;
        }

        DistrictLabel3D l_Label = l_Hit.collider.GetComponentInParent<DistrictLabel3D>();
        Grid l_Grid = l_Label != null ? Manager.Grid[l_Label.GridId] : null;
        if (l_Grid == null || l_Grid.State == Grid.EState.Locked)
        {
            return;
        }

        if (l_Grid.State == Grid.EState.Bought)
        {
            // As the navigation bar's grid button: the district screen closes over the grid screen.
            if (l_Grid.GridIndex != Manager.Grid.CurrentGridIndex)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_TRANSITION, l_Grid.GridIndex);
            }
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.DistrictScreen);
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BuyPopup, BuyPopupConfig.CreateBuyDistrictPopupConfig(l_Grid.GridIndex, aResponse =>
        {
            if (aResponse == EScreenResponse.Okay)
            {
                l_Grid.Buy();
                Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
            }
        }));
    }
}
