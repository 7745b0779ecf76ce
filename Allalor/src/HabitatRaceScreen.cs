/*
 * Screen for one habitat position (Grid, PosId) with two modes. In production mode it shows an
 * existing race's recipe panels, sell price and energy type. In build mode it lists discovered
 * races, grouped into one panel per energy, and lets the player pick one and buy it. Setup and
 * Refresh store the mode, grid, position and race id, then UpdateScreen switches panels, buttons
 * and the race animator to match. Clicking a race button updates the info displayer, animator and
 * buttons. Buying or selling broadcasts a grid command and closes the screen. Dispatch reports
 * keep the recipes and selection in step with grid changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Spine.Unity;
using System;
using Allalor.Igloo.CheatManager;
using allalor.common.patterns;
using allalor.localization.driver;

public class HabitatRaceScreen : BaseScreen {
	[SerializeField] private GameObject m_SelectionPanel;
  [SerializeField] private GameObject m_ProductionPanel;
  [SerializeField] private TransactionButton m_BtnBuy;
  [SerializeField] private GameObject m_BtnSell;
  [SerializeField] private RawImage m_ProductionHabitatBackground;

  [SerializeField] private TextMeshProUGUI m_TxtTitle;
  [SerializeField] private TextMeshProUGUI m_EnergyTypeText;
  [SerializeField] private HabitatRaceInfoDisplayer m_RaceInfoDisplayer;

  [SerializeField] private Animator m_RaceAnimator;

  [Header("Race Presentation")]
  [SerializeField] private Animator m_BracketAnimator;
  [SerializeField] private RawImage m_RawImgRaceBody;
  [SerializeField] private SkeletonGraphic m_SpineRaceBody;

  [Header("Race Production")]
  [SerializeField] private TextMeshProUGUI m_SellPriceText;
  [SerializeField] private PanelClusterRecipe m_PanelClusterRecipePrefab;
  [SerializeField] private RectTransform m_PanelClusterRecipeContainer;
  private List<PanelClusterRecipe> m_PanelClusterRecipeList;

  [Header("Race Selection")]
  [SerializeField] private TextMeshProUGUI m_BuildPriceText;
  [SerializeField] private ButtonRace m_ButtonRacePrefab;
  [SerializeField] private PanelRaceSelection m_PanelRaceSelectionPrefab;
  [SerializeField] private RectTransform m_PanelRaceSelectionContainer;
	[SerializeField] private Animator m_PanelClusterRecipeAnimator;
  [SerializeField] private ButtonEnergyType m_ButtonEnergyTypePrefab;
  [SerializeField] private RectTransform m_ButtonEnergyTypeContainer;

  [Header("Tutorial")]
  [SerializeField] private TextAsset m_TutorialId;
  [SerializeField] private List<TutorialRace> m_TutorialRaces;
  [SerializeField] private TutorialElement m_FirstRecipeTutorialElement;
  [SerializeField] private TutorialElement m_FirstResourceTutorialElement;

  /// <summary>
  /// Pairs a race id with a tutorial element id. AddTutorialElements attaches that id to the
  /// matching race button.
  /// </summary>
  [Serializable]
  private struct TutorialRace {
    public string Race;
    public string TutorialElementId;
  }

  public ScrollRect m_ScrollRect;
  private ButtonEnergyType m_ButtonEnergyType;


  private readonly List<TutorialElement> m_TutorialElements = new List<TutorialElement>();

  private bool m_IsProduction;
  private string m_RaceId;

  public Grid Grid { get; private set; }
  public int PosId { get; private set; }

  private bool m_RaceSelectionInited = false;
  private ButtonRace m_SelectedRace = null;

  /// <summary>
  /// These values are written to the race animator's "State" integer, and UpdateRaceAnimator reads
  /// that integer back as this enum.
  /// </summary>
  public enum ERaceState {
    Hidden = 0,
    In = 1,
    Out = 2,
  }

  private static bool s_ShowAllRecipe;

  /// <summary>
  /// Cheat toggle. Setting it stores the flag and immediately redraws the screen if one is
  /// currently open.
  /// </summary>
  [Cheat("Production", "Show All Recipes", false)]
  public static bool ShowAllRecipes {
    get { return s_ShowAllRecipe; }
    set {
      s_ShowAllRecipe = value;
      HabitatRaceScreen screen = Manager.Screen.GetScreen(EScreen.HabitatRaceScreen) as HabitatRaceScreen;
      if (screen != null) {
        screen.UpdateScreen();
      }
    }
  }

  public override void Setup(object aInfo) {
    base.Setup(aInfo);

    // aInfo must be an object[] laid out as [bool isProduction, Grid, int posId, string raceId].
    // The fourth entry is read only in production mode. A missing or wrongly typed entry makes the
    // casts throw.
    object[] paramArray = aInfo as object[];
    m_IsProduction = (bool)paramArray[0];
    Grid = paramArray[1] as Grid;
    PosId = (int)paramArray[2];
    m_RaceId = m_IsProduction ? paramArray[3] as string : string.Empty; // only production mode needs raceId

		// In production mode without a race id, the screen logs and stops before building any
		// content.
		if (m_IsProduction && string.IsNullOrEmpty(m_RaceId)) {
      Debug.LogError("QRS: Missing raceId in Caller of action for Setup HabitatRaceScreen");
      return;
    }

    // The list has to exist before UpdateScreen, because SetupProductionTable indexes into it.
    m_PanelClusterRecipeList = new List<PanelClusterRecipe>();

    UpdateScreen();

    // Restores the scroll position saved by Close. A stored value of 0 (the bottom, in normalized
    // vertical terms) is treated as nothing saved.
    if (!m_IsProduction && s_ScrollPos != 0) {
      m_ScrollRect.verticalNormalizedPosition = s_ScrollPos;
    }
  }

  /// <summary>
  /// Static, so the build-mode scroll position carries over from one opening of the screen to the
  /// next.
  /// </summary>
  private static float s_ScrollPos;
  public override void Close() {
    if (!m_IsProduction) {
      s_ScrollPos = m_ScrollRect.verticalNormalizedPosition;
    }

		// Plays the race presentation out. UpdateRaceAnimator treats Out like Hidden, so the next
		// selection plays it back In.
		m_RaceAnimator.SetInteger("State", (int) ERaceState.Out);

    Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_ZOOM_RESET);
    base.Close();
	}

	/// <summary>
	/// Resets the screen with new info
	/// </summary>
	public void Refresh(bool aIsProduction, Grid aGrid, int aPosId, string aRaceId) {
    m_IsProduction = aIsProduction;
    Grid = aGrid;
    PosId = aPosId;
    m_RaceId = m_IsProduction ? aRaceId : string.Empty;
    UpdateScreen();
  }

  public void UpdateScreen() {
    // Clears any build-mode pick first, because UpdateRaceAnimator and UpdateButtons both read
    // m_SelectedRace.
    if (m_SelectedRace != null) {
      m_SelectedRace.Select(false);
      m_SelectedRace = null;
    }

    m_TxtTitle.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, m_IsProduction ? "UI_SCREEN_RaceHabitat_ProductionTitle" : "UI_SCREEN_RaceHabitat_BuildTitle");
    UpdateRaceAnimator();
    UpdateButtons();

    m_SelectionPanel.SetActive(!m_IsProduction);
    m_ProductionPanel.SetActive(m_IsProduction);
    m_ProductionHabitatBackground.gameObject.SetActive(m_IsProduction);

    // specialization
    if (m_IsProduction) {
      m_RaceInfoDisplayer.SetRaceInfo(m_RaceId);
      Race race = Manager.Race.GetRace(m_RaceId);
      Cluster cluster = Manager.Cluster.GetClusterAtPos(Grid, PosId);
			
      TRace templateRace = TemplateConfig.GetRace(m_RaceId);
			// The sell price depends on the race's NodeUseCount and is shown with a plus sign. For
			// example, a value of 120 displays as "+120".
			m_SellPriceText.text = string.Format("+{0}", templateRace.SellPrice.GetValueFloat(race.Data.NodeUseCount));
      SetupProductionTable(race, cluster);

			m_EnergyTypeText.text = Manager.Race.GetEnergyLocText(race.Energy.EnergyType);

      m_ProductionHabitatBackground.texture = AssetDictionaryUtil.GetBackgroundSmall(templateRace.AssetDictKey);
    } else {
      // The race selection panels are built only once per screen instance, so reopening build mode
      // does not add duplicate panels.
      if (!m_RaceSelectionInited) {
        InitSelection();
        m_RaceSelectionInited = true;
      }
    }
  }

  /// <summary>
  /// A race counts as shown when in production mode or when a race is picked. Shown while already
  /// In fires "Swap". Shown while Hidden or Out switches to In. Not shown while In switches to Out.
  /// Not shown while Hidden or Out changes nothing.
  /// </summary>
  private void UpdateRaceAnimator() {
    bool selection = m_IsProduction || m_SelectedRace != null;
    ERaceState currentAnimation = (ERaceState)m_RaceAnimator.GetInteger("State");

    if (currentAnimation == ERaceState.In && selection) {
      m_RaceAnimator.SetTrigger("Swap");
    } else if (((currentAnimation == ERaceState.Hidden) || (currentAnimation == ERaceState.Out)) && selection) {
      m_RaceAnimator.SetInteger("State", (int)ERaceState.In);
    } else if (currentAnimation == ERaceState.In && !selection) {
      m_RaceAnimator.SetInteger("State", (int)ERaceState.Out);
    }
  }

  public void SetRaceImage() {
    // Uses the production race id if set, otherwise the picked button's race id, so one of the two
    // must be present. Exactly one of the two body objects ends up active: the Spine skeleton when
    // animated characters are enabled and skeleton data exists, else the big texture.
    TRace templateRace = TemplateConfig.GetRace(!string.IsNullOrEmpty(m_RaceId) ? m_RaceId : m_SelectedRace.RaceId);
    m_BracketAnimator.SetInteger("EnergyType", (int)TemplateConfig.GetEnergy(templateRace.Energy.Id).EnergyType);

    if (Manager.Profile.UseCharactersAnimated && AssetDictionaryUtil.GetSkeletonData(templateRace.AssetDictKey) != null) {
      m_SpineRaceBody.gameObject.SetActive(true);
      m_RawImgRaceBody.gameObject.SetActive(false);

      m_SpineRaceBody.skeletonDataAsset = AssetDictionaryUtil.GetSkeletonData(templateRace.AssetDictKey);
      m_SpineRaceBody.material = AssetDictionaryUtil.GetMaterial(templateRace.AssetDictKey);
      m_SpineRaceBody.Initialize(true);
    }
    else {
      m_RawImgRaceBody.gameObject.SetActive(true);
      m_SpineRaceBody.gameObject.SetActive(false);

      m_RawImgRaceBody.texture = AssetDictionaryUtil.GetBigTexture(templateRace.AssetDictKey);
    }
  }

	private void UpdateButtons() {
    // Buy appears only in build mode with a race picked. Sell appears only in production mode.
    bool selection = m_IsProduction || m_SelectedRace != null;
    if (selection) {
      m_BtnBuy.gameObject.SetActive(!m_IsProduction);
      m_BtnSell.SetActive(m_IsProduction);
    } else {
			m_BtnBuy.gameObject.SetActive(false);
      m_BtnSell.SetActive(false);
    }

    // With no race to price, the buy button is left without setup.
    if (string.IsNullOrEmpty(m_RaceId) && m_SelectedRace == null) {
      return;
    }

    Race race = Manager.Race.GetRace(!string.IsNullOrEmpty(m_RaceId) ? m_RaceId : m_SelectedRace.RaceId);
    // The price comes from the race template's Price, evaluated at the race's NodeUseCount and
    // floored. It is paid in soft currency, and OnRaceBought runs on success.
    m_BtnBuy.Setup("HabitatRace Screen", "Buying habitat on grid", TemplateConfig.GetRace(race.Data.Id).Price.GetValueFloor(race.Data.NodeUseCount),
      TemplateConfig.GetSoftCurrency(), OnRaceBought);
  }
	
  public override void OnReport(CDDispatch aDispatch) {
    switch (aDispatch.m_DispatchID) {
      case CDDispatchId.GRID_NODE_REFRESH:
        OnGridNodeRefresh();
        break;

      // Cleaning the grid drops any build-mode pick and hides the race presentation and buttons.
      case CDDispatchId.GRID_NODE_CLEANING_START:
        if (m_SelectedRace != null) {
          m_SelectedRace.Select(false);
          m_SelectedRace = null;
          UpdateRaceAnimator();
          UpdateButtons();
        }
        break;
			
      case CDDispatchId.GRID_TRANSITION:
				Close();
        break;

      case CDDispatchId.TIMED_ACTION_ADD:
        // Any other parameter type yields null and is ignored. The screen redraws only when the
        // new production action belongs to the cluster at this screen's position.
        GridProductionAction newGpa = aDispatch.m_Params[0] as GridProductionAction;
        if (newGpa == null) {
          break;
        }
        if (newGpa.GetCluster == Manager.Cluster.GetClusterAtPos(Grid, PosId)) {
          UpdateScreen();
        }
        break;

      default:
        base.OnReport(aDispatch);
        break;
    }
  }

  private void OnGridNodeRefresh() {
    Cluster cluster = Manager.Cluster.GetClusterAtPos(Grid, PosId);
    // Recipes are rebuilt only when this position holds a cluster of the race the screen is
    // showing.
    if ((cluster == null) || (cluster.RaceId != m_RaceId)) {
      return;
    }

    SetupProductionTable(Manager.Race.GetRace(m_RaceId), cluster);
  }

  public override void OnCommand(CDDispatch aCDDispatch) {
    switch (aCDDispatch.m_DispatchID) {
      case CDDispatchId.SCREEN_OPEN:
        EScreen screenID = (EScreen)aCDDispatch.m_Params[0];
        // Opening one of these screens closes this one. Opening any other screen leaves it open.
        switch (screenID) {
          case EScreen.SpaceMapScreen:
          case EScreen.ObjectiveScreen:
          case EScreen.AgencyScreen:
          case EScreen.HangarScreen:
          case EScreen.BlackMarketScreen:
            Close();
            break;
        }
        break;
			
			case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
        ManageSubMenuBackButtonAction((EBackButtonHandle) aCDDispatch.m_Params[0]);
        break;

      default:
        base.OnCommand(aCDDispatch);
        break;
    }
  }

  private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId) {
    // Only reacts to its own back-button id. If the back-button feature is locked, it asks to quit
    // the game instead of closing.
    if (aBackButtonId == EBackButtonHandle.HabitatRaceScreen) {
      if (Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.BackButton)) {
        Close();
      } else {
        Manager.BackButtonManager.ShowQuitGameConfirmation();
      }
    }
  }

  private void SetupProductionTable(Race aRace, Cluster aCluster) {
    // Builds one recipe panel per production requirement of the cluster. The energy button is
    // created once and then only re-setup.
    List<ProductionRequirement> productionRequirementList = Manager.Cluster.GetAllProductionRequirements(aCluster);

    m_PanelClusterRecipeAnimator.SetInteger("EnergyType", (int)aRace.Energy.EnergyType);

    if(m_ButtonEnergyType == null) {
      m_ButtonEnergyType = Instantiate(m_ButtonEnergyTypePrefab);
      m_ButtonEnergyType.transform.SetParent(m_ButtonEnergyTypeContainer, false);
    }

    m_ButtonEnergyType.Setup(aRace.Energy.EnergyType, ButtonEnergyType.EState.NormalEmpty);

    // Panels are pooled: the list only grows, and panels past the current requirement count are
    // hidden.
    for (int i = 0; i < productionRequirementList.Count; ++i) {
      if (i >= m_PanelClusterRecipeList.Count) {
        m_PanelClusterRecipeList.Add(Instantiate(m_PanelClusterRecipePrefab));
        m_PanelClusterRecipeList[i].transform.SetParent(m_PanelClusterRecipeContainer, false);
      }

      m_PanelClusterRecipeList[i].gameObject.SetActive(true);
      m_PanelClusterRecipeList[i].Setup(aRace, aCluster, productionRequirementList[i]);

			// Tutorial anchors go only on the first panel: its first requirement object, if any,
			// and its resource container.
			if (i == 0) {
        List<GameObject> requirementObjects = m_PanelClusterRecipeList[i].RequirementObjects;
        if(requirementObjects.Count > 0) {
          requirementObjects[0].transform.InjectTutorialElement(m_FirstRecipeTutorialElement);
        }

        m_PanelClusterRecipeList[i].PanelResourceContainer.InjectTutorialElement(m_FirstResourceTutorialElement);
      }
    }

    // Hides the leftover pooled panels. For example, with 4 panels from an earlier call and 2
    // requirements now, panels 2 and 3 are hidden.
    for (int i = productionRequirementList.Count; i < m_PanelClusterRecipeList.Count; ++i) {
      m_PanelClusterRecipeList[i].gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// In build mode m_RaceId is empty, so the lore screen receives an empty race id.
  /// </summary>
  public void OnVisitButtonClicked() {
    RaceLoreScreen.RaceLoreScreenArgs raceLoreScreenArgs = new RaceLoreScreen.RaceLoreScreenArgs() {
      raceId = m_RaceId,
      grid = Grid,
      pos = PosId
    };

    Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.RaceLoreScreen, raceLoreScreenArgs);
  }

  #region Selection
  private void InitSelection() {
    List<Race> availableRaces = Manager.Race.GetRaceByDiscovery();
    GenerateSelectionPanel(availableRaces);
  }

	private void GenerateSelectionPanel(List<Race> aRaces) {
    // Works in two passes. The first creates one panel per distinct energy, in the order races
    // first reach it. The second places each race's button under its energy's panel. Both passes
    // skip races with no energy or a max habitat in cluster of 0 or less. For example, A(fire),
    // B(water), C(fire) gives a fire panel holding A and C, then a water panel holding B.
    Dictionary<TItem, PanelRaceSelection> dictEnergyPanel = new Dictionary<TItem, PanelRaceSelection>();

    for (int i = 0; i < aRaces.Count; ++i) {
      TItem energy = aRaces[i].Energy;
      if ((energy == null) || dictEnergyPanel.ContainsKey(energy) || (aRaces[i].GetMaxHabitatInCluster() <= 0)) {
        continue;
      }

      TEnergy energyInfo = energy as TEnergy;

      PanelRaceSelection newPanelRaceSelection = Instantiate(m_PanelRaceSelectionPrefab);
      newPanelRaceSelection.transform.SetParent(m_PanelRaceSelectionContainer, false);
      newPanelRaceSelection.Setup(energyInfo);

      dictEnergyPanel.Add(energy, newPanelRaceSelection);
    }

    Dictionary<string, ButtonRace> DictRaceIdButtonRace = new Dictionary<string, ButtonRace>();

    for (int i = 0; i < aRaces.Count; ++i) {
      TItem energy = aRaces[i].Energy;
      if ((energy == null) || !dictEnergyPanel.ContainsKey(energy) || (aRaces[i].GetMaxHabitatInCluster() <= 0)) {
        continue;
      }

      Transform panelTransform = dictEnergyPanel[energy].transform;

      ButtonRace newButtonRace = Instantiate(m_ButtonRacePrefab);
      newButtonRace.transform.SetParent(panelTransform, false);
      newButtonRace.Setup(aRaces[i], ButtonRace.EName.Name, ButtonRace.EQty.Qty, ButtonRace.EState.Normal, ButtonRace.EIsReputation.No);
      newButtonRace.OnRaceClickEvent.AddListener(OnRaceSelected);

      // Dictionary.Add throws if two shown races share the same Id.
      DictRaceIdButtonRace.Add(aRaces[i].Data.Id, newButtonRace);
    }

    AddTutorialElements(DictRaceIdButtonRace);
  }

  private void AddTutorialElements(Dictionary<string, ButtonRace> aDictBtnRaces) {

    TTutorial tutorial = TemplateConfig.GetTutorial(m_TutorialId.name);
    // Tutorial components are added at most once per screen, and never once the tutorial is
    // completed.
    if (Manager.Tutorial.IsTutorialCompleted(tutorial) || m_TutorialElements.Count != 0) {
      return;
    }

    for (int i = 0; i < m_TutorialRaces.Count; ++i) {
      TutorialRace race = m_TutorialRaces[i];
      // Configured tutorial races that have no button, because they are undiscovered or filtered
      // out, are skipped.
      if (!aDictBtnRaces.ContainsKey(race.Race)) {
        continue;
      }

      ButtonRace btn = aDictBtnRaces[race.Race];

      TutorialElementButton e = btn.gameObject.AddComponent<TutorialElementButton>();
      e.Id = race.TutorialElementId;
      e.Button = btn.Button;

      m_TutorialElements.Add(e);
    }
  }

  private void OnRaceSelected(ButtonRace aButtonRace) {
    // Clicking the already picked button does nothing. Otherwise the previous pick is deselected
    // before the new one is stored.
    if (m_SelectedRace == aButtonRace) {
      return;
    }

    if (m_SelectedRace != null) {
      m_SelectedRace.Select(false);
    }

    m_SelectedRace = aButtonRace;
    m_RaceInfoDisplayer.SetRaceInfo(m_SelectedRace.RaceId); // set RaceNameText & ProgressBarReputation

    UpdateRaceAnimator();
    UpdateButtons();
  }
 
  private void OnRaceBought() {
    // Relies on m_SelectedRace, which is set whenever the buy button is visible. Construction
    // starts at this grid position with the picked race id, then the screen closes.
    Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START, m_SelectedRace.RaceId, Grid, PosId);

    Close();
  }

  public void OnRaceSold() {
    // Starts cleaning a set that contains only this screen's position, then closes the screen.
    Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_START, Grid, new HashSet<int>() { PosId });

    Close();
  }
  #endregion
}
