/*
 * Shows a loot box reveal. Setup reads an SScreenConfig, picks the container layout whose slot
 * count matches the template's reward quantity, creates one hidden item button per result and
 * spawns the 3D box. It also deactivates the return screen and every overlay and HUD screen, and
 * turns main UI rendering off. Opening the box passes the result rarities and the slots' screen
 * positions to LootBox.OpenBox together with the OnOrbPlaced callback, which reveals the buttons
 * one by one in result order. Once every result is revealed the OK button appears, and Quit
 * restores rendering, reactivates the recorded screens and closes this screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootBoxScreen : BaseScreen
{
	/// <summary>
	/// Setup receives this as its object argument and unboxes it, so passing any other type throws
	/// an InvalidCastException.
	/// </summary>
	public struct SScreenConfig
    {
		public EScreen m_ScreenToGoWhenClosed;
		public TLootBox m_LootBoxTemplate;
		public List<TLootBox.LootResult> m_LootResults;
	}

	/// <summary>
	/// There is one serialized layout per reward count; the length of each entry's slot array is
	/// compared with the template's reward quantity.
	/// </summary>
	[System.Serializable]
	public struct LootContainerInfo
	{
		public RectTransform[] UIContainers;
	}

	[SerializeField]
	private Animator m_Camera3DAnimator;
	[SerializeField]
	private ButtonItemLootBox m_ButtonItemLootBoxPrefab;
	[SerializeField]
	private List<LootContainerInfo> m_ContainersInfo;
    [SerializeField]
    private LootBox m_LootBoxPrefab;
	[SerializeField]
	private RectTransform m_LootBoxContainer;
	[SerializeField]
	private Camera m_3DCamera;
	[SerializeField]
	private Camera m_ForegroundCamera;
	[SerializeField]
	private GameObject m_BtnOpenLootBox;
	[SerializeField]
	private GameObject m_BtnOk;

	private SScreenConfig m_ScreenConfiguration;
	/// <summary>
	/// Holds the return screen first, then each overlay or HUD screen deactivated here; Quit
	/// reactivates them in that order.
	/// </summary>
	private List<EScreen> m_DeactivatedScreens = new List<EScreen>();

	LootBox m_LootBox;
	LootContainerInfo m_LootContainerInfo;
	List<ButtonItemLootBox> m_ButtonItemLootBoxList;
	private bool m_LootBoxOpened = false;
	/// <summary>
	/// This is the index of the next button to reveal, and it is also the count compared with the
	/// number of results to decide when all loot is shown.
	/// </summary>
	private int m_OrbPlacedCount = 0;

	/// <summary>
	/// Holds the main UI rendering state from before this screen turned it off, so Quit puts back
	/// the previous state instead of forcing rendering on.
	/// </summary>
	private bool m_SavedMainUiRendered;

    public override void Setup(object aInfo)
    {
		base.Setup(aInfo);

		m_ScreenConfiguration = (SScreenConfig)aInfo;

		m_LootContainerInfo = GetLootContainerInfo(m_ScreenConfiguration.m_LootBoxTemplate);

		CreateLootBoxes(m_ScreenConfiguration.m_LootResults);

		m_LootBox = Instantiate(m_LootBoxPrefab);
		m_LootBox.transform.SetParent(m_LootBoxContainer, false);
		m_LootBox.Setup(m_ScreenConfiguration.m_LootBoxTemplate);

		m_BtnOk.SetActive(false);

		DeactivateScreens();

		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.LOOT_BOX_IDLE);

		m_SavedMainUiRendered = Manager.Screen.IsMainUiRendered;

		if (m_SavedMainUiRendered)
			Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, false);
    }

	void DeactivateScreens()
	{
		// The return screen is recorded first so that, if it also sits in the overlay or HUD
		// layer, the loop below skips it and does not deactivate it twice.
		m_DeactivatedScreens.Add(m_ScreenConfiguration.m_ScreenToGoWhenClosed);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_DEACTIVATE, m_ScreenConfiguration.m_ScreenToGoWhenClosed);

		List<BaseScreen> screens = Manager.Screen.GetScreensInLayer(ELayer.Overlay, ELayer.Hud);
		for (int i = 0; i < screens.Count; i++)
		{
			BaseScreen screen = screens[i];
			if (!m_DeactivatedScreens.Contains(screen.ScreenType))
			{
				m_DeactivatedScreens.Add(screen.ScreenType);
				Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_DEACTIVATE, screen.ScreenType);
			}
		}
	}

	void Quit()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, m_SavedMainUiRendered);
		for (int i = 0; i < m_DeactivatedScreens.Count; i++)
			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_ACTIVATE, m_DeactivatedScreens[i]);

		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.LootBoxScreen);
	}

	public override void OnCommand(CDDispatch aCDDispatch)
    {
		// The base handling runs after the switch for every id, including the ones handled here.
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.SCREEN_OPEN:
				// Both cameras stay off while the preview popup is open and come back on when it
				// closes.
				if ((EScreen)aCDDispatch.m_Params[0] == EScreen.PopupPreview)
                {
					m_3DCamera.enabled = false;
					m_ForegroundCamera.enabled = false;
				}
				break;

			case CDDispatchId.SCREEN_CLOSE:
				if ((EScreen)aCDDispatch.m_Params[0] == EScreen.PopupPreview)
				{
					m_3DCamera.enabled = true;
					m_ForegroundCamera.enabled = true;
				}
				break;

			case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
				ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
				break;
		}

		base.OnCommand(aCDDispatch);
	}

	void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
	{
		// After the box is opened, back only quits once all loot is revealed; before opening, back
		// acts like the open button.
		if (aBackButtonId == EBackButtonHandle.LootBoxScreen)
		{
			if (m_LootBoxOpened)
			{
				if (IsAllLootDicovered())
				{
					Quit();
				}
			}
			else
            {
				BtnOpenLootBox_OnClick();
			}
		}
	}

	void CreateLootBoxes(List<TLootBox.LootResult> aLootResults)
    {
		m_ButtonItemLootBoxList = new List<ButtonItemLootBox>();
		for(int i = 0; i < aLootResults.Count; i++)
        {
			// Result i goes into slot i, so the chosen layout must have at least as many slots as
			// there are results.
			CreateButtonItemLootBox(aLootResults[i].Item, aLootResults[i].Quantity, aLootResults[i].IsDupe, i);
        }
	}

	void CreateButtonItemLootBox(BaseItem aItem, int aQty, bool aIsDupe, int aIndex)
	{
		ButtonItemLootBox buttonItemLootBox = Instantiate(m_ButtonItemLootBoxPrefab);
		buttonItemLootBox.transform.SetParent(m_LootContainerInfo.UIContainers[aIndex], false);
		buttonItemLootBox.Setup(aItem, aQty, null, ButtonItemLootBox.ETransition.In, aIsDupe);
		// The button stays hidden until OnOrbPlaced reveals it.
		buttonItemLootBox.gameObject.SetActive(false);
		m_ButtonItemLootBoxList.Add(buttonItemLootBox);
	}
	
	LootContainerInfo GetLootContainerInfo(TLootBox aLootboxTemplate)
    {
		for (int i = 0; i < m_ContainersInfo.Count; i++)
		{
			// The first entry whose slot count equals the reward quantity wins; a template with 3
			// rewards uses the first 3-slot layout.
			if (m_ContainersInfo[i].UIContainers.Length == aLootboxTemplate.m_RewardQuantity)
			{
				return m_ContainersInfo[i];
			}
		}

		// With no matching entry, the returned default struct has a null UIContainers array.
		return new LootContainerInfo();
	}

	public void BtnOpenLootBox_OnClick()
    {
		Manager.CDCore.BroadcastCommand(CDDispatchId.STOPSOUND, SoundStringHolder.LOOT_BOX_IDLE);
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.LOOT_BOX_CLICK);

		m_LootBoxOpened = true;

		m_BtnOpenLootBox.SetActive(false);

		// There is one rarity per result, in result order, which is the same order in which
		// OnOrbPlaced reveals the buttons.
		var rarityList = new List<ERarity>();

		for (int i = 0; i < m_ScreenConfiguration.m_LootResults.Count; i++)
		{
			rarityList.Add(m_ScreenConfiguration.m_LootResults[i].Item.GetData().Rarity);
		}

		m_LootBox.OpenBox(rarityList.ToArray(), m_ForegroundCamera, GetContainersScreenPos(), OnOrbPlaced);

		m_Camera3DAnimator.SetTrigger("TriggerCamera");
	}

	public void BtnOk_OnClick()
    {
		Quit();
    }

	void OnOrbPlaced()
    {
		// Each call reveals the button at the current count. With 3 results, the third call makes
		// IsAllLootDicovered true and shows OK.
		m_ButtonItemLootBoxList[m_OrbPlacedCount].gameObject.SetActive(true);

		m_OrbPlacedCount++;

		if (IsAllLootDicovered())
		{
			m_BtnOk.SetActive(true);
		}
	}

	bool IsAllLootDicovered()
    {
		return m_OrbPlacedCount == m_ScreenConfiguration.m_LootResults.Count;
	}

	Vector2[] GetContainersScreenPos()
    {
		var result = new List<Vector2>();

		foreach (var rectTransform in m_LootContainerInfo.UIContainers)
		{
			// Each slot's world position is converted with the foreground camera, keeping the slot
			// order.
			result.Add(RectTransformUtility.WorldToScreenPoint(m_ForegroundCamera, rectTransform.position));
		}

		return result.ToArray();
	}
}
