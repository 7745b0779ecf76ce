using Allalor.Igloo.CheatManager;
using Allalor.Igloo.StatsConsole;
using System.Collections;
using UnityEngine;

public class CheatOpener : MonoBehaviour, ICDReportListener
{
	// Use this for initialization
	private void Start()
	{
		Destroy(gameObject);
	}

	private IEnumerator RegisterWhenCDCoreAvailable()
	{
		// Waits one frame per loop until the core exists and is initialised.
		while (Manager.CDCore == null ||
			   !Manager.CDCore.IsInit)
		{
			yield return 0;
		}

		RegisterListener();
	}

	private void RegisterListener()
	{
		//We register to CDCore's OnReport event
		Manager.CDCore.Register(this);
	}

	public void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			// We unregister when this component is destroyed. This way we'll be able to create this component again to register to OnReport().
			Manager.CDCore.Unregister(this);
		}
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		CDDispatchId dispatchID = aCDDispatch.m_DispatchID;

		// Only touch-begin is handled; its first parameter is taken as TouchExt.
		switch (dispatchID)
		{
			case CDDispatchId.TOUCH_BEGIN:
				OnTouchBegin((TouchExt)aCDDispatch.m_Params[0]);
				break;
		}
	}

	private void OnTouchBegin(TouchExt aTouchExt)
	{

	}

	/// <summary>
	/// Toggles the stats console visibility.
	/// </summary>
	[Cheat("Igloo", "Show / Hide console")]
	public static void ShowIglooStatConsole()
	{
		IglooStatsConsole.Instance.Visible = !IglooStatsConsole.Instance.Visible;
	}

}
