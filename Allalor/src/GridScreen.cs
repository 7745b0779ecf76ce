/*
 * Shows the current grid with a button that collects everything waiting from grid production. Open
 * shows the grid, adds tutorial markers and zooms fully out; it also enlarges the alpha display
 * unless the district screen is open. Close hides the grid and destroys its controller. The
 * pending total is summed over all grid production actions and recounted on production and
 * gathering reports, and the collect button also reacts to screens opening and closing.
 */
using System.Collections.Generic;
using UnityEngine;
using allalor.common.patterns;
using UnityEngine.UI;
using TMPro;
using allalor.localization.driver;

public class GridScreen : BaseScreen
{
	#region Fields & Properties

	[SerializeField] private Button m_CollectButton;
	[SerializeField] private TextMeshProUGUI m_TxtAmount;

	[Header("Tutorial")]
	[SerializeField] private TextAsset m_TutorialId;
	[SerializeField] private List<TutorialPos> m_TutorialGridPositions;

	/// <summary>
	/// Total waiting across all grid production actions; the collect button is shown only while
	/// this is above zero.
	/// </summary>
	private int m_AmountToCollect;

	/// <summary>
	/// A grid cell position and the id of the tutorial element to place there.
	/// </summary>
	[System.Serializable] private struct TutorialPos {
		public int X;
		public int Y;
		public string TutorialElementId;
	}

	#endregion

	#region Unity Callbacks

	#endregion

	#region Public Methods

	/// <summary>
	/// The grid is hidden and its controller destroyed and cleared before the base close runs.
	/// </summary>
	public override void Close()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_HIDE, Manager.Grid.CurrentGridIndex);
		if (Manager.Grid.GridController != null)
		{
			Destroy(Manager.Grid.GridController.gameObject);
		}
		Manager.Grid.GridController = null;

		base.Close();
	}

	public override void Open()
	{
		base.Open();
		UpdateGatherAmount();
		Manager.Grid.ShowCurrentGrid();
		AddTutorialElements();

		// GridController is read only after ShowCurrentGrid has run; Close leaves it null.
		GridZoomHandler zoomHandler = Manager.Grid.GridController.ZoomHandler;
		zoomHandler.ZoomAtLevel(zoomHandler.MaxZoomOutFactor);

		if (!Manager.Screen.IsScreenOpen(EScreen.DistrictScreen))
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.ALPHA_SIZE, AlphaController.EAlphaSize.Big);
		}
	}

	private void AddTutorialElements()
	{
		// The tutorial is looked up by the text asset's name, not its content, and markers are
		// added only while that tutorial is incomplete.
		TTutorial tutorial = TemplateConfig.GetTutorial(m_TutorialId.name);

		if (Manager.Tutorial.IsTutorialCompleted(tutorial))
		{
			return;
		}

		for (int i = 0; i < m_TutorialGridPositions.Count; i++)
		{
			int posId;
			TutorialPos pos;
			pos = m_TutorialGridPositions[i];
			posId = Grid.GetPositionId(pos.X, m_TutorialGridPositions[i].Y);
			Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_GRID_TUTOELEMENT_ADD, posId, m_TutorialGridPositions[i].TutorialElementId);
		}
	}

	public override void OnCommand(CDDispatch aCDDispatch)
	{
		if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
		{
			ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
		}

		base.OnCommand(aCDDispatch);
	}

	/// <summary>
	/// Unlike the command path, every report here, handled or not, also reaches the base class.
	/// </summary>
	public override void OnReport(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.GRID_PRODUCTION_COMPLETE:
			case CDDispatchId.CLUSTER_GATHERED:
				UpdateGatherAmount();
				break;
			case CDDispatchId.SCREEN_OPEN:
			case CDDispatchId.SCREEN_CLOSE:
				UpdateCollectButtonVisibility();
				break;
			default:
				break;
		}
		base.OnReport(aCDDispatch);
	}

	/// <summary>
	/// The button is also hidden whenever the district screen is open, which is why screen open and
	/// close reports re-run this check.
	/// </summary>
	private void UpdateCollectButtonVisibility()
	{
		if (m_AmountToCollect <= 0 || Manager.Screen.IsScreenOpen(EScreen.DistrictScreen))
		{
			m_CollectButton.gameObject.SetActive(false);
		}
		else
		{
			m_CollectButton.gameObject.SetActive(true);
		}
	}


	private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
	{
		if (aBackButtonId == EBackButtonHandle.GridScreen)
		{
			Manager.BackButtonManager.ShowQuitGameConfirmation();
		}
	}

	/// <summary>
	/// Example: two grid production actions waiting 3 and 5 give 8, which is passed as the first
	/// argument of the localized format string.
	/// </summary>
	private void UpdateGatherAmount()
	{
		List<BaseTimedAction> generalProductionActions = Manager.TimedAction.FindAll((aX) => aX is GridProductionAction);
		m_AmountToCollect = 0;
		for (int i = 0; i < generalProductionActions.Count; i++)
		{
			GridProductionAction productionAction = generalProductionActions[i] as GridProductionAction;
			m_AmountToCollect += productionAction.WaitingToBeGatheredQty;
		}

		string formattedString = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_BTN_AutoCollect_Desc");
		m_TxtAmount.text = string.Format(formattedString, m_AmountToCollect);

		UpdateCollectButtonVisibility();
	}

	/// <summary>
	/// The shown amount is not changed here; it is recounted when a CLUSTER_GATHERED or
	/// GRID_PRODUCTION_COMPLETE report arrives.
	/// </summary>
	public void BtnAutoCollect_OnClick()
	{
		Manager.Cluster.GatherAllClusters();
	}

	#endregion

	#region Private Methods
	#endregion
}
