/*
 * Groups same-race grid positions into clusters for each grid and keeps a map from each (grid,
 * position) to the cluster that owns it. Grid refresh commands and construction-start reports feed
 * RefreshPositions, which takes positions out of their old clusters, joins new race nodes to a
 * neighbouring cluster or a new one, merges clusters a node connects and splits clusters a removal
 * may have broken. It then revalidates outskirts, updates links, refreshes productions and
 * broadcasts CLUSTER_REFRESH. Clusters that become empty wait in m_BeingRemovedClusters until link
 * refresh severs and drops them. Link and production work is delegated to the two handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Allalor.Igloo.ExtensionMethods.Dotnet;

/// <summary>
/// Manager for cluster operations. Manages race clusters. This is the DATA brain for all clusters in a given island.
/// When clusters have been init or modified, it'll notify our favorite observer!
/// </summary>
public class ClusterManager : AbstractManager, ICDCommandListener, ICDReportListener
{

    /// <summary>
    /// Built in the constructor with this manager passed in, so it exists before Register or Init
    /// run.
    /// </summary>
    private readonly ClusterLinkHandler m_ClusterLinkHandler;
    /// <summary>
    /// Set through Unity serialization rather than in code, unlike the link handler.
    /// </summary>
    [SerializeField]
    private ClusterProductionHandler m_ClusterProductionHandler;

    /// <summary>
    /// Every live cluster: CreateNewCluster adds to it and RemoveCluster takes from it.
    /// Race-neighbour queries and GatherAllClusters iterate it.
    /// </summary>
    private readonly HashSet<Cluster> m_AllClusters = new HashSet<Cluster>();

    //DONT forget to remove this dictionary here, if the cluster is gone! :(
    private readonly DualKeyDictionary<Grid, int, Cluster> m_PositionOwner = new DualKeyDictionary<Grid, int, Cluster>();

    //Keep track of cluster being deleted so we can remove the ref from the links.
    private readonly HashSet<Cluster> m_BeingRemovedClusters = new HashSet<Cluster>();

    public ClusterManager()
    {
        m_ClusterLinkHandler = new ClusterLinkHandler(this);
    }

    public override void Register()
    {
        Manager.Cluster = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "ClusterManager");
    }

    /// <summary>
    /// Looks the Grid up again in Manager.Grid by aGrid.GridIndex, so the map is keyed by the
    /// manager's own Grid object and not by the IGrid passed in. Returns null when no cluster owns
    /// the position.
    /// </summary>
    public Cluster GetClusterAtPos(IGrid aGrid, int aPos)
    {
        Cluster cluster = null;
        Grid grid = Manager.Grid[aGrid.GridIndex];
        if (m_PositionOwner[grid].ContainsKey(aPos))
        {
            cluster = m_PositionOwner[grid][aPos];
        }
        return cluster;
    }
    
    public Cluster GetClusterAtPos(int aPos)
    {
        Cluster cluster = null;
        if (m_PositionOwner[Manager.Grid.CurrentGrid].ContainsKey(aPos))
        {
            cluster = m_PositionOwner[Manager.Grid.CurrentGrid][aPos];
        }
        return cluster;
    }

    /// <summary>
    /// Listeners are registered before base.Init runs, and MANAGER_READY_TO_RUN is reported only
    /// after it finishes.
    /// </summary>
    public override IEnumerator Init()
    {
        RegisterListener();

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "ClusterManager");
    }

    private void OnDestroy()
    {
        // Unregistration is skipped when CDCore no longer exists at destroy time.
        if (Manager.CDCore.IsNotNullExt())
        {
            UnregisterListener();
        }
    }

    private void RegisterListener()
    {
        Manager.CDCore.Register((ICDCommandListener)this);
        Manager.CDCore.Register((ICDReportListener)this);
    }

    private void UnregisterListener()
    {
        Manager.CDCore.Unregister((ICDCommandListener)this);
        Manager.CDCore.Unregister((ICDReportListener)this);
    }

    public void OnCommand(CDDispatch aDispatch)
    {
        var id = aDispatch.m_DispatchID;
        switch (id)
        {
            // Params are [0] the position set and [1] the Grid. The grid's neighbourhood is
            // recalculated before the clusters are rebuilt, and the same report is re-broadcast
            // afterwards.
            case CDDispatchId.GRID_NODE_REFRESH:
                {
                    HashSet<int> posToRefresh = (HashSet<int>)aDispatch.m_Params[0];
                    Grid grid = (Grid)aDispatch.m_Params[1];                    

                    grid.RecalculateNeighborhoodForNodePos(posToRefresh);
                    RefreshPositions(grid.GridIndex, posToRefresh);
                    Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_REFRESH, posToRefresh, grid);
                }
                break;
            // The param order is reversed here: [0] is a grid index and [1] the position set.
            // Production refresh is skipped, but the report still goes out under
            // GRID_NODE_REFRESH.
            case CDDispatchId.GRID_NODE_REFRESH_ON_LOAD:
                {
                    int gridIndex = (int)aDispatch.m_Params[0];
                    HashSet<int> posToRefresh = (HashSet<int>)aDispatch.m_Params[1];
                    Manager.Grid[gridIndex].RecalculateNeighborhoodForNodePos(posToRefresh);
                    RefreshPositions(gridIndex, posToRefresh, false);
                    Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_REFRESH, posToRefresh, Manager.Grid[gridIndex]);
                }
                break;
        }
    }

    public void OnReport(CDDispatch aDispatch)
    {
        var id = aDispatch.m_DispatchID;
        switch (id)
        {
            // Param [1] is the Node, and its single position is refreshed with production refresh
            // on.
            case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START:
                {
                    Node node = (Node)aDispatch.m_Params[1];
                    int gridIndex = node.GridId;

                    HashSet<int> posToRefresh = new HashSet<int>();
                    posToRefresh.Add(node.PositionId);
                    RefreshPositions(gridIndex, posToRefresh);

                }
                break;
            case CDDispatchId.GAME_FEATURE_UNLOCKED:
                // Productions started while grid production was locked wait for it.
                if ((EGameFeature)aDispatch.m_Params[0] == EGameFeature.GridProduction)
                {
                    m_ClusterProductionHandler.ResumeProductions();
                }
                break;
        }
    }

    /// <summary>
    /// The race filter is on the second argument. The result holds clusters of aNeighborRace whose
    /// links reach a cluster of aRaceId.
    /// </summary>
    public List<Cluster> GetClustersRaceNeighboringRace(string aRaceId, string aNeighborRace)
    {
        var clusters = new List<Cluster>();
        foreach (var cluster in m_AllClusters)
        {
            if (cluster.RaceId == aNeighborRace && m_ClusterLinkHandler.IsClusterHasNeighborRace(cluster, aRaceId))
            {
                clusters.Add(cluster);
            }
        }
        return clusters;
    }

    /// <summary>
    /// Example: a position changes from race A to race B. RefreshPositionWithRace takes it out of
    /// its A cluster, records it in removedPoses, queues its node in newNodes and returns the A
    /// cluster. CreateOrAppendToClusters then places the node into a B cluster, and CheckForSplits
    /// looks around the position to see whether the A cluster came apart. Neighbour clusters are
    /// gathered both before and after links are rechecked, so clusters that lose a link and
    /// clusters that gain one are both refreshed and broadcast.
    /// </summary>
    private void RefreshPositions(int aGridIndex, HashSet<int> aPositionsToRefresh, bool aRefreshProduction = true)
    {
        var clusterToRefresh = new HashSet<Cluster>();
        var newNodes = new HashSet<Node>();
        var removedPoses = new HashSet<int>();
        Grid grid = Manager.Grid[aGridIndex];
        foreach (var pos in aPositionsToRefresh)
        {
            Node node = grid.GetNode(pos.XPos(), pos.YPos());
            // An empty race means the position is now vacant, so it is only removed. The node can
            // be null only in that case, which keeps null out of newNodes.
            Cluster cluster = RefreshPositionWithRace(grid, pos, node != null && node.Data != null ? node.Data.Race : string.Empty, newNodes, node, removedPoses);
            if (cluster != null)
            {
                clusterToRefresh.Add(cluster);
            }
        }

        CreateOrAppendToClusters(newNodes, clusterToRefresh);
        // Splits are checked after the new nodes are placed, so the ownership seen around removed
        // positions is already up to date.
        clusterToRefresh.UnionWith(CheckForSplits(grid, removedPoses));

        RefreshClusters(clusterToRefresh);

        HashSet<Cluster> neighborClusters = GetNeighborClustersToRefreshList(clusterToRefresh);

        RefreshClusterLinks(clusterToRefresh);

        neighborClusters.UnionWith(GetNeighborClustersToRefreshList(clusterToRefresh));
        clusterToRefresh.UnionWith(neighborClusters);
        if (aRefreshProduction)
        {
            var allClustersToRefreshProduction = new HashSet<Cluster>(clusterToRefresh);
            allClustersToRefreshProduction.UnionWith(m_BeingRemovedClusters);

            m_ClusterProductionHandler.RefreshProductions(allClustersToRefreshProduction);
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.CLUSTER_REFRESH, clusterToRefresh);

    }

    private HashSet<Cluster> GetNeighborClustersToRefreshList(HashSet<Cluster> aClusterToRefresh)
    {
        HashSet<Cluster> neighbors = new HashSet<Cluster>();
        foreach (Cluster cluster in aClusterToRefresh)
        {
            neighbors.UnionWith(m_ClusterLinkHandler.GetNeighborsOfCluster(cluster));
        }
        return neighbors;
    }

    public HashSet<Cluster> GetNeighborCluster(Cluster aCluster)
    {
        return m_ClusterLinkHandler.GetNeighborsOfCluster(aCluster);
    }

    /// <summary>
    /// Emptied clusters are severed and unregistered before live clusters are rechecked, and the
    /// queue is cleared at the end, whether or not it held anything.
    /// </summary>
    private void RefreshClusterLinks(HashSet<Cluster> aClusterToRefresh)
    {
        if (aClusterToRefresh.Count == 0 && m_BeingRemovedClusters.Count == 0)
        {
            return;
        }
        //Remove link from the removed cluster
        foreach (Cluster cluster in m_BeingRemovedClusters)
        {
            m_ClusterLinkHandler.SeverLinksWithCluster(cluster);
            //stop owning the cluster
            RemoveCluster(cluster);
        }

        //add if not
        foreach (Cluster cluster in aClusterToRefresh)
        {
            m_ClusterLinkHandler.CheckLinksWithCluster(cluster);
        }
        m_BeingRemovedClusters.Clear();
    }

    /// <summary>
    /// The shared revalidatedClusters set means each cluster is split-checked at most once per
    /// refresh, even when several removed positions touch it.
    /// </summary>
    private HashSet<Cluster> CheckForSplits(Grid aGrid, HashSet<int> aRemovedPoses)
    {
        HashSet<Cluster> revalidatedClusters = new HashSet<Cluster>();
        if (aRemovedPoses.Count == 0)
        {
            return revalidatedClusters;
        }
        foreach (var pos in aRemovedPoses)
        {
            CheckForSplits(aGrid, pos, revalidatedClusters);
        }
        return revalidatedClusters;
    }

    private void RefreshClusters(HashSet<Cluster> aClusterToRefresh)
    {
        if (aClusterToRefresh.Count == 0)
        {
            return;
        }

        //Refresh the clusters
        foreach (Cluster cluster in aClusterToRefresh)
        {
            // Clusters emptied during this refresh are skipped because they own no positions left
            // to validate.
            if (m_BeingRemovedClusters.Contains(cluster))
            {
                continue;
            }
            cluster.ValidateOutskirt();
        }
    }

    private void CreateOrAppendToClusters(HashSet<Node> aNodes, HashSet<Cluster> aClusterToRefresh)
    {
        if (aNodes.Count == 0)
        {
            return;
        }
        foreach (var node in aNodes)
        {
            AddToACluster(node, aClusterToRefresh);
        }
    }

    /// <summary>
    /// A cluster met at two or more neighbours of the removed position might now be cut in two
    /// through it. Example: cluster C owns the positions on both sides of the hole. The first
    /// sighting only records C in unknownCluster, and the second runs ValidateClusterNodes. A
    /// cluster that touches the hole only once is never revalidated.
    /// </summary>
    private void CheckForSplits(Grid aGrid, int aPos, HashSet<Cluster> aRevalidatedClusters)
    {
        HashSet<Cluster> unknownCluster = new HashSet<Cluster>();
        var neighborPoses = Grid.GetNeighborPositionsAll(aPos.XPos(), aPos.YPos());

        for (int i = 0; i < neighborPoses.Count; i++)
        {
            if (!m_PositionOwner[aGrid].ContainsKey(neighborPoses[i]))
            {
                continue;
            }

            Cluster cluster = m_PositionOwner[aGrid][neighborPoses[i]];

            if (aRevalidatedClusters.Contains(cluster))
            {
                continue;
            }
            if (unknownCluster.Contains(cluster))
            {
                //We're being repeated.
                var newClusters = cluster.ValidateClusterNodes();
                aRevalidatedClusters.Add(cluster);

                CreateValidatedClusters(aGrid, cluster.RaceId, newClusters, aRevalidatedClusters, cluster);
            }
            unknownCluster.Add(cluster);
        }
    }

    /// <summary>
    /// Each position set returned by validation becomes a new cluster of the same race. Its
    /// positions leave the previous cluster before joining the new one, so the map never points two
    /// clusters at one position. If the previous cluster ends up empty, RemoveFromCluster queues it
    /// for removal.
    /// </summary>
    private void CreateValidatedClusters(Grid aGrid, string aRace, List<HashSet<int>> aClusterToCreate, HashSet<Cluster> aRevalidatedClusters, Cluster aPreviousCluster)
    {
        for (int i = 0; i < aClusterToCreate.Count; i++)
        {
            Cluster cluster = CreateNewCluster(aGrid, aRace);
            RemoveClusterNodes(aPreviousCluster, aClusterToCreate[i]);
            EnsureClusterHasPoses(cluster, aClusterToCreate[i]);
            aRevalidatedClusters.Add(cluster);
        }
    }

    private void RemoveClusterNodes(Cluster aCluster, HashSet<int> aPoses)
    {
        foreach (var pos in aPoses)
        {
            RemoveFromCluster(aCluster, pos);
        }
    }

    /// <summary>
    /// Returns the old owning cluster when the race changed or the position emptied. Returns null
    /// when the race is unchanged or no cluster owned the position. A non-empty new race always
    /// queues the node, whether or not it had an owner.
    /// </summary>
    private Cluster RefreshPositionWithRace(Grid aGrid, int aPos, string aRace, HashSet<Node> aNewNodes, Node aNodeToAddIfNotTheSame, HashSet<int> aOldNodes)
    {
        Cluster cluster = null;
        if (m_PositionOwner[aGrid].ContainsKey(aPos))
        {
            cluster = m_PositionOwner[aGrid][aPos];
        }
        if (cluster != null)
        {
            if (cluster.RaceId == aRace)
            {
                //already have that race in there, nothing to do here.
                return null;
            }
            //Remove that node from the race
            RemoveFromCluster(cluster, aPos);

            aOldNodes.Add(aPos);
        }
        ///Add new node
        if (!string.IsNullOrEmpty(aRace))
        {
            aNewNodes.Add(aNodeToAddIfNotTheSame);
        }
        return cluster;
    }

    public static List<Node> GetNeighborPosWithRace(Grid aGrid, int aPos, string aRace)
    {
        List<Node> nodes = aGrid.GetNeighbors(aPos.XPos(), aPos.YPos());
        // Filters the neighbour list in place, walking backward so that RemoveAt does not skip the
        // element that shifts into index i.
        for (int i = nodes.Count - 1; i >= 0; i--)
        {

            if (nodes[i].Data == null || nodes[i].Data.Race != aRace)
            {
                nodes.RemoveAt(i);
            }
        }
        return nodes;
    }

    private void AddToACluster(Node aNode, HashSet<Cluster> aClusterToRefresh)
    {
        // An owned position was already placed, for example by a flood fill earlier in the same
        // batch, so it is not added twice.
        if (m_PositionOwner[aNode.Grid].ContainsKey(aNode.PositionId))
        {
            //should not have any neighbors
            return;
        }

        List<Node> nodes = GetNeighborPosWithRace(aNode.Grid, aNode.PositionId, aNode.Data.Race);

        if (nodes.Count == 0)
        {
            //it's on its own. make a new cluster
            Cluster cluster = null;
            cluster = CreateNewCluster(aNode);
            AddToCluster(cluster, aNode.PositionId);

            aClusterToRefresh.Add(cluster);
        }
        else
        {
            //we have one or more neighbors
            AddToAClusterWithMultipleNeighbors(aNode, nodes, aClusterToRefresh);
        }
    }

    /// <summary>
    /// There are three cases. With no owned neighbours, the node's same-race region is
    /// flood-filled, and any clusters found in it are merged into the biggest one (or a new cluster
    /// is made). Then every filled node is added. With one owning cluster, the node simply joins
    /// it. With several, the node joins the biggest and the rest are merged in. Example: clusters
    /// of 4 and 7 meet at the node, so it joins the 7, the 4 positions move over and the emptied
    /// cluster is queued for removal.
    /// </summary>
    private void AddToAClusterWithMultipleNeighbors(Node aNode, List<Node> aSameRaceNeighbors, HashSet<Cluster> aClusterToRefresh)
    {
        Cluster cluster;
        var clusters = GetClustersInNodeList(aSameRaceNeighbors);
        if (clusters.Count == 0)
        {
            var nodes = GetContinuousPositionThatHaveRace(aNode, null);
            //create a cluster with nodes from that race, but skip the original one
            var filledClusters = GetClustersInNodeList(nodes.ToList());
            cluster = filledClusters.Count > 0 ? GetBiggestCluster(filledClusters) : CreateNewCluster(aNode);
            MergeClustersInto(filledClusters, cluster);
            EnsureClusterHasNodes(cluster, nodes);
        }
        else if (clusters.Count == 1)
        {
            //only 1 cluster there, add it!
            cluster = this.GetFirstElementInHashSet(clusters);
            AddToCluster(cluster, aNode.PositionId);
        }
        else
        {
            cluster = GetBiggestCluster(clusters);
            AddToCluster(cluster, aNode.PositionId);
            MergeClustersInto(clusters, cluster);
        }
        aClusterToRefresh.Add(cluster);
    }

    private HashSet<Cluster> GetClustersInNodeList(List<Node> aList)
    {
        HashSet<Cluster> returnSet = new HashSet<Cluster>();
        for (int i = 0; i < aList.Count; i++)
        {
            // Unowned nodes are skipped, and the set makes neighbours from the same cluster
            // collapse to one entry.
            if (!m_PositionOwner[aList[i].Grid].ContainsKey(aList[i].PositionId))
            {
                continue;
            }
            Cluster cluster = m_PositionOwner[aList[i].Grid][aList[i].PositionId];
            returnSet.Add(cluster);
        }
        return returnSet;
    }

    private void MergeClustersInto(HashSet<Cluster> aFromClusters, Cluster aToCluster)
    {
        // Mutates the caller's set by taking the target out, so the target is never merged into
        // itself.
        aFromClusters.Remove(aToCluster);
        foreach (var cluster in aFromClusters)
        {
            MergeClusterInto(cluster, aToCluster);
        }
    }

    /// <summary>
    /// Picks the largest Count and breaks ties by the lower Id, so the choice does not depend on
    /// set order. Example: sizes 5 with Id 9 and 5 with Id 3 give Id 3. Returns null for an empty
    /// set.
    /// </summary>
    private Cluster GetBiggestCluster(HashSet<Cluster> aClusters)
    {
        Cluster cluster = null;

        foreach (var item in aClusters)
        {
            if (cluster == null || item.Count > cluster.Count || (item.Count == cluster.Count && item.Id < cluster.Id))
            {
                cluster = item;
            }
        }
        return cluster;
    }

    private void MergeClusterInto(Cluster aFromCluster, Cluster aToCluster)
    {
        // Works on a copy because RemoveFromCluster changes the source's positions during the
        // loop. The source always ends empty and is queued for removal.
        List<int> poses = aFromCluster.OwnedPosCopy();
        for (int i = 0; i < poses.Count; i++)
        {
            int pos = poses[i];
            //Remove from the from cluster..
            RemoveFromCluster(aFromCluster, pos);
            //Add to the to cluster
            AddToCluster(aToCluster, pos);
        }
    }

    private void EnsureClusterHasNodes(Cluster aCluster, HashSet<Node> aNodes)
    {
        foreach (var node in aNodes)
        {
            // Only positions the cluster does not already own are added, which avoids repeating
            // AddToCluster's validation.
            if (!aCluster.IsOwning(node.PositionId))
            {
                AddToCluster(aCluster, node.PositionId);
            }
        }
    }

    private void EnsureClusterHasPoses(Cluster aCluster, HashSet<int> aPoses)
    {
        foreach (var pos in aPoses)
        {
            if (!aCluster.IsOwning(pos))
            {
                AddToCluster(aCluster, pos);
            }
        }
    }

    public Dictionary<int, Cluster> GetClustersInGrid(Grid aGrid)
    {
        return m_PositionOwner[aGrid];
    }

    /// <summary>
    /// Counts every owned position across all grids, one per map entry, whatever the cluster or
    /// race.
    /// </summary>
    public int GetHabitatCountInAllGrids()
    {
        int count = 0;

        foreach (var kvp in m_PositionOwner)
        {
            foreach (var kvp2 in kvp.Value)
            {
                count++;
            }
        }
        return count;
    }

    public bool CanGatherCluster(Cluster aCluster)
    {
        return m_ClusterProductionHandler.CanGatherCluster(aCluster);
    }

    public List<GridProductionAction> GetGridProductionActions(Cluster aCluster)
    {
        // Scans every timed action and matches on the same cluster reference.
        List<BaseTimedAction> findList = Manager.TimedAction.FindAll(aX => aX is GridProductionAction && ((GridProductionAction)aX).GetCluster == aCluster);
        return findList.Cast<GridProductionAction>().ToList();
    }

    public void GatherAllClusters()
    {
        foreach (Cluster cluster in m_AllClusters)
        {
            if (CanGatherCluster(cluster))
            {
                ProdHandler.GatherCluster(cluster);
            }
        }

        // One save is requested after the loop, even when no cluster could be gathered.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);


    }

    //Flood fill algorithm! Messy as hell though
    private HashSet<Node> GetContinuousPositionThatHaveRace(Node aNode, Node aNodeToExclude)
    {
        // Breadth-first fill in waves, starting from the node's same-race neighbours.
        // processedNodes stops revisits. A wave that processes no new node leaves nextNodes empty,
        // which ends the loop.
        HashSet<Node> returnNodes = new HashSet<Node>();

        HashSet<Node> processedNodes = new HashSet<Node>();
        HashSet<Node> toRunNodes = new HashSet<Node>();
        HashSet<Node> nextNodes = new HashSet<Node>();
        //Prime the process
        List<Node> nodes = GetNeighborPosWithRace(aNode.Grid, aNode.PositionId, aNode.Data.Race);
        toRunNodes.UnionWith(nodes);
        do
        {
            foreach (var currentNode in toRunNodes)
            {
                if (currentNode.Data == null || currentNode.Data.Race != aNode.Data.Race || currentNode == aNodeToExclude)
                {
                    continue;
                }

                if (processedNodes.Contains(currentNode))
                {
                    continue;
                }
                //Add the neighbor
                returnNodes.Add(currentNode);
                //Set as run
                processedNodes.Add(currentNode);

                //get neighbor nodes
                nodes = GetNeighborPosWithRace(currentNode.Grid, currentNode.PositionId, aNode.Data.Race);
                //Add to next round.
                nextNodes.UnionWith(nodes);

            }
            //Move process to the next batch, retrieve the different
            toRunNodes.Clear();
            toRunNodes.UnionWith(nextNodes);
            nextNodes.Clear();
        } while (toRunNodes.Count != 0);

        return returnNodes;
    }


    private Cluster CreateNewCluster(Grid aGrid, string aRace)
    {
        // The new cluster is registered but owns nothing until AddToCluster gives it positions.
        Cluster cluster = new Cluster(aGrid, aRace);
        m_AllClusters.Add(cluster);
        return cluster;
    }

    private Cluster CreateNewCluster(Node aNode)
    {
        return CreateNewCluster(aNode.Grid, aNode.Data.Race);
    }

    /// <summary>
    /// Overwrites any existing owner entry, so callers take the position out of its old cluster
    /// first. Validation runs after the map is updated.
    /// </summary>
    private void AddToCluster(Cluster aCluster, int aPos)
    {
        aCluster.AddPos(aPos);
        m_PositionOwner[aCluster.Grid][aPos] = aCluster;

        aCluster.ValidatePositionAndNeighbor(aPos);
    }

    /// <summary>
    /// An emptied cluster is only queued here. RefreshClusterLinks severs its links and removes it
    /// later.
    /// </summary>
    private void RemoveFromCluster(Cluster aCluster, int aPos)
    {
        aCluster.RemovePosition(aPos);
        m_PositionOwner[aCluster.Grid].Remove(aPos);
        if (aCluster.Count == 0)
        {
            m_BeingRemovedClusters.Add(aCluster);
        }

    }

    private void RemoveCluster(Cluster aCluster)
    {
        // Productions are removed first, then the cluster is unregistered and any positions it
        // still maps are cleared.
        ProdHandler.RemoveAllProductionFromCluster(aCluster);
        m_AllClusters.Remove(aCluster);
        foreach (var pos in aCluster)
        {
            m_PositionOwner[aCluster.Grid].Remove(pos);
        }
    }

    public int GetClusterLinkCount(Cluster aCluster)
    {
        return m_ClusterLinkHandler.GetClusterLinkCount(aCluster);
    }

    public ProductionRequirement GetNextProductionRequirements(Grid aGrid, int aPosition, Predicate<RecipeRequirement> aFilterOut = null)
    {
        // Returns null when the grid has no entry or no cluster owns the position.
        if (!m_PositionOwner.ContainsKey(aGrid) || !m_PositionOwner[aGrid].ContainsKey(aPosition))
        {
            return null;
        }
        return GetNextProductionRequirements(m_PositionOwner[aGrid][aPosition], aFilterOut);
    }

    public ProductionRequirement GetNextProductionRequirements(Cluster aCluster, Predicate<RecipeRequirement> aFilterOut = null)
    {
        ProductionRequirement pr = m_ClusterProductionHandler.GetNextProductionRequirements(aCluster);

        // Walks backward and removes every requirement the predicate matches, editing the returned
        // object's list in place.
        if (aFilterOut != null && pr != null)
        {
            for (int i = pr.RecipeRequirements.Count - 1; i >= 0; i--)
            {
                if (aFilterOut(pr.RecipeRequirements[i]))
                {
                    pr.RecipeRequirements.RemoveAt(i);
                }

            }
        }

        return pr;
    }

    public GridProductionAction GetGridProduction(Cluster aCluster, int aProductionId)
    {
        return m_ClusterProductionHandler.GetGridProductionAction(aCluster, aProductionId);
    }

    public List<ProductionRequirement> GetAllProductionRequirements(Cluster aCluster)
    {
        var requirement = m_ClusterProductionHandler.GetAllProductionRequirements(aCluster);
        return requirement;
    }

    public ClusterProductionHandler ProdHandler
    {
        get
        {
            return m_ClusterProductionHandler;
        }
    }

    public ClusterLinkHandler LinkHandler
    {
        get
        {
            return m_ClusterLinkHandler;
        }
    }

    /// <summary>
    /// Returns default when the set is empty. The caller uses it only when the set holds exactly
    /// one cluster.
    /// </summary>
    private T GetFirstElementInHashSet<T>(HashSet<T> aHashSet)
    {
        foreach (var element in aHashSet)
        {
            return element;
        }
        return default(T);
    }
}
