/*
 * Shows what a race needs to produce one grid production's output. Setup takes an InitInfo and
 * shows the output item's icon and name. It then adds a cluster panel comparing the required
 * cluster size with the cluster's current count, and one panel per recipe requirement. The icon
 * comes from the object pool and is returned in Close, while the panels are instantiated from
 * prefabs.
 */
using UnityEngine;
using TMPro;
using allalor.common.patterns;
using allalor.localization.driver;

public class PopupRecipe : BaseScreen 
{
	/// <summary>
	/// Carries everything Setup reads: the race, its current cluster and the production requirement
	/// being explained.
	/// </summary>
	public class InitInfo
	{
		public InitInfo(Race aRace, Cluster aCluster, ProductionRequirement aProductionRequirement)
		{
			Race = aRace;
			Cluster = aCluster;
			ProductionRequirement = aProductionRequirement;
		}

		public Race Race { get; private set; }
		public Cluster Cluster { get; private set; }
		public ProductionRequirement ProductionRequirement { get; private set; }
	}

	[SerializeField]
	RectTransform m_PanelResouceContainer;

    [SerializeField]
    private PanelRecipeItemCluster m_PanelRecipeItemClusterPrefab;

    [SerializeField]
    private PanelRecipeItemNormal m_PanelRecipeItemNormalPrefab;

    [SerializeField]
    private RectTransform m_PanelContainer;

    [SerializeField]
    private TextMeshProUGUI m_TxtResourceName;

	private PanelResourceContent m_PanelResourceContent;

	public override void Setup(object aInfo)
	{
		base.Setup(aInfo);

		// Setup expects an InitInfo; any other argument leaves info null.
		var info = aInfo as InitInfo;

		// The requirement's ProductionId indexes the race template's Productions, and that entry's
		// Id selects the grid production template whose recipe output is displayed.
		var race = TemplateConfig.GetRace(info.Race.Data.Id);
		var production = TemplateConfig.GetGridProduction(race.Productions[info.ProductionRequirement.ProductionId].Id);
		// The icon is taken from the pool, so Close must hand it back.
		m_PanelResourceContent = (PanelResourceContent)Manager.Pool.GetFromPool(PoolObjectId.InventoryIcon, worldSpaceObject: true, activate: true);
		m_PanelResourceContent.transform.SetParent(m_PanelResouceContainer, false);
		m_PanelResourceContent.Setup(production.GetRecipe().GetTItemOut());
		m_PanelResourceContent.SetState(PanelResourceContent.EState.Sufficient);
		m_TxtResourceName.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, production.GetRecipe().GetTItemOut().Name);

		var panelRecipeItemCluster = Instantiate<PanelRecipeItemCluster>(m_PanelRecipeItemClusterPrefab);
		panelRecipeItemCluster.transform.SetParent(m_PanelContainer, false);
		// Passes the required cluster size together with the cluster's actual count so the panel
		// can compare them.
		panelRecipeItemCluster.Setup(info.Race, info.ProductionRequirement.RequiredClusterSize, info.Cluster.Count);

		// Create panel
		for (int i = 0; i < info.ProductionRequirement.RecipeRequirements.Count; i++)
        {
            var panelRecipeItemNormal = Instantiate<PanelRecipeItemNormal>(m_PanelRecipeItemNormalPrefab);
            panelRecipeItemNormal.transform.SetParent(m_PanelContainer, false);
            panelRecipeItemNormal.Setup(info.ProductionRequirement.RecipeRequirements[i]);
        }
	}

	public override void Close()
	{
		base.Close();

		// Returns the pooled icon taken in Setup and drops the reference.
		m_PanelResourceContent.ReturnToPool();
		m_PanelResourceContent = null;
	}

	public void BtnOk_OnClick()
    {
		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.PopupRecipe);
    }

	public override void OnCommand(CDDispatch aCDDispatch)
	{
		if(aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
		{
			// The popup closes only for the RecipePopup handle; the command still reaches the base
			// screen.
			ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
		}

		base.OnCommand(aCDDispatch);
	}

	void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
	{
		if (aBackButtonId == EBackButtonHandle.RecipePopup)
		{
			BtnOk_OnClick();
		}
	}
}
