using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Refreshes its button whenever the energy of the shuttle given to Setup changes, using CDCore
/// reports.
/// </summary>
public class EnergyTransactionButton : MonoBehaviour, ICDReportListener
{
	[SerializeField]
	private Button m_Button;
	[SerializeField]
	private TextMeshProUGUI m_TxtCost;
	
	private Shuttle m_Shuttle;
	private int m_EnergyCost;

	private Action m_OnTransactionDone;
	private Action m_OnNotEnoughEnergyPopupClosed;
	private Func<bool> m_IsInteractable;

	private void Start()
	{
		Manager.CDCore.Register(this);
	}

	private void OnDestroy()
	{
		// Only unregister while CDCore still exists, since it can be null when this object is
		// destroyed.
		if(Manager.CDCore != null)
		{
			Manager.CDCore.Unregister(this);
		}		
	}

	/// <summary>
	/// Setup this button
	/// </summary>
	/// <param name="aEnergyCost">Cost when clicking the button.</param>
	/// <param name="aShuttle">Shuttle.</param>
	/// <param name="aOnTransactionDone">Called when the energy transaction is successful.</param>
	/// <param name="aOnNotEnoughEnergyPopupClosed">Called when the "Not Enough Energy Popup" is closed without buying more energy.</param>
	/// <param name="aIsInteractable">Set the button interactable only if this method returns true. If set to null, the button is always interactable.</param>
	public void Setup(int aEnergyCost, Shuttle aShuttle, Action aOnTransactionDone, Action aOnNotEnoughEnergyPopupClosed, Func<bool> aIsInteractable = null)
	{
		m_Shuttle = aShuttle;
		m_EnergyCost = aEnergyCost;
		m_OnTransactionDone = aOnTransactionDone;
		m_OnNotEnoughEnergyPopupClosed = aOnNotEnoughEnergyPopupClosed;
		m_IsInteractable = aIsInteractable;

		UpdateButton();
	}

	public void BtnConfirm_OnClicked()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.BUTTON_NEUTRAL);

		// Equal energy is enough, so the balance can reach exactly zero.
		if(m_Shuttle.Energy >= m_EnergyCost)
		{
			ExecuteTransaction();
		}
		else
		{
			ShowNotEnoughEnergyPopup();
		}
	}
	
	/// <summary>
	/// The popup's response comes back through OnClose.
	/// </summary>
	private void ShowNotEnoughEnergyPopup()
	{
		PopupConfig lPopupRepair = new PopupConfig()
		{
			OnClose = OnNotEnoughEneryPopupClosed
		};

		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupEnergyRefill, new object[] { lPopupRepair, m_Shuttle });
	}
	
	private void OnNotEnoughEneryPopupClosed(EScreenResponse a_Response)
	{
		switch(a_Response)
		{
			// Deducts the cost without checking the energy again.
			case EScreenResponse.ConfirmTransaction:
				ExecuteTransaction();
				break;
			// Responses other than these two call no callback.
			case EScreenResponse.Okay:
				// Confirm button of not enough energy popup
				if(m_OnNotEnoughEnergyPopupClosed != null)
				{
					m_OnNotEnoughEnergyPopupClosed();
				}
				break;
		}
	}

	private void ExecuteTransaction()
	{
		// A negative delta deducts the cost, e.g. 50 energy and a cost of 20 leave 30.
		m_Shuttle.ChangeEnergy(-m_EnergyCost);

		if(m_OnTransactionDone != null)
		{
			m_OnTransactionDone();
		}
	}
	
	private void OnShuttleEnergyChange(Shuttle aShuttle)
	{
		// Every button gets every energy report, so only refresh for its own shuttle.
		if(aShuttle == m_Shuttle)
		{
			UpdateButton();
		}
	}
	
	private void UpdateButton()
	{
		// Energy does not affect this, so a button can be clicked while short and then show the
		// refill popup.
		m_Button.interactable = IsInteractable;
		m_TxtCost.text = m_EnergyCost.ToString();
	}

	public bool IsInteractable
	{
		get
		{
			return m_IsInteractable == null
				|| m_IsInteractable();
		}
	}
	
	public void OnReport(CDDispatch aCDDispatch)
	{
		CDDispatchId reportId = aCDDispatch.m_DispatchID;
		switch(reportId)
		{
		case CDDispatchId.SHUTTLE_ENERGY_CHANGE:
			OnShuttleEnergyChange((Shuttle)aCDDispatch.m_Params[0]);
			break;
		}
	}
}
