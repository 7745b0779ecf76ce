/*
 * Forces the production at a grid position to complete within two seconds, then waits for it.
 * Execute stores the cluster found at Data.X and Data.Y in m_AwaitedCluster. It gives the first
 * production action one recipe output and sets two seconds remaining. OnReport finishes the step
 * when GRID_PRODUCTION_COMPLETE arrives for that same cluster. While the GridProduction feature is
 * locked, the production is resumed for this run and paused again after it completes.
 */
using System;
using System.Collections.Generic;

public class TutorialMaxProductionsAtPosStep : TutorialStep<DTutorialMaxProductionsAtPosStep>
{
    #region FIELDS
    /// <summary>
    /// Set in Execute and compared by reference with the cluster carried by
    /// GRID_PRODUCTION_COMPLETE.
    /// </summary>
    private Cluster m_AwaitedCluster;
    #endregion

    #region CONSTRUCTORS
        public TutorialMaxProductionsAtPosStep(DTutorialMaxProductionsAtPosStep aData) : base(aData)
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

            m_AwaitedCluster = clusterAtPos;

            // Only the first action is changed because the loop breaks after one pass; with no
            // actions nothing is forced, and the step waits for a completion report.
            foreach (GridProductionAction productionAction in productionActions)
            {
                if (!Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.GridProduction))
                {
                    productionAction.Resume();
                }

                // The recipe output quantity is cast to int before it becomes the amount waiting
                // to be gathered.
                productionAction.WaitingToBeGatheredQty = (int)productionAction.ProdRecipeConfig.Out.Quantity;
                productionAction.SetTimeRemaining(new TimeSpan(0, 0, 2));
                break;
            }
        }

        public override void OnReport(CDDispatch aCDDispatch)
        {
            CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
            if (dispatchId == CDDispatchId.GRID_PRODUCTION_COMPLETE)
            {
                Cluster clusterComplete = (Cluster)aCDDispatch.m_Params[0];
                if (clusterComplete == m_AwaitedCluster)
                {
                    if (!Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.GridProduction))
                    {
                        PauseProductions(clusterComplete);
                    }

                    NotifyCurrentStepFinished();
                }
            }
        }

        /// <summary>
        /// Pauses only the first action, the same one Execute resumed while the feature was locked.
        /// </summary>
        private void PauseProductions(Cluster aCluster)
        {
            List<GridProductionAction> productionActions = Manager.Cluster.GetGridProductionActions(aCluster);

            foreach (GridProductionAction productionAction in productionActions)
            {
                productionAction.Pause();
                break;
            }
        }

        private Grid GetDataGrid()
        {
            return Manager.Grid.GetGridByTemplate(TemplateConfig.GetGrid(Data.Grid.Id));
        }
    #endregion
}
