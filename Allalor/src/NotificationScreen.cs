/// <summary>
/// Shows one notification toaster on command. A NOTIFICATION_START dispatch with a non-null
/// NotificationData as its first parameter takes a toaster from the pool. The toaster is parented
/// under this screen while keeping its local position, and Init is called before Start.
/// NOTIFICATION_END returns the current toaster to the pool and broadcasts NOTIFICATION_REMOVE; the
/// field keeps its reference afterwards.
/// </summary>
public class NotificationScreen : BaseScreen
{
	#region Class atributes

	private NotificationToaster m_NotificationToaster;

	#endregion Class atributes

	#region Class methods
	
	#region FLOW
	#region Insertion methods

	public override void OnCommand(CDDispatch aCDDispatch)
	{
		base.OnCommand(aCDDispatch);
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.NOTIFICATION_START:
				StartNotification((NotificationData)aCDDispatch.m_Params[0]);
				break;
			case CDDispatchId.NOTIFICATION_END:
				EndNotification();
				break;
		}
	}

	private void StartNotification(NotificationData aData)
	{
		if (aData != null)
		{
			m_NotificationToaster = Manager.Pool.GetFromPool(PoolObjectId.NotificationToaster).GetComponent<NotificationToaster>();
			m_NotificationToaster.transform.SetParent(this.gameObject.transform, false);
			m_NotificationToaster.Init(aData);
			m_NotificationToaster.Start();
		}
	}

	private void EndNotification()
	{
		if (m_NotificationToaster != null) 
		{
			Manager.Pool.ReturnToPool(m_NotificationToaster.GetComponent<PoolObject>());
			Manager.CDCore.BroadcastCommand(CDDispatchId.NOTIFICATION_REMOVE);
		}
	}

	#endregion Extraction methods

	#endregion FLOW
	#endregion Class methods
}
