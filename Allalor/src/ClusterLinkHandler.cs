using System.Collections.Generic;

/// <summary>
/// Keeps which clusters touch each other on a grid (a link is a pair of clusters with at least one
/// pair of adjacent positions). Links are symmetric.
/// </summary>
public class ClusterLinkHandler
{
	private readonly ClusterManager m_ClusterManager;
	private readonly Dictionary<Cluster, HashSet<Cluster>> m_Links = new Dictionary<Cluster, HashSet<Cluster>>();

	public ClusterLinkHandler(ClusterManager aClusterManager)
	{
		m_ClusterManager = aClusterManager;
	}

	/// <summary>
	/// Recomputes the clusters touching aCluster from its outskirt, adding the new links and
	/// dropping the ones that no longer hold, on both sides.
	/// </summary>
	public void CheckLinksWithCluster(Cluster aCluster)
	{
		HashSet<Cluster> touching = new HashSet<Cluster>();
		if (aCluster.Count > 0)
		{
			foreach (int pos in aCluster.OutskirtPos)
			{
				foreach (int neighborPos in Grid.GetNeighborPositionsAll(pos.XPos(), pos.YPos()))
				{
					Cluster neighbor = m_ClusterManager.GetClusterAtPos(aCluster.Grid, neighborPos);
					if (neighbor != null && neighbor != aCluster)
					{
						touching.Add(neighbor);
					}
				}
			}
		}

		foreach (Cluster previous in new List<Cluster>(GetLinks(aCluster)))
		{
			if (!touching.Contains(previous))
			{
				Unlink(aCluster, previous);
			}
		}

		foreach (Cluster neighbor in touching)
		{
			GetLinks(aCluster).Add(neighbor);
			GetLinks(neighbor).Add(aCluster);
		}
	}

	public void SeverLinksWithCluster(Cluster aCluster)
	{
		foreach (Cluster neighbor in new List<Cluster>(GetLinks(aCluster)))
		{
			Unlink(aCluster, neighbor);
		}
		m_Links.Remove(aCluster);
	}

	/// <summary>
	/// A copy of the clusters linked to aCluster.
	/// </summary>
	public HashSet<Cluster> GetNeighborsOfCluster(Cluster aCluster)
	{
		HashSet<Cluster> links;
		return m_Links.TryGetValue(aCluster, out links) ? new HashSet<Cluster>(links) : new HashSet<Cluster>();
	}

	public int GetClusterLinkCount(Cluster aCluster)
	{
		HashSet<Cluster> links;
		return m_Links.TryGetValue(aCluster, out links) ? links.Count : 0;
	}

	public bool IsClusterHasNeighborRace(Cluster aCluster, string aRaceId)
	{
		HashSet<Cluster> links;
		if (!m_Links.TryGetValue(aCluster, out links))
		{
			return false;
		}

		foreach (Cluster neighbor in links)
		{
			if (neighbor.RaceId == aRaceId && neighbor.Count > 0)
			{
				return true;
			}
		}
		return false;
	}

	private HashSet<Cluster> GetLinks(Cluster aCluster)
	{
		HashSet<Cluster> links;
		if (!m_Links.TryGetValue(aCluster, out links))
		{
			links = new HashSet<Cluster>();
			m_Links.Add(aCluster, links);
		}
		return links;
	}

	private void Unlink(Cluster aFirst, Cluster aSecond)
	{
		HashSet<Cluster> links;
		if (m_Links.TryGetValue(aFirst, out links))
		{
			links.Remove(aSecond);
		}
		if (m_Links.TryGetValue(aSecond, out links))
		{
			links.Remove(aFirst);
		}
	}
}
