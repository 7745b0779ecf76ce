/*
 * Shows one race's lore facts as a five-slot carousel. Setup collects the player's RaceLore
 * inventory items for the given race into a fixed array indexed by each item's LoreId, leaving a
 * null slot for each fact the player lacks, and then shows slot 0. Arrow clicks and icon clicks
 * all go through UpdateVisual, which records the current index and refreshes the text, icons,
 * arrow buttons and panel lock state together.
 */
using System.Collections.Generic;
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoreLayout : MonoBehaviour
{
	private static readonly string FACT_TITLE_LOC = "UI_SCREEN_RaceLore_FactTitle";

	private static readonly string UNKNOWN_FACT_LOC = "UI_SCREEN_RaceLore_UnknownFactDesc";

	[SerializeField]
	private TextMeshProUGUI m_FactTitleText;

	[SerializeField]
	private TextMeshProUGUI m_FactText;

	[SerializeField]
	private TextMeshProUGUI m_FactCount;

	[SerializeField]
	private Animator[] m_IconAnimator;

	[SerializeField]
	private Animator m_PanelAnimator;

	[SerializeField]
	private Button m_LeftButton;

	[SerializeField]
	private Button m_RightButton;

	private string m_RaceId;

	private RaceLoreItem[] m_RaceLoreItems;

	private int m_CurrentIndex;

	/// <summary>
	/// Slot count; it sets the array length, the "n/5" denominator and the last index the right
	/// arrow can reach.
	/// </summary>
	private readonly int m_MaxLore = 5;

	public void Setup(string aRaceId)
	{
		m_RaceId = aRaceId;
		List<BaseItem> list = Manager.Inventory.TryGetItems(EItemCategory.RaceLore);
		// Each owned item is stored at its LoreId, so LoreIds must fall in 0 to 4; if two items
		// share a LoreId, the later one in the inventory list wins.
		m_RaceLoreItems = new RaceLoreItem[m_MaxLore];
		for (int i = 0; i < list.Count; i++)
		{
			RaceLoreItem raceLoreItem = (RaceLoreItem)(object)list[i];
			if (raceLoreItem.GetData<DLore>().Race == m_RaceId)
			{
				m_RaceLoreItems[raceLoreItem.GetData<DLore>().LoreId] = raceLoreItem;
			}
		}
		// Removing before adding keeps repeated Setup calls from stacking duplicate click
		// handlers.
		m_LeftButton.onClick.RemoveListener(OnLeftButtonClicked);
		m_LeftButton.onClick.AddListener(OnLeftButtonClicked);
		m_RightButton.onClick.RemoveListener(OnRightButtonClicked);
		m_RightButton.onClick.AddListener(OnRightButtonClicked);
		UpdateVisual(0);
	}

	private void UpdateVisual(int aIndex)
	{
		m_CurrentIndex = aIndex;
		UpdateText(aIndex);
		UpdateIcons(aIndex);
		UpdateButtons(aIndex);
		m_PanelAnimator.SetBool("IsLock", m_RaceLoreItems[m_CurrentIndex] == null);
	}

	private void UpdateText(int aIndex)
	{
		// The generic title is written first and then replaced only when the fact is owned, so
		// locked slots keep it.
		m_FactTitleText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), FACT_TITLE_LOC);
		if (m_RaceLoreItems[aIndex] != null)
		{
			m_FactTitleText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content.ToString(), m_RaceLoreItems[aIndex].GetData().Name);
			m_FactText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content.ToString(), m_RaceLoreItems[aIndex].GetData().Description);
		}
		else
		{
			m_FactText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general.ToString(), UNKNOWN_FACT_LOC);
		}
		// The denominator is the slot count, not the owned count: index 2 shows "3/5" even with
		// one fact owned.
		m_FactCount.text = string.Format("{0}/{1}", aIndex + 1, m_RaceLoreItems.Length);
	}

	private void UpdateIcons(int aIndex)
	{
		for (int i = 0; i < m_RaceLoreItems.Length; i++)
		{
			if (m_RaceLoreItems[i] != null)
			{
				// m_IconAnimator needs at least one entry per slot, matched by index.
				m_IconAnimator[i].SetTrigger((aIndex != i) ? "Unselected" : "Selected");
			}
			else
			{
				m_IconAnimator[i].SetTrigger((aIndex != i) ? "LockedUnselected" : "LockedSelected");
			}
		}
	}

	private void UpdateButtons(int aIndex)
	{
		m_LeftButton.interactable = aIndex != 0;
		// Disabling the arrows at 0 and 4 keeps the pre/post increments in the click handlers
		// inside the array.
		m_RightButton.interactable = aIndex != m_MaxLore - 1;
	}

	private void OnLeftButtonClicked()
	{
		UpdateVisual(--m_CurrentIndex);
	}

	private void OnRightButtonClicked()
	{
		UpdateVisual(++m_CurrentIndex);
	}

	/// <summary>
	/// aIndex goes straight to UpdateVisual with no range check, so it must be 0 to 4.
	/// </summary>
	public void OnIconButtonClicked(int aIndex)
	{
		UpdateVisual(aIndex);
	}
}
