#if UNITY_IPHONE
using UnityEngine.iOS;
#endif
using System.Collections;
using System.Collections.Generic;

#if UNITY_EDITOR || UNITY_STANDALONE
#else
using SpilGames.Unity.Base;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity;
#endif

using UnityEngine;

#if UNITY_EDITOR || UNITY_STANDALONE
#else
using SpilGames.Unity.Base.Implementations;
#endif

public class PushNotificationManager : AbstractManager
{
	#region Methods

	public override void Register()
	{
		Manager.PushNotification = this;

		Manager.CDCore.BroadcastReport (CDDispatchId.MANAGER_REGISTER_ENDED, new object[]{gameObject.name});
	}

	public override IEnumerator Init()
	{
		#if UNITY_EDITOR || UNITY_STANDALONE
		#else
		Spil.Instance.OnReward += Spil_Instance_OnReward;
		#endif

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, new object[]{"PushNotificationManager"});
	}

	void OnDestroy ()
	{
		#if UNITY_EDITOR || UNITY_STANDALONE
		#else
		if(Spil.Instance != null)
		{
			Spil.Instance.OnReward -= Spil_Instance_OnReward;
		}
		#endif
	}

	#endregion Methods

	#region Event Handler

	#if UNITY_EDITOR || UNITY_STANDALONE
	#else
	private void Spil_Instance_OnReward(SpilGames.Unity.Base.SDK.PushNotificationRewardResponse aRewardResponse)
	{
		int _type = aRewardResponse != null ? (aRewardResponse.data != null ? (aRewardResponse.data.eventData != null ? aRewardResponse.data.eventData.reward : -3) : -2) : -1;
		Debug.LogError ("reward w/ " + _type);

		Debug.Log("PushNotificationManager::Spil_Instance_OnReward");
		Manager.CDCore.BroadcastReport(CDDispatchId.SPIL_PUSH_NOTIFICATION_RECEIVED);
	}
	#endif

	#endregion   
}
