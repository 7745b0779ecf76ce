/*
 * Gathers the production cluster at a grid position when one of its productions is full, then
 * finishes in the same call. The cluster is found from Data.X and Data.Y on the grid resolved from
 * the Data.Grid template, and at most one CLUSTER_GATHERED command is broadcast.
 */
using System.Collections.Generic;

public class TutorialGatherIfNeedBe : TutorialStep<DTutorialGatherIfNeedBe>
{
    #region CONSTRUCTORS
    public TutorialGatherIfNeedBe(DTutorialGatherIfNeedBe aData) : base(aData)
    {
    }

    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        int positionId = Grid.GetPositionId(Data.X, Data.Y);
        Cluster clusterAtPos = Manager.Cluster.GetClusterAtPos((IGrid)GetDataGrid(), positionId);

        List<GridProductionAction> productionActions = Manager.Cluster.GetGridProductionActions(clusterAtPos);
        foreach (GridProductionAction productionAction in productionActions)
        {
            // A production counts as full when its waiting quantity equals ProductionLimit; the
            // first full one triggers the gather and the loop stops, so the cluster is gathered
            // once.
            if (productionAction.WaitingToBeGatheredQty == productionAction.ProductionLimit)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.CLUSTER_GATHERED, clusterAtPos);
                break;
            }
        }

        NotifyCurrentStepFinished();
    }
    
    private Grid GetDataGrid()
    {
        return Manager.Grid.GetGridByTemplate(TemplateConfig.GetGrid(Data.Grid.Id));
    }

    #endregion
}
