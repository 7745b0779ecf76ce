/*
 * Displays a 3D inspect model of a shuttle with its name, then hands control back to the screen
 * that opened it. Setup reads its arguments, instantiates the view under this screen with the
 * shuttle's inspect object inside it, and disables the blocker. Close destroys the view,
 * re-enables the blocker and broadcasts SCREEN_OPEN for the stored caller with its argument.
 */
using UnityEngine;

public class Shuttle3DScreen : BaseScreen {
	//Serialized Field
	[SerializeField]
	private TMPro.TextMeshProUGUI	m_ShuttleNameText;
	[SerializeField]
	private Shuttle3DView			m_Shuttle3DViewPrefab;
	
	//Private Field
	private Shuttle3DView			m_Shuttle3DView;
	private EScreen					m_ScreenCaller;
	private object					m_CallerArg;

	//Function
	public override void Setup(object aInfo) {
		base.Setup(aInfo);
		// aInfo must be an object[] holding the name string, the caller EScreen, the caller's
		// argument and the TShuttle template, in that order.
		object[] parameters = (aInfo as object[]);
		m_ShuttleNameText.text = (string)parameters[0];
		m_ScreenCaller = (EScreen)parameters[1];
		m_CallerArg = parameters[2];

		//Retrieve
		TShuttle shuttleTemplate = (TShuttle)parameters[3];
		m_Shuttle3DView = Instantiate<Shuttle3DView>(m_Shuttle3DViewPrefab);
		m_Shuttle3DView.transform.SetParent(this.transform, true);
		
		//Instantiate inspect
		Instantiate<GameObject>(AssetDictionaryUtil.GetInspectGameObject(shuttleTemplate.AssetDictKey), m_Shuttle3DView.ShuttleContainer, false);

		//Broadcast / Inform the world
		Manager.CDCore.BroadcastCommand(CDDispatchId.BLOCKER_ENABLE, false);
	}

	public override void Close() {
		Destroy(m_Shuttle3DView.gameObject);

		//Broadcast / Inform the world
		Manager.CDCore.BroadcastCommand(CDDispatchId.BLOCKER_ENABLE, true);

		//Close
		base.Close();

		//Broadcast / Inform the Caller to reopen
		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, m_ScreenCaller, m_CallerArg);
	}

	public void OnBackButtonClicked() {
		// Broadcasts SCREEN_CLOSE instead of calling Close directly; the hardware back path in
		// OnCommand ends here too.
		Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_CLOSE, EScreen.Shuttle3DScreen );
	}

	public override void OnCommand(CDDispatch aCDDispatch)
  {
    if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
    {
      this.ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0] /*aBackButtonId*/);
    }

    base.OnCommand(aCDDispatch);
  }

  private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
  {
    if (aBackButtonId == EBackButtonHandle.Shuttle3DScreen)
    {
      this.OnBackButtonClicked();
    }
  }
}
