/// <summary>
/// On purchase, opens the background screen and then the agent hire screen. That screen is set to
/// black-market rarity rolls, uses the displayed, possibly discounted, price as the reroll price,
/// and returns to the black market when closed.
/// </summary>
public class BlackMarketPageAgent : BlackMarketPage
{
    public override void OnClickBtnPurchase()
    {
        SelectAgentHireScreen.SScreenConfig screenConfig = new SelectAgentHireScreen.SScreenConfig();
        screenConfig.m_ScreenToGoWhenClosed = EScreen.BlackMarketScreen;
        screenConfig.m_RollMethod = ERollRarityMethod.BlackMarket;
        screenConfig.m_RerollPrice = m_ItemList[0];
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BackgroundScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.SelectAgentHire, screenConfig);
    }
}
