/*
 * Broadcasts a screen-change command for the configured screen type, but only when that screen
 * isn't already open.
 */
using UnityEngine;
using UnityEngine.UI;

public class BroadcastScreenChange : MonoBehaviour

{

	[SerializeField]
	public AllalorToggle Button;

	[SerializeField]
	public EScreen ScreenType;

	public void Broadcast()
	{
		if(!Manager.Screen.IsScreenOpen(ScreenType))
			Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_CHANGE_CURRENT, ScreenType);
	}




}
