/*
 * Unity view for one hex cell that is taken from and returned to an object pool. On leaving the
 * pool it subscribes to command and report dispatches and to the node-position cheat; on entering
 * the pool it unsubscribes. It mirrors the node's payload: it swaps in a pooled tile for the
 * payload type, drives the selection and timer animator flags, shows construction and cleaning FX,
 * and tracks the timed action aimed at its node to show a countdown. Colour filters are kept as a
 * running sum with a count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using TMPro;
using UnityEngine;

public class NodeView : MonoBehaviour, IPoolable, ICDCommandListener, ICDReportListener
{
	[SerializeField]
	private NodeAtPos m_NodeAtPos;
	[SerializeField]
	private Collider m_Collider;
	[SerializeField]
	private Renderer m_Renderer;
	[SerializeField]
	private TextMeshProUGUI m_TextMesh;
	[SerializeField]
	private RectTransform m_Canvas;
	[SerializeField]
	private GameObject m_TileTypeContainer;
	[SerializeField]
	private Animator m_Animator;
	[SerializeField]
	private ManualCollect m_ManualCollect;

	[Header("FX")]
	[SerializeField]
	TileConstructEffect m_BuildProgressFXPrefab;
	[SerializeField]
	TileConstructEffect m_CleanProgressFXPrefab;
	[SerializeField]
	TileCreateDestroyColor m_StartCleaningTileFXConfigPrefab;
	[SerializeField]
	TileCreateDestroyColor m_EndCleaningTileFXConfigPrefab;


	private BaseHexagoneTile m_BaseHexagoneTile;
	/// <summary>
	/// The payload type of the tile currently taken from the pool. None makes the next
	/// SetPoolObject fetch a fresh tile.
	/// </summary>
	private ENode m_CurrentNodeType = ENode.None;
	private Color m_ColorFilter = Color.black;
	/// <summary>
	/// The filter count guards RemoveFilter against removing more filters than were added.
	/// </summary>
	private int m_ColorFilterCount = 0;
	private Quadratic m_NodeViewClusterSize;
	private int m_VisualLevel = 0;
	private TileConstructEffect m_BuildProgressFX;
	private TileConstructEffect m_CleanProgressFX;
	private FXObject m_CurrentSelectionFX;
	private BaseTimedAction m_CurrentTimedAction;

	public RectTransform Canvas
	{
		get { return m_Canvas; }
	}

	public Quadratic NodeViewClusterSize
	{
		get => m_NodeViewClusterSize;
		set => m_NodeViewClusterSize = value;
	}

	public BaseTimedAction CurrentTimedAction
	{
		get => m_CurrentTimedAction;
		set => m_CurrentTimedAction = value;
	}

	public int VisualLevel
	{
		set
		{
			// Only a changed value is stored. There is no getter, and OnExitPool writes the field
			// directly.
			if (m_VisualLevel != value)
				UpdateVisualLevel(value);
		}
	}

	public void GatherAnim(List<TemplateItemLot> aGatheredItems)
	{
		// The collector is switched on here and switched off again in OnEnterPool.
		m_ManualCollect.gameObject.SetActive(true);
		m_ManualCollect.PlayAnim(aGatheredItems);
	}

	public bool IsSelectable
	{
		get
		{
			// A view with no NodeAtPos or no node counts as selectable. IsSwappable below treats
			// the same case as not swappable.
			return m_NodeAtPos == null || m_NodeAtPos.Node == null || m_NodeAtPos.Node.IsSelectable;
		}
	}

	public bool IsSwappable
	{
		get
		{
			return m_NodeAtPos != null
				&& m_NodeAtPos.Node != null
				&& m_NodeAtPos.Node.IsSwappable;
		}
	}

	public string GetRace()
	{
		if (m_NodeAtPos == null || m_NodeAtPos.Node == null || m_NodeAtPos.Node.Data == null)
		{
			return string.Empty;
		}
		return m_NodeAtPos.Node.Data.Race;
	}

	void UpdateVisualLevel(int aLevel)
	{
		m_VisualLevel = aLevel;
	}

	public void OnExitPool()
	{
		m_VisualLevel = 1; //Mettre à level 1 lors du retrait de la pool
		m_NodeViewClusterSize = Quadratic.ZERO_QUADRATIC;
		// Paired with the removal in OnEnterPool, so a view that sits in the pool stops reacting
		// to the cheat toggle.
		Manager.Grid.OnShowNodeCheatChange += ShowNodePos;
		ResetFilters();
		RegisterListener();
	}

	public void OnEnterPool()
	{
		Manager.Grid.OnShowNodeCheatChange -= ShowNodePos;
		m_ManualCollect.gameObject.SetActive(false);

		// Unregistering is guarded by IsNotNullExt on the dispatcher; registering in OnExitPool is
		// not guarded.
		if (Manager.CDCore.IsNotNullExt())
		{
			UnregisterListener();
		}
	}

	void RegisterListener()
	{
		Manager.CDCore.Register(this as ICDCommandListener);
		Manager.CDCore.Register(this as ICDReportListener);
	}

	void UnregisterListener()
	{
		Manager.CDCore.Unregister(this as ICDCommandListener);
		Manager.CDCore.Unregister(this as ICDReportListener);
	}

	private void RefreshBaseHexagonTile()
	{
		if (m_BaseHexagoneTile != null)
		{
			m_BaseHexagoneTile.Refresh();
		}
	}

	/// <summary>
	/// The base renderer is hidden whenever a pooled tile is attached, so only one of the two
	/// draws.
	/// </summary>
	void Update()
	{
		if (m_BaseHexagoneTile != null)
		{
			m_Renderer.enabled = false;
		}
		else
		{
			m_Renderer.enabled = true;
		}
	}

	public void OnCommand(CDDispatch aDispatch)
	{
		CDDispatchId id = aDispatch.m_DispatchID;
		switch (id)
		{
			case CDDispatchId.CLUSTER_REFRESH:
				// The first parameter is the set of refreshed clusters. The view refreshes when a
				// cluster on its own grid owns its position; if several clusters match, the
				// refresh runs once per match.
				HashSet<Cluster> clusterCollection = (HashSet<Cluster>)aDispatch.m_Params[0];
				foreach (Cluster cluster in clusterCollection)
				{
					if (cluster.Grid == m_NodeAtPos.Node.Grid && cluster.OwnedPos.Contains(m_NodeAtPos.PositionId))
					{
						SetNodeViewColor();
						RefreshBaseHexagonTile();
					}
				}
				break;
		}
	}

	public void OnReport(CDDispatch aDispatch)
	{
		CDDispatchId id = aDispatch.m_DispatchID;
		switch (id)
		{
			case CDDispatchId.GRID_NODE_SELECT:
				// Every view receives this report, and each one compares the selected view with
				// itself in OnSelectNodeView.
				NodeView selectedNodeView = (NodeView)aDispatch.m_Params[0];
				OnSelectNodeView(selectedNodeView);
				break;
			case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START:
				OnConstructionStart(aDispatch);
				break;
			case CDDispatchId.GRID_NODE_CLEANING_START:
				OnCleaningStart(aDispatch);
				break;
			case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END:
				OnConstructionEnd(aDispatch);
				break;
			case CDDispatchId.GRID_NODE_CLEANING_END:
				OnCleaningEnd(aDispatch);
				break;
			case CDDispatchId.TIMED_ACTION_ADD:
				OnTimedActionAdded((BaseTimedAction)aDispatch.m_Params[0]);
				break;
			case CDDispatchId.TIMED_ACTION_COMPLETE:
				OnTimedActionComplete((BaseTimedAction)aDispatch.m_Params[0]);
				break;
		}
	}

	private void OnTimedActionAdded(BaseTimedAction aAction)
	{
		if (aAction is CleaningAction)
		{
			CleaningAction cleaningAction = (CleaningAction)(aAction);
			// Actions are matched by the current grid index and the position id, so actions for
			// nodes on other grids are ignored. Only cleaning and construction actions are
			// tracked.
			if (cleaningAction.Node.GridId == Manager.Grid.CurrentGridIndex && cleaningAction.Node.PositionId == m_NodeAtPos.PositionId)
			{
				m_CurrentTimedAction = cleaningAction;
			}
		}
		else if (aAction is ConstructionAction)
		{
			ConstructionAction constructionAction = (ConstructionAction)(aAction);
			if (constructionAction.Node.GridId == Manager.Grid.CurrentGridIndex && constructionAction.Node.PositionId == m_NodeAtPos.PositionId)
			{
				m_CurrentTimedAction = constructionAction;
			}
		}
	}

	private void OnTimedActionComplete(BaseTimedAction aAction)
	{
		// Only the tracked action clears the field. UpdateTimedActionText then finds it null,
		// unregisters itself and restores the position text.
		if(aAction == m_CurrentTimedAction)
		{
			m_CurrentTimedAction = null;
		}
	}

	private void OnConstructionStart(CDDispatch aDispatch)
	{
		// For construction start, parameter 0 is the race id and parameter 1 is the Node, compared
		// by reference.
		Node node = (Node)aDispatch.m_Params[1];
		if (node == m_NodeAtPos.Node)
		{
			string raceId = (string)aDispatch.m_Params[0];
			RefreshConstruction(node, raceId);
		}
	}

	public void RefreshConstruction(Node aNode, string aRaceId)
	{
		var race = Manager.Race.GetRace(aRaceId);
		var color = ColorUtil.GetColor(race.Energy.Color);
		DisplayBuildProgressFX(color);
	}

	private void OnCleaningStart(CDDispatch aDispatch)
	{
		Node node = (Node)aDispatch.m_Params[0];
		if (node == m_NodeAtPos.Node)
		{
			DisplayCleanProgressFX();
			DisplayCleanStartFX();
		}
	}

	private void OnConstructionEnd(CDDispatch aDispatch)
	{
		Node node = (Node)aDispatch.m_Params[0];
		// The end handlers match by PositionId rather than by reference, unlike the start
		// handlers.
		if (node.PositionId == m_NodeAtPos.Node.PositionId)
		{
			m_BaseHexagoneTile.OnBuilt();
			HideBuildProgressFX();
		}
	}

	private void OnCleaningEnd(CDDispatch aDispatch)
	{
		Node node = (Node)aDispatch.m_Params[0];
		if (node.PositionId == m_NodeAtPos.Node.PositionId)
		{
			HideCleanProgressFX();
			DisplayCleanEndFX();
		}
	}

	private void DisplayCleanStartFX()
	{
		// Each call creates a new FX config under GetFXParent, tints its outgoing colour white and
		// plays its main particle systems.
		TileCreateDestroyColor fxConfig = CreateFxConfigInstance(m_StartCleaningTileFXConfigPrefab);
		fxConfig.SetColorOut(Color.white);
		PlayFXs(fxConfig.mainParticles.mainSystems);
	}

	private void DisplayCleanEndFX()
	{
		TileCreateDestroyColor fxConfig = CreateFxConfigInstance(m_EndCleaningTileFXConfigPrefab);
		fxConfig.SetColorOut(Color.white);
		PlayFXs(fxConfig.mainParticles.mainSystems);
	}

	public NodeAtPos NodeAtPos
	{
		get { return m_NodeAtPos; }
		set { m_NodeAtPos = value; }
	}

	public Collider Collider
	{
		get { return m_Collider; }
	}

	public Renderer Renderer
	{
		get { return m_Renderer; }
	}

	public BaseHexagoneTile BaseHexagonTile
	{
		get { return m_BaseHexagoneTile; }
	}

	public void SetNodeViewColor()
	{
		// Resets the text, syncs the pooled tile, then sets the timer flag. Cleaning and
		// construction payloads also register the per-update countdown. With null data the tile is
		// returned to the pool and the timer flag is left unchanged.
		ShowNodePos();
		var data = m_NodeAtPos.Node.Data;
		SetPoolObject();

		if (data == null)
		{
			return;
		}

		switch (data.Type)
		{
			case ENode.Habitat:
				{
					SetDisplayTime(false);
					break;
				}
			case ENode.Cleaning:
				{
					SetDisplayTime(true);
					Manager.Update.Register(EUpdateType.Normal, UpdateTimedActionText);
					break;
				}
			case ENode.Construction:
				{
					SetDisplayTime(true);
					Manager.Update.Register(EUpdateType.Normal, UpdateTimedActionText);
					break;
				}
			default:
				{
					SetDisplayTime(false);
					break;
				}
		}
	}

	private void OnSelectNodeView(NodeView aNodeView)
	{

		// Every view updates its Selected flag. Only the selected view starts or replays the
		// selection FX; the others fade theirs out over 2 seconds unless a fade is already
		// running.
		m_Animator.SetBool("Selected", aNodeView == this);
		if (aNodeView == this)
		{
			if (m_CurrentSelectionFX == null)
			{
				// A new FX subscribes to its pool return so the reference is cleared when the pool
				// takes it back. An existing FX has its fade stopped and is replayed instead.
				m_CurrentSelectionFX = Manager.FXManager.PlayFX(PoolObjectId.HexagoneSelectedFX, transform);
				SetFXColor(m_CurrentSelectionFX);
				m_CurrentSelectionFX.GetComponent<PoolObject>().OnReturnToPool += OnSelectedFXReturnedToPool;
			}
			else
			{
				m_CurrentSelectionFX.StopFadeAndDestroyCoroutine();
				m_CurrentSelectionFX.Play(transform);
				SetFXColor(m_CurrentSelectionFX);
			}
		}
		else
		{
			if (m_CurrentSelectionFX != null && !m_CurrentSelectionFX.IsFadeCoroutineRunning)
			{
				m_CurrentSelectionFX.FadeAndDestroy(2f);
			}
		}
	}

	private void SetFXColor(FXObject aFXObject)
	{
		var particles = aFXObject.GetComponentsInChildren<ParticleSystem>();
		var raceData = m_NodeAtPos.Node.Data;
		// White is used when there is no payload, no race, or the race is unknown to Manager.Race.
		var color = raceData != null ? GetRaceColor(raceData) : Color.white;
		for (var i = 0; i < particles.Length; i++)
		{
			var particle = particles[i];
			var main = particle.main;
			main.startColor = color;
		}
	}

	private void OnSelectedFXReturnedToPool(PoolObject aPoolObject)
	{
		// Only the current selection FX clears the field and drops the subscription; returns of
		// other pooled objects are ignored.
		if (m_CurrentSelectionFX != null && m_CurrentSelectionFX == aPoolObject.GetComponent<FXObject>())
		{
			aPoolObject.OnReturnToPool -= OnSelectedFXReturnedToPool;
			m_CurrentSelectionFX = null;
		}
	}

	private void SetDisplayTime(bool aDisplay)
	{

		m_Animator.SetBool("Clean Timer", aDisplay);
	}

	private Transform GetFXParent()
	{
		// FX attach to the NodeAtPos object when there is one, otherwise to this view's parent.
		return m_NodeAtPos != null ? m_NodeAtPos.transform : transform.parent;
	}

	private TileCreateDestroyColor CreateFxConfigInstance(TileCreateDestroyColor aFXConfig)
	{
		var fxConfig = Instantiate(aFXConfig);
		fxConfig.transform.SetParent(GetFXParent(), false);
		return fxConfig;
	}

	private void PlayFX(ParticleSystem aFX)
	{
		aFX.Play();
	}

	private void PlayFXs(ParticleSystem[] aFXs)
	{
		for (var i = 0; i < aFXs.Length; i++)
		{
			PlayFX(aFXs[i]);
		}
	}

	/// <summary>
	/// The FX is created once and afterwards only toggled. The colour is applied only at creation
	/// and only when it differs from default(Color), so a later construction for another race keeps
	/// the first tint.
	/// </summary>
	private void DisplayBuildProgressFX(Color aColor = default(Color))
	{
		if (m_BuildProgressFX == null)
		{
			m_BuildProgressFX = Instantiate(m_BuildProgressFXPrefab, transform, false);
			if (aColor != default(Color))
			{
				m_BuildProgressFX.SetColor(aColor);
			}
		}

		m_BuildProgressFX.gameObject.SetActive(true);
	}

	private void HideBuildProgressFX()
	{
		if (m_BuildProgressFX != null)
		{
			m_BuildProgressFX.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// OnCleaningStart calls this without a colour, so the prefab's own colour is kept.
	/// </summary>
	public void DisplayCleanProgressFX(Color aColor = default(Color))
	{
		if (m_CleanProgressFX == null)
		{
			m_CleanProgressFX = Instantiate(m_CleanProgressFXPrefab, transform, false);
			if (aColor != default(Color))
			{
				m_CleanProgressFX.SetColor(aColor);
			}
		}

		m_CleanProgressFX.gameObject.SetActive(true);
	}

	private void HideCleanProgressFX()
	{
		if (m_CleanProgressFX != null)
		{
			m_CleanProgressFX.gameObject.SetActive(false);
		}
	}

	private Color GetRaceColor(BaseNodeData aData)
	{
		if (string.IsNullOrEmpty(aData.Race))
		{
			return Color.white;
		}

		// Manager.Race is only used to check that the race exists. The colour itself comes from
		// the template energy data of the race.
		var race = Manager.Race.GetRace(aData.Race);
		if(race == null)
		{
			return Color.white;
		}

		var tRace = TemplateConfig.GetRace(aData.Race);
		var energy = TemplateConfig.GetEnergy(tRace.Energy.Id).GenerateData() as DEnergy;
		return energy.Color;
	}

	/// <summary>
	/// Shares the other view's Node instance, which also copies its coordinates. It clears the text
	/// and builds the tile. For race tiles it removes the arrows, hides the need indicator and
	/// shows the race texture.
	/// </summary>
	public void SetAsGhost(NodeView aNodeViewToCopy)
	{
		m_TextMesh.text = string.Empty;
		NodeAtPos.Node = aNodeViewToCopy.NodeAtPos.Node;
		SetPoolObject();

		if (m_BaseHexagoneTile != null && m_BaseHexagoneTile is RaceInfoHexagoneTile)
		{
			var raceTile = (RaceInfoHexagoneTile)m_BaseHexagoneTile;
			raceTile.HabitatTileInstance.RemoveAllEnergyTransformArrows();
			raceTile.HabitatTileInstance.IsRaceTextureDisplayed = true;
			raceTile.HabitatTileInstance.SetNeedActive(false);
			raceTile.HabitatTileInstance.TextureRace = AssetDictionaryUtil.GetGrid3D(raceTile.Race.Data.AssetDictKey) as Texture2D;
		}
	}

	private void UpdateTimedActionText()
	{
		// Runs on the update manager while registered. With no tracked action it unregisters
		// itself and falls back to the position text.
		if (m_CurrentTimedAction != null)
		{
			m_TextMesh.text = m_CurrentTimedAction.GetTimeRemainingInText();
		}
		else
		{
			Manager.Update.Unregister(EUpdateType.Normal, UpdateTimedActionText);
			ShowNodePos();
		}
	}

	private void ShowNodePos()
	{
		// The cheat toggle chooses between showing the "x,y" coordinates and showing no text.
		if (Manager.Grid.ShowNodePos)
			m_TextMesh.text = m_NodeAtPos.PosX + "," + m_NodeAtPos.PosY;
		else
			m_TextMesh.text = "";
	}

	public void SetPoolObject()
	{
		if (m_NodeAtPos.Node.Data != null)
		{
			// A new tile is fetched only when the payload type changes. For example, Construction
			// to Habitat returns the current tile and takes a HexagoneRaceInfo tile, while the
			// same type keeps the tile and only re-runs Setup. A PoolObjectId of None leaves no
			// tile.
			if(m_NodeAtPos.Node.Data.Type != m_CurrentNodeType)
			{
				ReturnTileToPool();

				if (m_NodeAtPos.Node.Data.PoolObjectId != PoolObjectId.None)
				{
					m_BaseHexagoneTile = Manager.Pool.GetFromPool(m_NodeAtPos.Node.Data.PoolObjectId).GetComponent<BaseHexagoneTile>();
				}
			}

			if(m_BaseHexagoneTile != null)
			{
				m_BaseHexagoneTile.transform.SetParent(m_TileTypeContainer.transform, false);
				m_BaseHexagoneTile.Setup(m_NodeAtPos.Node.Data);
			}

			// The type is recorded even when no tile was fetched, so the same type does not
			// trigger another fetch.
			m_CurrentNodeType = m_NodeAtPos.Node.Data.Type;
		}
		else
		{
			ReturnTileToPool();
			m_CurrentNodeType = ENode.None;
		}
	}

	public void ReturnToPool()
	{
		if (m_CurrentSelectionFX != null)
		{
			m_CurrentSelectionFX.GetComponent<PoolObject>().ReturnToPool();
		}

		// Clearing the type makes the next SetPoolObject fetch a fresh tile after reuse. The
		// selection FX and the tile are released before the view itself.
		m_CurrentNodeType = ENode.None;
		ReturnTileToPool();
		GetComponent<PoolObject>().ReturnToPool();
	}

	private void ReturnTileToPool()
	{
		if (m_BaseHexagoneTile != null)
		{
			m_BaseHexagoneTile.ReturnToPool();
			// Clearing the reference prevents the same tile from being returned twice.
			m_BaseHexagoneTile = null;
		}
	}

	public void AddFilter(Color aColor)
	{
		// Colours are summed component-wise starting from black and counted, so each filter must
		// be removed with the same colour it was added with. For example, adding red twice and
		// removing it once leaves red in the sum with a count of 1.
		m_ColorFilter += aColor;
		++m_ColorFilterCount;
	}

	public void RemoveFilter(Color aColor)
	{
		// With a count of zero nothing is subtracted and only a warning is logged.
		if (m_ColorFilterCount == 0)
		{
			Debug.LogWarning("NodeView::RemoveFilter:: Logical error; we're removing a filter that shouldn't be there (or is already removed)");
			return;
		}
		m_ColorFilter -= aColor;
		--m_ColorFilterCount;
	}

	private void ResetFilters()
	{
		// Called on leaving the pool so filters from a previous use do not carry over.
		m_ColorFilter = Color.black;
		m_ColorFilterCount = 0;
	}
}
