/*
 * Places a race on a grid node without waiting for its construction timer. Execute checks the node
 * at Data.X and Data.Y on the Data.Grid grid and, if it can be built on, broadcasts
 * GRID_NODE_RACE_CONSTRUCTION_START. When the matching start report arrives, OnReport stores the
 * node in m_NodeToWaitFor, broadcasts the construction end for it and removes its pending
 * ConstructionAction. The step finishes once the end report for that node comes back.
 */
using UnityEngine;

public class TutorialPlaceRaceStep : TutorialStep<DTutoriaPlaceRaceStep>
{
    #region FIELDS
    private Node m_NodeToWaitFor;
    #endregion

    #region CONSTRUCTORS
    public TutorialPlaceRaceStep(DTutoriaPlaceRaceStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        Grid dataGrid = GetDataGrid();
        Node node = dataGrid.GetNode(Data.X, Data.Y);

        // Each invalid case (missing node, already inhabited, space waste) logs an error and
        // finishes the step without placing anything, rather than waiting for a start report this
        // step never requested.
        if (node == null)
        {
            Debug.LogError("TutorialPlaceRaceStep::Can't retrieve node (" + Data.X + ", " + Data.Y + ") in Grid '" + Data.Grid.Id + "'");
            NotifyCurrentStepFinished();
            return;
        }

        if (node.IsInhabited)
        {
            Debug.LogError("TutorialPlaceRaceStep::node (" + Data.X + ", "+Data.Y+") in Grid '"+Data.Grid.Id+"' is already inhabited");
            NotifyCurrentStepFinished();
            return;
        }

        if (node.Data is SpaceWasteNodeData)
        {
            Debug.LogError("TutorialPlaceRaceStep::node (" + Data.X + ", " + Data.Y + ") in Grid '" + Data.Grid.Id + "' is waste");
            NotifyCurrentStepFinished();
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START, Data.Race.Id, GetDataGrid(), Grid.GetPositionId(Data.X, Data.Y));
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        switch (dispatchId)
        {
            case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START:
                string race = (string)aCDDispatch.m_Params[0];
                Node node = (Node)aCDDispatch.m_Params[1];

                // All three must match: the race id, the grid resolved from the template, and the
                // position id computed from Data.X and Data.Y; construction starts elsewhere are
                // ignored.
                if (race == Data.Race.Id && node.Grid == GetDataGrid() && node.PositionId == Grid.GetPositionId(Data.X, Data.Y))
                {
                    // The node is stored before the end command is broadcast because both the
                    // end-report check and CancelConstructionAction read m_NodeToWaitFor.
                    m_NodeToWaitFor = node;
                    Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END, m_NodeToWaitFor);
                    CancelConstructionAction();
                }
                break;

            case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END:
                Node endNode = (Node)aCDDispatch.m_Params[0];
                if (endNode == m_NodeToWaitFor)
                {
                    NotifyCurrentStepFinished();
                }
                break;
        }
    }

    private void CancelConstructionAction()
    {
        // When no construction action exists for the node, nothing is removed.
        ConstructionAction action = Manager.Grid.GetConstructionAction(GetDataGrid().GridIndex, m_NodeToWaitFor);
        if (action != null)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, action);
        }
    }

    private Grid GetDataGrid()
    {
        return Manager.Grid.GetGridByTemplate(TemplateConfig.GetGrid(Data.Grid.Id));
    }
    #endregion
}
