/*
 * Drives the visuals of one hexagon grid tile. It holds a building mesh picked by energy type and
 * level, a race face that replaces the buildings and traffic effects when enabled, a ring of sides
 * whose shared corners are merged where neighbours are open, a need indicator, a production effect
 * prefab, and pooled energy transfer arrows keyed by id. Awake caches the building renderer that
 * later setters use, and Start calls Refresh, which runs the building, inner display and side
 * updates in turn. The public setters store a value and push it straight to materials or child
 * objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShallowTileOutliner : MonoBehaviour
{
    // --------------------------------------------------------------------------------------------
    // Serialized Variables.
    // --------------------------------------------------------------------------------------------
    [SerializeField] private MeshFilter        m_BuildingMeshHolder;
    /// <summary>
    /// Lookup table from energy type to building meshes and materials; the first entry with a
    /// matching type is used.
    /// </summary>
    [SerializeField] private BuildingGroup[]   m_EnergyBuildings;

    [SerializeField] private bool              m_DisplayRaceTexture;
    [SerializeField] private GameObject        m_RaceTile;
    [SerializeField] private Renderer          m_FaceTileRenderer;

    [SerializeField] private TileSideInfo[]    m_HexagonSidesInfo;
    
    [SerializeField] private MeshRenderer      m_NeedRenderer;
    [SerializeField] private Transform         m_NeedTileCenter;

    [SerializeField] private UseEnergySharedMaterial m_BottomTileSharedMaterial;

    [Header("TrafficFX")]
    [SerializeField] private GameObject        m_TrafficFxContainer;
    [SerializeField] private MeshRenderer[]    m_TrafficFxRenderers;

    [Header("Energy Transfer FX")]
    [SerializeField] private PoolObjectId      m_PoolObjectId;

    [Header("Production FX")]
    [SerializeField] private GameObject        m_FXGridProducingExclamationDonePrefab;
    [SerializeField] private GameObject        m_FXGridProducingExclamationFullPrefab;
    [SerializeField] private FXGridProducing[] m_FXGridProducingPrefabList;


    // --------------------------------------------------------------------------------------------
    // Non-Serialized Variables.
    // --------------------------------------------------------------------------------------------
    private GameObject               m_FxGridProductionExclamation;
    private FXGridProducing          m_FxGridProducing;
    /// <summary>
    /// Spawned arrows by caller-supplied id; AddEnergyTransferArrow ignores an id that is already
    /// present.
    /// </summary>
    private Dictionary<int, FXEnergyTransferArrow> m_FxEnergyTransferArrows = new Dictionary<int, FXEnergyTransferArrow>();

    private MeshRenderer             m_BuildingMeshHolderRenderer;

    /// <summary>
    /// Last random yaw given to the building: 0, 90 or 180 degrees.
    /// </summary>
    private float                    m_RandomBuildingAngleY;

    private Color                    m_Color;
    private Texture2D                m_TextureRace;
    private Texture2D                m_TextureNeed;

    private int                      m_BuildingsLevel;
    private EEnergyTypeUI            m_EnergyType = EEnergyTypeUI.Technology;

    /// <summary>
    /// Starts at int.MinValue so that no real level matches before the first production setup; it
    /// decides whether the production prefab must be rebuilt.
    /// </summary>
    private int                      m_ProductionLevel = int.MinValue;


    // --------------------------------------------------------------------------------------------
    // Private methods.
    // --------------------------------------------------------------------------------------------
    private void Awake()
    {
        // Cached once here; UpdateBuildings and SetMaterialsColor use it, so they must not run
        // before Awake.
        m_BuildingMeshHolderRenderer = m_BuildingMeshHolder.GetComponent<MeshRenderer>();
    }

    private void Start()
    {
        Refresh();
    }


    public void Refresh()
    {
        UpdateBuildings();
        UpdateInnerTileDisplay();
        UpdateSidesDisplay();
    }

    public void SetBuildings(EEnergyTypeUI aEnergyType, int aLevel)
    {
        // Rebuilds only on a change, so repeated calls with the same values keep the current
        // random rotation.
        if (aLevel != m_BuildingsLevel || aEnergyType != m_EnergyType)
        {
            m_BuildingsLevel = aLevel;
            m_EnergyType     = aEnergyType;

            UpdateBuildings();
        }
    }

    /// <summary>
    /// Returns null when no group matches; UpdateBuildings then leaves the current mesh as it is.
    /// </summary>
    private Mesh[] GetEnergyBuildings(EEnergyTypeUI aEnergyType)
    {
        for (int i = 0; i < m_EnergyBuildings.Length; i++)
        {
            if (m_EnergyBuildings[i].EnergyType == aEnergyType)
            {
                return m_EnergyBuildings[i].BuildingMeshes;
            }
        }

        return null;
    }


    private Material[] GetEnergyMaterial(EEnergyTypeUI aEnergyType)
    {
        for (int i = 0; i < m_EnergyBuildings.Length; i++)
        {
            if (m_EnergyBuildings[i].EnergyType == aEnergyType)
            {
                return m_EnergyBuildings[i].BuildingMaterials;
            }
        }

        return null;
    }


    private void UpdateBuildings()
    {
        Mesh[] buildingMeshes = GetEnergyBuildings(m_EnergyType);
        if (buildingMeshes != null)
        {
            // Level is 1-based and clamped into the mesh array: with 3 meshes, level 0 or 1 gives
            // index 0 and level 5 gives index 2.
            int meshIndex = Mathf.Clamp(m_BuildingsLevel - 1, 0, buildingMeshes.Length - 1);

            m_BuildingMeshHolder.mesh = buildingMeshes[meshIndex];
            // Takes the materials from the same matching group as the mesh.
            m_BuildingMeshHolderRenderer.sharedMaterials = GetEnergyMaterial(m_EnergyType);

            // Random.Range with int arguments excludes the upper bound, so the factor is 0, 1 or
            // 2.
            m_RandomBuildingAngleY = 90.0f * (1.0f * UnityEngine.Random.Range(0, 3));
            m_BuildingMeshHolder.transform.localRotation = Quaternion.Euler(0.0f, m_RandomBuildingAngleY, 0.0f);
        }
    }


    /// --------------------------------------------------------------------------------------------
    /// Production indicator.
    /// <param name="aProductionLevel"> If -1, remove the prefab.</param>
    /// --------------------------------------------------------------------------------------------
    public void UpdateFXGridProduction(int aProductionLevel, int aProductionCount, int aProdFullQty, int aProdDoneQty)
    {
        // Drops the current effect when the level is negative or differs from the level it was
        // built for, so that the step below can create the prefab matching the new level.
        if ((m_FxGridProducing != null && aProductionLevel < 0) ||
            (m_FxGridProducing != null && m_ProductionLevel != aProductionLevel))
        {
            Destroy(m_FxGridProducing.gameObject);
            m_FxGridProducing = null;
        }

        if (m_FxGridProducing == null && aProductionLevel >= 0)
        {
            // The level indexes the prefab list directly, so it must be below the list's length.
            m_FxGridProducing = Instantiate(m_FXGridProducingPrefabList[aProductionLevel]);
            m_FxGridProducing.transform.SetParent(transform, false);
        }

        // Reached only when the level is negative and no effect exists.
        if (m_FxGridProducing == null)
            return;

        // Recorded only when an effect exists; a negative level leaves the previous value in
        // place.
        m_ProductionLevel = aProductionLevel;

        m_FxGridProducing.Setup(aProductionLevel, aProdFullQty, aProdDoneQty);
    }

    public void DisplayFxDone()
    {
        if (m_FxGridProducing == null)
            return;

        m_FxGridProducing.DisplayFxDone();
    }

    public void RemoveFxProduction()
    {
        if (m_FxGridProducing == null)
            return;

        Destroy(m_FxGridProducing.gameObject);
        m_FxGridProducing = null;
    }

    public void UpdateInnerTileDisplay()
    {
        // The race tile and the building and traffic children are mutually exclusive, so exactly
        // one of the two is shown.
        m_RaceTile.SetActive(m_DisplayRaceTexture);

        m_BuildingMeshHolder.gameObject.SetActive(!m_DisplayRaceTexture);
        m_TrafficFxContainer.gameObject.SetActive(!m_DisplayRaceTexture);
    }

    /// <summary>
    /// Returns the first side whose direction matches, or null, which SetSideOpened ignores.
    /// </summary>
    private HexagonTileSide GetTileSide(ETileSideDirection aSideDirection)
    {
        for (int i = 0; i < m_HexagonSidesInfo.Length; i++)
        {
            if (m_HexagonSidesInfo[i].Direction == aSideDirection)
                return m_HexagonSidesInfo[i].TileSide;
        }

        return null;
    }

    public void SetSideOpened(ETileSideDirection aSideDirection, bool aOpened, bool aNextToNeedTile = false)
    {
        HexagonTileSide hexagonTileSide = GetTileSide(aSideDirection);
        if (hexagonTileSide != null)
        {
            hexagonTileSide.Opened        = aOpened;
            hexagonTileSide.NextToNeedTile = aNextToNeedTile;
        }
    }

    public int GetOpenSidesCount()
    {
        int count = 0;
        for (int i = 0; i < m_HexagonSidesInfo.Length; i++)
        {
            // Slots with no side assigned are skipped and not counted.
            if (m_HexagonSidesInfo[i].TileSide != null && m_HexagonSidesInfo[i].TileSide.Opened)
                count++;
        }

        return count;
    }

    public void CloseAllSides()
    {
        for (int i = 0; i < m_HexagonSidesInfo.Length; i++)
        {
            if (m_HexagonSidesInfo[i].TileSide != null)
                m_HexagonSidesInfo[i].TileSide.Opened = false;
        }
    }

    public bool IsRaceTextureDisplayed
    {
        get { return m_DisplayRaceTexture; }
        set
        {
            if (value != m_DisplayRaceTexture)
            {
                m_DisplayRaceTexture = value;
                UpdateInnerTileDisplay();
            }
        }
    }

    public void UpdateEnergyMaterial(EEnergyTypeUI aEnergyType)
    {
        m_BottomTileSharedMaterial.EnergyType = aEnergyType;

        // Update the sides
        for (int i = 0; i < m_HexagonSidesInfo.Length; i++)
        {
            // This loop expects every entry to have a side assigned, unlike the counting and
            // closing loops above.
            m_HexagonSidesInfo[i].TileSide.UpdateEnergyMaterials(aEnergyType);
        }
    }

    public void UpdateSidesDisplay()
    {
        for (int i = 0; i < m_HexagonSidesInfo.Length; i++)
        {
            HexagonTileSide currentSide  = m_HexagonSidesInfo[i].TileSide;
            // Every side updates its display in this first pass, before the second pass adjusts
            // the corners it shares with its neighbour.
            currentSide.UpdateDisplay();
        }

        for (int i = 0; i < m_HexagonSidesInfo.Length; i++)
        {
            HexagonTileSide currentSide  = m_HexagonSidesInfo[i].TileSide;

            // Wraps around so the last side pairs with the first: with 6 entries, index 5 pairs
            // with index 0. The array order therefore has to follow the ring of sides.
            int idNextSide                 = i + 1 >= m_HexagonSidesInfo.Length ? 0 : i + 1;
            HexagonTileSide nextSide     = m_HexagonSidesInfo[idNextSide].TileSide;

            // Where two neighbouring open sides meet, both open-corner pieces are hidden, and the
            // LOD corner pieces are shown only when the current side is next to a need tile.
            if (currentSide.Opened && nextSide.Opened)
            {
                currentSide.SetRightOpenCornerVisible(false);
                nextSide.SetLeftOpenCornerVisible(false);

                currentSide.SetRightOpenCornerLODVisible(currentSide.NextToNeedTile);
                nextSide.SetLeftOpenCornerLODVisible(currentSide.NextToNeedTile);
            }
        }
    }


    /// <summary>
    /// Setting the colour applies it at once to the face tile, the building and the traffic
    /// effects.
    /// </summary>
    public Color Color
    {
        get { return m_Color; }
        set 
        {
            m_Color = value;
            SetMaterialsColor(m_Color);
        }
    }

    private void SetMaterialsColor(Color aColor)
    {
        // Face tile
        m_FaceTileRenderer.material.SetColor("_FactionColor", aColor);

        // Buildings
        MaterialPropertyBlock buildingPropertyBlock = new MaterialPropertyBlock();
        // Reading the existing block first keeps any other overrides, and a property block changes
        // this renderer only, leaving the shared building materials set in UpdateBuildings
        // untouched.
        m_BuildingMeshHolderRenderer.GetPropertyBlock(buildingPropertyBlock);
        buildingPropertyBlock.SetColor("_FactionColor", aColor);
        m_BuildingMeshHolderRenderer.SetPropertyBlock(buildingPropertyBlock);

        // Traffic fx
        for (int i = 0; i < m_TrafficFxRenderers.Length; i++)
        {
            // Accessing material gives each renderer its own material instance, as with the face
            // tile above.
            m_TrafficFxRenderers[i].material.SetColor("_Color", aColor);
        }
    }

    public Texture2D TextureRace
    {
        get { return m_TextureRace; }
        set
        {
            m_TextureRace = value;
            SetMaterialTextureRace(m_TextureRace);
        }
    }

    private void SetMaterialTextureRace(Texture2D aTexture)
    {
        // Writes to the shared material, so every renderer using that material shows the new race
        // texture, unlike the per-instance colour.
        Material material = m_FaceTileRenderer.sharedMaterial;
        material.SetTexture("_Race", aTexture);
    }


    public Texture2D TextureNeed
    {
        get { return m_TextureNeed; }
        set
        {
            m_TextureNeed = value;
            SetMaterialTextureNeed(m_TextureNeed);
        }
    }

    private void SetMaterialTextureNeed(Texture2D aTexture)
    {
        m_NeedRenderer.material.SetTexture("_Need", aTexture);
    }


    public void SetNeedActive(bool aActive)
    {
        m_NeedRenderer.gameObject.SetActive(aActive);
    }

    public int BuildingsLevel
    {
        get { return m_BuildingsLevel; }
    }

    public EEnergyTypeUI EnergyType
    {
        get { return m_EnergyType; }
    }

    public Transform NeedTileCenter
    {
        get { return m_NeedTileCenter; }
    }

    public void AddEnergyTransferArrow(int aId, Color aColor, ETileSideDirection aDirection)
    {
        if (m_FxEnergyTransferArrows.ContainsKey(aId))
            return;

        // Takes an arrow from the pool; the id check above keeps one id from holding two arrows.
        PoolObject poolObject = Manager.Pool.GetFromPool(m_PoolObjectId, true, true);

        FXEnergyTransferArrow fxEnergyTransferArrow = poolObject.GetComponent<FXEnergyTransferArrow>();

        fxEnergyTransferArrow.gameObject.SetActive(true);
        Transform t = fxEnergyTransferArrow.transform;
        t.rotation = Quaternion.identity;
        // Rotation is reset first so a reused pooled arrow does not keep its old turn; each
        // direction step is 60 degrees around Y, so a direction value of 2 gives 120 degrees.
        t.Rotate(new Vector3(0.0f, 1.0f, 0.0f), (int)aDirection * 60.0f);
        // Passing false keeps the arrow's local transform values, so it is placed relative to this
        // tile.
        t.SetParent(transform, false);

        fxEnergyTransferArrow.SetColor(aColor);
        m_FxEnergyTransferArrows.Add(aId, fxEnergyTransferArrow);
    }

    public void RemoveAllEnergyTransformArrows()
    {
        foreach (FXEnergyTransferArrow fxEnergyTransferArrow in m_FxEnergyTransferArrows.Values)
        {
            PoolObject poolObject = fxEnergyTransferArrow.GetComponent<PoolObject>();
            poolObject.ReturnToPool();
        }

        // Cleared after the loop because the dictionary cannot change while it is being
        // enumerated.
        m_FxEnergyTransferArrows.Clear();
    }

    public void RemoveEnergyTransformArrow(int aId)
    {
        foreach (KeyValuePair<int, FXEnergyTransferArrow> pair in m_FxEnergyTransferArrows)
        {
            if (pair.Key == aId)
            {
                PoolObject poolObject = pair.Value.GetComponent<PoolObject>();
                poolObject.ReturnToPool();
                // Removing an entry inside the foreach only works because the method returns
                // immediately afterwards.
                m_FxEnergyTransferArrows.Remove(pair.Key);
                return;
            }
        }
    }



    // --------------------------------------------------------------------------------------------
    // Nested types.
    // --------------------------------------------------------------------------------------------
    [Serializable]
    public struct BuildingGroup
    {
        public EEnergyTypeUI EnergyType;
        public Mesh[]        BuildingMeshes;
        public Material[]    BuildingMaterials;
    }


    [Serializable]
    public struct TileSideInfo
    {
        /// <summary>
        /// GetTileSide searches by this direction, while the position in the array defines the
        /// neighbour ring.
        /// </summary>
        public ETileSideDirection Direction;
        public HexagonTileSide    TileSide;
    }
}
