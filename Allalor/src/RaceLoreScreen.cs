/*
 * Builds a full-screen lore view for one race. Setup reads a RaceLoreScreenArgs, shows the race
 * either as an animated Spine body or as a static texture, and replaces the race and energy
 * buttons. It then lists the race's production outputs with pooled icons, marking each one
 * discovered or not against the size of the cluster at the given grid position. Open and Close
 * toggle a blocker and broadcast commands that switch main UI and 3D rendering off and back on;
 * Close also returns the pooled icons. The back-button dispatch for this screen closes it.
 */
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaceLoreScreen : BaseScreen
{
    [SerializeField]
    private HabitatRaceInfoDisplayer m_RaceInfoDisplayer;

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private GameObject m_Blocker;

    [SerializeField]
    private LoreLayout m_LoreLayout;

    [SerializeField]
    private TextMeshProUGUI m_XpBonusText;

    [SerializeField]
    private ButtonRace m_ButtonRacePrefab;

    [SerializeField]
    private RectTransform m_ButtonRaceContainer;

    [SerializeField]
    private ButtonEnergyType m_ButtonEnergyTypePrefab;

    [SerializeField]
    private RectTransform m_ButtonEnergyTypeContainer;

    [SerializeField]
    private RectTransform m_PanelResourceContainer;

    [SerializeField]
    private Vector3 m_PanelResourceScale;

    [SerializeField]
    private PanelRaceConflict m_PanelRaceConflictPrefab;

    [SerializeField]
    private RectTransform m_PanelRaceConflictContainer;

    [SerializeField]
    private RawImage m_RawImgRaceBody;

    [SerializeField]
    private SkeletonGraphic m_SpineRaceBody;

    [SerializeField]
    private RawImage m_RawImgRaceLore;

    /// <summary>
    /// Holds the pooled icons created in Setup. Close returns each one to the pool and then sets
    /// the list to null, so Close relies on Setup having run.
    /// </summary>
    private System.Collections.Generic.List<PanelResourceContent> m_PanelResourceContents;

    /// <summary>
    /// Kept so that a later Setup destroys the old buttons before creating new ones, leaving one of
    /// each in its container.
    /// </summary>
    private ButtonRace m_ButtonRace;

    private ButtonEnergyType m_ButtonEnergy;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        RaceLoreScreenArgs lArgs = (RaceLoreScreenArgs)aInfo;
        string lRaceId = lArgs.raceId;

        // A null or empty id logs and returns early, leaving the body, buttons and icons from any
        // previous Setup in place.
        if (string.IsNullOrEmpty(lRaceId))
        {
            UnityEngine.Debug.LogError("RaceLoreScreen :: Setupt :: Missing raceId in Caller of action for Setup RaceLoreScreen");
            return;
        }

        Race lRace = Manager.Race.GetRace(lRaceId);
        TRace lTRace = TemplateConfig.GetRace(lRaceId);

        // Spine is used only when the profile allows animated characters and skeleton data exists
        // for the race's asset key; otherwise the big static texture is shown. Each branch enables
        // one of the two body objects and disables the other.
        if (Manager.Profile.UseCharactersAnimated && AssetDictionaryUtil.GetSkeletonData(lRace.Data.AssetDictKey))
        {
            m_SpineRaceBody.gameObject.SetActive(true);
            m_RawImgRaceBody.gameObject.SetActive(false);
            m_SpineRaceBody.skeletonDataAsset = AssetDictionaryUtil.GetSkeletonData(lRace.Data.AssetDictKey);
            m_SpineRaceBody.material = AssetDictionaryUtil.GetMaterial(lRace.Data.AssetDictKey);
            // Initialize(true) rebuilds the graphic so the newly assigned skeleton data and
            // material take effect.
            m_SpineRaceBody.Initialize(true);
        }
        else
        {
            m_SpineRaceBody.gameObject.SetActive(false);
            m_RawImgRaceBody.gameObject.SetActive(true);
            m_RawImgRaceBody.texture = AssetDictionaryUtil.GetBigTexture(lRace.Data.AssetDictKey);
        }

        m_RawImgRaceLore.texture = AssetDictionaryUtil.GetBackgroundBig(lRace.Data.AssetDictKey);

        if (m_ButtonRace != null)
        {
            Destroy(m_ButtonRace.gameObject);
        }
        ButtonRace lButtonRace = Instantiate(m_ButtonRacePrefab);
        m_ButtonRace = lButtonRace;
        lButtonRace.transform.SetParent(m_ButtonRaceContainer, false);
        lButtonRace.Setup(lRace, ButtonRace.EName.NoName, ButtonRace.EQty.NoQty, ButtonRace.EState.Normal, ButtonRace.EIsReputation.No);
        lButtonRace.DisableButton();

        if (m_ButtonEnergy != null)
        {
            Destroy(m_ButtonEnergy.gameObject);
        }
        ButtonEnergyType lButtonEnergy = Instantiate(m_ButtonEnergyTypePrefab);
        m_ButtonEnergy = lButtonEnergy;
        lButtonEnergy.transform.SetParent(m_ButtonEnergyTypeContainer, false);
        lButtonEnergy.Setup(lRace.Energy.EnergyType, ButtonEnergyType.EState.NormalEmpty);

        // The cluster found at grid and pos supplies the size that the discovery test in the loop
        // compares against.
        Cluster lCluster = Manager.Cluster.GetClusterAtPos(lArgs.grid, lArgs.pos);

        // Production associé à la race
        m_PanelResourceContents = new System.Collections.Generic.List<PanelResourceContent>();
        // The loop index doubles as the resource level. A production that is missing from the
        // config is skipped but still uses up its index.
        for (int i = 0; i < lTRace.Productions.Count; i++)
        {
            TGridProduction lProd = TemplateConfig.GetGridProduction(lTRace.Productions[i].Id);
            if (lProd == null)
            {
                continue;
            }

            // Icons come from the InventoryIcon pool, are reparented without keeping their world
            // position, and are then scaled by m_PanelResourceScale.
            PanelResourceContent lContent = (PanelResourceContent)Manager.Pool.GetFromPool(PoolObjectId.InventoryIcon, true, true);
            lContent.transform.SetParent(m_PanelResourceContainer, false);
            lContent.transform.localScale = m_PanelResourceScale;
            lContent.Setup(lProd.GetRecipe().GetTItemOut());
            // Levels at or below ResourceLevelDiscovered are always unlocked. A higher level
            // unlocks when the cluster count reaches RequiredClusterSize, and unlocking saves that
            // level into the race data. Example: with discovered level 1, a cluster count of 4,
            // and required sizes 3 and 5 for levels 2 and 3, level 2 unlocks and is saved, while
            // level 3 shows UndiscoveredCluster.
            bool lUnlocked = true;

            if (i > lRace.Data.ResourceLevelDiscovered)
            {
                lUnlocked = lCluster.Count >= lProd.RequiredClusterSize;
                if (lUnlocked)
                {
                    lRace.Data.ResourceLevelDiscovered = i;
                }
            }

            lContent.SetState(lUnlocked ? PanelResourceContent.EState.Normal : PanelResourceContent.EState.UndiscoveredCluster);

            m_PanelResourceContents.Add(lContent);
        }

        SetRaceInfo(lRaceId);

        m_LoreLayout.Setup(lRaceId);

        float lXpBonus = Manager.Race.GetRaceXpBonus(lRaceId);

        // The bonus panel (the text's parent) is shown only for a positive bonus, and the float is
        // written as it is, e.g. 12.5 gives "+ 12.5% BONUS".
        if (lXpBonus > 0.0f)
        {
            m_XpBonusText.transform.parent.gameObject.SetActive(true);
            m_XpBonusText.text = string.Format("+ {0}% BONUS", lXpBonus);
        }
        else
        {
            m_XpBonusText.transform.parent.gameObject.SetActive(false);
        }
    }

    public override void Open()
    {
        base.Open();
        // The blocker stays active while the screen is open, and the broadcasts switch off main UI
        // and 3D rendering underneath it.
        m_Blocker.gameObject.SetActive(true);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, false);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, false);
    }

    public override void Close()
    {
        // Pooled icons are returned before rendering is restored and base.Close runs.
        for (int i = 0; i < m_PanelResourceContents.Count; i++)
        {
            m_PanelResourceContents[i].ReturnToPool();
        }
        m_PanelResourceContents.Clear();
        m_PanelResourceContents = null;

        m_Blocker.gameObject.SetActive(false);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, true);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, true);

        base.Close();
    }

    public void SetRaceInfo(string aRaceId)
    {
        m_RaceInfoDisplayer.SetRaceInfo(aRaceId);
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            // Only the back-button dispatch is handled here, and every dispatch is then forwarded
            // to the base screen.
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;
        }

        base.OnCommand(aCDDispatch);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.RaceLoreScreen)
        {
            Close();
        }
    }

    #region Structures
    /// <summary>
    /// grid and pos locate the cluster that the resource discovery test uses.
    /// </summary>
    public struct RaceLoreScreenArgs
    {
        public string raceId;
        public Grid grid;
        public int pos;
    }
    #endregion
}
