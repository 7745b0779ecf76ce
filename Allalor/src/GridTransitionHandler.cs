/*
 * Runs the swipe-driven switch between grids as a state machine on Manager.Grid.GridState. A swipe
 * made while Idle and away from UI, toward an index the grid manager offers, broadcasts a
 * GRID_TRANSITION command with that index. StartTransition then rotates the camera out. Each
 * GRID_ROTATION report, sent when a rotation lerp ends, moves the state from InTransitOut to
 * InTransitHalfway to InTransitIn and back to Idle. The halfway step hides the grid and snaps the
 * camera to the opposite angle, the next step shows the new grid, and the last step reports
 * GRID_TRANSITION with the current index.
 */
using Allalor.Igloo.ExtensionMethods.Dotnet;
using UnityEngine;

public class GridTransitionHandler : MonoBehaviour, ICDCommandListener, ICDReportListener
{
    /// <summary>
    /// Target X angle in degrees; TransitionDirection sets its sign.
    /// </summary>
    public float m_LerpAngleToNewGrid = 80f;
    /// <summary>
    /// Total transition time; the rotate-out leg uses half of it and the snap back takes 0.
    /// </summary>
    public float m_LerpTimeToNewGrid = 1f;
    public float TransitionDirection = 1f;

    void Awake()
    {
        Manager.Grid.GridTransitionHandler = this;
        RegisterListener();
    }

    private void OnDestroy()
    {
        if (Manager.CDCore.IsNotNullExt())
        {
            UnregisterListener();
        }
    }

    private void RegisterListener()
    {
        Manager.CDCore.Register((ICDCommandListener) this);
        Manager.CDCore.Register((ICDReportListener) this);
    }

    private void UnregisterListener()
    {
        Manager.CDCore.Unregister((ICDCommandListener) this);
        Manager.CDCore.Unregister((ICDReportListener) this);
    }

    public void OnCommand(CDDispatch aDispatch)
    {
        switch (aDispatch.m_DispatchID)
        {
            case CDDispatchId.GRID_TRANSITION:
                StartTransition((int) aDispatch.m_Params[0]);
                break;
        }
    }

    public void OnReport(CDDispatch aDispatch)
    {
        switch (aDispatch.m_DispatchID)
        {
            case CDDispatchId.INPUT_SWIPE:
                TouchExt touch = (TouchExt) aDispatch.m_Params[2];
                // Requiring Idle means swipes are ignored during a transition, because
                // StartTransition moves the state off Idle.
                if (!touch.IsFirstPointOverUI && !ScreenManager.IsOverUI(touch.FingerId) &&
                    Manager.Grid.GridState == GridManager.EGridState.Idle)
                {
                    ESwipeDir sd = (ESwipeDir) aDispatch.m_Params[0];

                    // Up moves only to a higher index and uses direction -1; down moves only to a
                    // lower index and uses +1.
                    if (sd == ESwipeDir.Up)
                    {
                        if (Manager.Grid.GetGridSwipeUpIndex() > Manager.Grid.CurrentGridIndex)
                        {
                            TransitionDirection = -1;
                            Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_TRANSITION,
                                Manager.Grid.GetGridSwipeUpIndex());
                        }
                    }
                    else if (sd == ESwipeDir.Down)
                    {
                        if (Manager.Grid.GetGridSwipeDownIndex() < Manager.Grid.CurrentGridIndex)
                        {
                            TransitionDirection = +1;
                            Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_TRANSITION,
                                Manager.Grid.GetGridSwipeDownIndex());
                        }
                    }
                }

                break;
            case CDDispatchId.GRID_ROTATION:
                // Reports from rotations made outside a transition match no branch and are
                // ignored.
                if (Manager.Grid.GridState == GridManager.EGridState.InTransitOut)
                {
                    OnTransitOut();
                }
                else if (Manager.Grid.GridState == GridManager.EGridState.InTransitHalfway)
                {
                    OnTransitHalfway();
                }
                else if (Manager.Grid.GridState == GridManager.EGridState.InTransitIn)
                {
                    OnTransitIn();
                }
                break;
        }
    }

    void StartTransition(int aNextGridIndex)
    {
        Manager.Grid.m_NextGridIndex = aNextGridIndex;
        Manager.Grid.GridState = GridManager.EGridState.InTransitOut;
        // Example with the defaults after a swipe up: the camera rotates to -80 over 0.5 s, then
        // snaps to 80.
        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_ROTATION, m_LerpAngleToNewGrid * TransitionDirection,
            m_LerpTimeToNewGrid / 2);
    }

    void OnTransitOut()
    {
        Manager.Grid.GridState = GridManager.EGridState.InTransitHalfway;
        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_HIDE, -1);
        // A zero duration finishes on the first Update frame, and its report moves the state on to
        // InTransitIn.
        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_ROTATION, -m_LerpAngleToNewGrid * TransitionDirection, 0f);
    }

    void OnTransitHalfway()
    {
        Manager.Grid.GridState = GridManager.EGridState.InTransitIn;
        // InTransitIn ends on the next GRID_ROTATION report.
        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_SHOW, Manager.Grid.m_NextGridIndex);
    }

    void OnTransitIn()
    {
        Manager.Grid.GridState = GridManager.EGridState.Idle;
        Manager.CDCore.BroadcastReport(CDDispatchId.GRID_TRANSITION, Manager.Grid.CurrentGridIndex);
    }
}
