/*
 * Notification type that fills a toaster's shuttle-HP container with a pooled panel showing the
 * given shuttle's current and maximum health.
 */
using UnityEngine;


public class NotifTypeShuttleHP : INotifType {

    private readonly Shuttle m_Shuttle;

    public NotifTypeShuttleHP(Shuttle aShuttle) {
        this.m_Shuttle = aShuttle;
    }

    public void Configure(NotificationToaster aToaster) {

        ShuttleHpPanel lPanel = Manager.Pool.Factory.CreateShuttleHpPanel();
        // No state is passed, so the panel gets SetHp's default NoText animator state.
        lPanel.SetHp(this.m_Shuttle.Health, this.m_Shuttle.MaxHealth);

        aToaster.AddToContainer(lPanel.gameObject, NotificationToaster.EContainer.Shuttle_Hp);
    }
}
