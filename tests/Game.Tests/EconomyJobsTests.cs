/*
 * Plays the economy's jobs through screen buttons and manager commands in a booted test world,
 * then checks balances and recorded dispatches. World.Boot returns a GameBoot.Recorder of
 * dispatches. Added narrows it to the contents of ITEM_ADD commands so tests can check reason,
 * location and count. StandInBilling is reset in the constructor and in Dispose, so a product
 * marked paid in one test does not carry into another. Most tests take World.Qty snapshots before
 * acting and assert the differences. RollTable gives a seeded sample of loot rolls, and
 * NewHackingEvent builds a hacking event that is already running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The economy's jobs through the screens' own buttons: the black market (soft purchase, unpaid
/// IAP, bundle), a loot box with its preview and the live event's hacking, the starter kit and the
/// merchant's offer, resources bought and sold, a deep-link reward. Then the rules they rest on.
/// </summary>
public class EconomyJobsTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one, and Dispose
    /// runs after each one.
    /// </summary>
    public EconomyJobsTests()
    {
        StandInBilling.Reset();
    }

    public void Dispose()
    {
        StandInBilling.Reset();
    }

    private static List<DispatchAddItemContent> Added(GameBoot.Recorder aRecorder)
    {
        // A dispatch must match both the COMMAND type and the ITEM_ADD id. Its first parameter is
        // cast to DispatchAddItemContent, so a different payload would throw InvalidCastException.
        return aRecorder.Dispatches.FindAll(d => d.m_DispatchType == CDDispatchType.COMMAND && d.m_DispatchID == CDDispatchId.ITEM_ADD)
            .ConvertAll(d => (DispatchAddItemContent)d.m_Params[0]);
    }

    private static Transform Child(Component aParent, string aName)
    {
        // Transform.Find with a plain name looks only at direct children and returns null when
        // none matches.
        return aParent.transform.Find(aName);
    }

    [Fact]
    public void BuyInTheBlackMarket()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        // Balances are read after boot so that every later check is a difference from this
        // starting point.
        int l_Hard = World.Qty(World.HARD);
        int l_Soft = World.Qty(World.SOFT);

        // A currency card: its purchase button pays the cost, then the panel adds the reward.
        BlackMarketNormalPanel l_Panel = Ui.Build<BlackMarketNormalPanel>();
        l_Panel.Setup(TemplateConfig.GetTransaction("TRANSACTION_SoftPack_01"));
        TransactionButton l_Buy = l_Panel.GetComponentInChildren<TransactionButton>();
        Assert.Equal("10", l_Buy.PriceText.text);
        l_Buy.Button.onClick.Invoke();

        // The soft pack costs 10 hard and adds 1000 soft, matching the "10" on the price text.
        Assert.Equal(l_Hard - 10, World.Qty(World.HARD));
        Assert.Equal(l_Soft + 1000, World.Qty(World.SOFT));
        DispatchAddItemContent l_Added = Added(l_Recorder).Last();
        Assert.Equal(EventReasons.ItemBought, l_Added.m_Reason);
        Assert.Equal("Shop Screen", l_Added.m_Location);
        Assert.True(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.SAVE_GAME));

        // An IAP card sends IAP_BUY; the store answers unpaid and nothing is granted.
        TTransactionIAP l_HardPack = (TTransactionIAP)TemplateConfig.GetTransaction("TRANSACTION_HardPack_01");
        Assert.True(Manager.IAP.IsAvailableForPurchase());
        Manager.CDCore.BroadcastCommand(CDDispatchId.IAP_BUY, l_HardPack);
        // The IAP_BUY report carries the transaction at index 0, the success flag at index 1 and
        // the failure reason as a string at index 3.
        CDDispatch l_Answer = l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.IAP_BUY);
        Assert.Same(l_HardPack, l_Answer.m_Params[0]);
        Assert.False((bool)l_Answer.m_Params[1]);
        Assert.Equal(PurchaseFailureReason.PaymentDeclined.ToString(), l_Answer.m_Params[3]);
        // The hard balance is unchanged since the soft pack, so the declined purchase took
        // nothing.
        Assert.Equal(l_Hard - 10, World.Qty(World.HARD));

        // The bundle page's purchase: its price, its shuttle and its loot box's contents, then its
        // rewards shown one after the other as each screen closes, the shuttle's last.
        World.Give(World.HARD, 300);
        BlackMarketPageBundle l_Page = Ui.Build<BlackMarketPageBundle>(3);
        l_Page.Setup(TemplateConfig.GetTransaction("TRANSACTION_Bundle_01"));
        int l_Shuttles = Manager.Inventory.TryGetItems(EItemCategory.Shuttle).Count;
        l_Page.GetComponentInChildren<TransactionButton>().OnButtonClicked();
        Assert.Equal(l_Hard - 10, World.Qty(World.HARD));
        Assert.Equal(l_Shuttles + 1, Manager.Inventory.TryGetItems(EItemCategory.Shuttle).Count);
        // Two of the bundle's item adds carry the "Bundle" location.
        Assert.Equal(2, Added(l_Recorder).Count(a => a.m_Location == "Bundle"));
        Assert.Equal(EScreen.LootBoxScreen, (EScreen)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN).m_Params[0]);
        // Closes are faked by broadcasting SCREEN_CLOSE reports from screens given each type. The
        // order matters: the loot box screen first, then the preview, after which the shuttle's
        // screen opens last.
        foreach (EScreen l_Closed in new[] { EScreen.LootBoxScreen, EScreen.PopupPreview })
        {
            BaseScreen l_Screen = Ui.Build<BaseScreen>();
            l_Screen.ScreenType = l_Closed;
            Manager.CDCore.BroadcastReport(CDDispatchId.SCREEN_CLOSE, l_Screen);
        }
        // The last SCREEN_OPEN carries an object array at index 1, and its first element is the
        // shuttle that was just granted.
        Assert.IsType<Shuttle>(((object[])l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN).m_Params[1])[0]);
    }

    [Fact]
    public void OpenALootBoxFromItsPreviewAndHackOneInTheLiveEvent()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        int l_Soft = World.Qty(World.SOFT);

        // The preview lists the box's kinds of rewards, in category order.
        PopupLootBoxPreview l_Preview = Ui.Screen<PopupLootBoxPreview>(EScreen.PopupLootBoxPreview);
        TTransactionNormal l_Transaction = (TTransactionNormal)TemplateConfig.GetTransaction("TRANSACTION_LootBox_01");
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupLootBoxPreview, new PopupLootBoxPreview.SScreenConfig { Transaction = l_Transaction });
        // The preview's items are read in child order under the container, giving one entry for
        // each category of reward.
        LootBoxPreviewItem.ECategory[] l_Categories = Child(l_Preview, "m_ContainerLootBoxPreviewItem").GetComponentsInChildren<LootBoxPreviewItem>().Select(i => i.Category).ToArray();
        Assert.Equal(new[] { LootBoxPreviewItem.ECategory.Agent, LootBoxPreviewItem.ECategory.Equipment, LootBoxPreviewItem.ECategory.Resource, LootBoxPreviewItem.ECategory.SoftCurrency }, l_Categories);

        // Its buy button: the cost, then two rewards rolled into the inventory and the loot box
        // screen to show them, each on its card.
        LootBoxScreen l_LootScreen = Ui.Screen<LootBoxScreen>(EScreen.LootBoxScreen);
        // Two slots are provided, one for each of the two rolled rewards shown on the loot box
        // screen.
        LootBoxScreen.LootContainerInfo l_Slots = new LootBoxScreen.LootContainerInfo { UIContainers = new[] { new GameObject().AddComponent<RectTransform>(), new GameObject().AddComponent<RectTransform>() } };
        World.Link(l_LootScreen, "m_ContainersInfo", new List<LootBoxScreen.LootContainerInfo> { l_Slots });
        int l_AddsBefore = Added(l_Recorder).Count;
        l_Preview.GetComponentInChildren<TransactionButton>().OnButtonClicked();
        // The box is paid with a single ITEM_REMOVE command of 500 soft currency.
        DispatchRemoveItemContent l_Paid = (DispatchRemoveItemContent)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.ITEM_REMOVE).m_Params[0];
        Assert.Equal(World.SOFT, l_Paid.m_ItemTemplate.Id);
        Assert.Equal(500, l_Paid.m_Quantity);
        LootBoxScreen.SScreenConfig l_Opened = (LootBoxScreen.SScreenConfig)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN).m_Params[1];
        Assert.Equal(2, l_Opened.m_LootResults.Count);
        // Exactly two adds follow the purchase, one for each loot result.
        Assert.Equal(l_AddsBefore + 2, Added(l_Recorder).Count);
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.LootBoxScreen));

        // The hacking event: its tag opens the popup, which starts the player with cards; five
        // hack steps of 10 cards open the box.
        LootboxHackingLiveEvent l_Event = NewHackingEvent();
        Manager.LiveEvent.StartLiveEvent(l_Event);
        PopupEventLootboxHacking l_Hacking = Ui.Screen<PopupEventLootboxHacking>(EScreen.PopupEventLootboxHacking);
        BaseButtonEvent l_Tag = Ui.Build<BaseButtonEvent>();
        l_Tag.LiveEventData = Manager.LiveEvent.CurrentLiveEvent;
        l_Tag.Btn_OnClick();
        // Two runs of the loop let the popup open from the tag's click and grant the starting
        // cards.
        EngineLoop.Run(2);
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.PopupEventLootboxHacking));
        // 50 cards, which is the event's InitialCardsAmount.
        Assert.Equal(50, World.Qty("CURRENCY_Card"));

        TransactionButton l_Hack = l_Hacking.GetComponentInChildren<TransactionButton>();
        // Each hack step spends 10 cards, so five clicks use all 50 cards and bring progress to 1.
        for (int i = 0; i < 5; i++)
        {
            l_Hack.OnButtonClicked();
        }
        LootBoxHackProgress l_Progress = (LootBoxHackProgress)Manager.LiveEvent.LiveEventProgress;
        Assert.Equal(0, World.Qty("CURRENCY_Card"));
        Assert.Equal(1f, l_Progress.GetProgressPercent());

        // Opening the hacked box shows the loot box screen and resets progress to 0, while the
        // current hack stays LOOTBOXHACK_Basic.
        Child(l_Hacking, "m_OpenButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(EScreen.LootBoxScreen, (EScreen)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN).m_Params[0]);
        Assert.Equal(0f, l_Progress.GetProgressPercent());
        Assert.Equal("LOOTBOXHACK_Basic", l_Progress.CurrentHack.Id);
    }

    [Fact]
    public void TheStarterKitIsUnpaidAndTheMerchantOfferIsBought()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        int l_Hard = World.Qty(World.HARD);

        // The starter kit popup's purchase: an IAP, unpaid, so nothing comes.
        Manager.CDCore.BroadcastCommand(CDDispatchId.IAP_BUY, TemplateConfig.GetTransaction("TRANSACTION_StarterKit"));
        Assert.False((bool)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.IAP_BUY).m_Params[1]);
        // The hard balance is unchanged because the declined starter kit grants nothing.
        Assert.Equal(l_Hard, World.Qty(World.HARD));

        // A merchant on the space map and its special offer popup.
        TMerchant l_Merchant = TemplateConfig.GetMerchant("MERCHANT_01");
        MerchantDiscountAction l_Discount = new MerchantDiscountAction(new TTimedAction(l_Merchant.OfferDuration, false, true), l_Merchant, World.SUBZONE);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, l_Discount);
        // The timed action picks the offer through OfferIndex. The test reads that offer's cost
        // and item, then snapshots both quantities.
        MerchantOffer l_Offer = l_Merchant.Items[l_Discount.OfferIndex];
        int l_Currency = World.Qty(l_Offer.Cost.TemplateId.Id);
        int l_Owned = World.Qty(l_Offer.Item.TemplateId.Id);

        // Its marker tapped on the open space map opens the offer, bought with its button.
        PopupSpecialOffer l_Popup = Ui.Screen<PopupSpecialOffer>(EScreen.PopupSpecialOffer);
        Ui.Screen<SpaceMapScreen>(EScreen.SpaceMapScreen);
        // The space map is opened first, since the tap on the merchant's marker is expected to
        // open the offer from the open map.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.SpaceMapScreen);
        Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_MERCHANT_TAP, l_Merchant);
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.PopupSpecialOffer));
        l_Popup.GetComponentInChildren<TransactionButton>().OnButtonClicked();

        Assert.Equal(l_Currency - (int)l_Offer.Cost.Quantity, World.Qty(l_Offer.Cost.TemplateId.Id));
        Assert.Equal(l_Owned + (int)l_Offer.Item.Quantity, World.Qty(l_Offer.Item.TemplateId.Id));
        // The bought report carries the merchant id, the offer index and the subzone, in that
        // order.
        Assert.Equal(new object[] { "MERCHANT_01", l_Discount.OfferIndex, World.SUBZONE }, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.MERCHANT_OFFER_BOUGHT).m_Params);
    }

    [Fact]
    public void BuyAndSellResourcesAndBuyWhatARecipeLacks()
    {
        World.Boot();
        BaseItem l_Metal = Manager.Inventory.TryGetItem("RESOURCE_Metal");
        int l_Hard = World.Qty(World.HARD);
        int l_Soft = World.Qty(World.SOFT);

        // Buying 20 metal at 0.5 hard currency each.
        BuySellResourcePanel l_Buy = Ui.Build<BuySellResourcePanel>();
        l_Buy.Setup(l_Metal);
        l_Buy.TransactionButton.OnButtonClicked();
        // Boot leaves 20 metal, and the 20 bought make 40. At 0.5 hard each, they cost 10 hard.
        Assert.Equal(40, World.Qty("RESOURCE_Metal"));
        Assert.Equal(l_Hard - 10, World.Qty(World.HARD));

        // Selling 20 metal at 5 soft currency each, confirmed in the sale popup.
        PopupSellResourceConfirmation l_Confirmation = Ui.Screen<PopupSellResourceConfirmation>(EScreen.PopupTransactionConfirmation);
        BuySellResourcePanel l_Sell = Ui.Build<BuySellResourcePanel>();
        // Mode is a non-public nested enum, so Sell is parsed through reflection and written to
        // m_PanelMode before Setup is called.
        World.Link(l_Sell, "m_PanelMode", Enum.Parse(typeof(BuySellResourcePanel).GetNestedType("Mode", System.Reflection.BindingFlags.NonPublic), "Sell"));
        l_Sell.Setup(l_Metal);
        Assert.True(l_Sell.TransactionButton.IsRefund);
        // The sale button only opens the confirmation popup, so the metal stays at 40 until the
        // player confirms.
        l_Sell.TransactionButton.OnButtonClicked();
        EngineLoop.Run(2);
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.PopupTransactionConfirmation));
        Assert.Equal(40, World.Qty("RESOURCE_Metal"));
        l_Confirmation.BtnConfirm_OnClick();
        Assert.Equal(20, World.Qty("RESOURCE_Metal"));
        // Selling 20 metal at 5 soft each gives 100 soft, leaving 20 metal.
        Assert.Equal(l_Soft + 100, World.Qty(World.SOFT));

        // A recipe needing 30 metal: the missing 10 are bought for hard currency, then the recipe
        // is paid.
        BuyMissingResourcePopup l_Missing = Ui.Screen<BuyMissingResourcePopup>(EScreen.BuyMissingResourcePopup);
        PanelResourceContent l_Icon = Ui.Build<PanelResourceContent>();
        l_Icon.Id = PoolObjectId.InventoryIcon;
        Manager.Pool.ReturnToPool(l_Icon);
        bool l_Crafted = false;
        TransactionButton l_Craft = new GameObject("Craft").AddComponent<TransactionButton>();
        // The recipe needs 30 metal but only 20 are owned, so the button withholds the craft
        // callback and opens the missing-resource popup.
        l_Craft.Setup("Factory", "Crafting item in factory", new List<TemplateItemLot> { new TemplateItemLot(l_Metal.GetData().TemplateId, 30) }, () => l_Crafted = true);
        l_Craft.OnButtonClicked();
        Assert.False(l_Crafted);
        EngineLoop.Run(2);
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.BuyMissingResourcePopup));

        l_Missing.GetComponentInChildren<TransactionButton>().OnButtonClicked();
        Assert.True(l_Crafted);
        Assert.Equal(0, World.Qty("RESOURCE_Metal"));
        // The 10 missing metal cost 5 hard at 0.5 each. Metal goes 20 + 10 - 30 = 0, and hard ends
        // at l_Hard - 10 - 5.
        Assert.Equal(l_Hard - 10 - 5, World.Qty(World.HARD));
    }

    [Fact]
    public void ADeepLinkRewardIsGrantedFromItsPopup()
    {
        // The game opened by a link carrying 15 metal.
        GameBoot.Reset();
        // The URL is set before Boot, so the start reads the reward link.
        Application.absoluteURL = "allalor://reward?id=RESOURCE_Metal&qty=15";
        Assert.True(GameBoot.Boot(out GameBoot.Recorder l_Recorder));
        int l_Metal = World.Qty("RESOURCE_Metal");

        // The start opened the popup (no prefab here); its command opens it on a scene instance.
        CDDispatch l_Open = l_Recorder.Dispatches.Find(aD => aD.m_DispatchID == CDDispatchId.SCREEN_OPEN && EScreen.DeepLinkPopup.Equals(aD.m_Params[0]));
        DeepLinkPopup l_Popup = Ui.Screen<DeepLinkPopup>(EScreen.DeepLinkPopup);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, l_Open.m_Params);
        l_Popup.BtnConfirm_OnClick();
        Assert.Equal(l_Metal + 15, World.Qty("RESOURCE_Metal"));
        Assert.Equal(EventReasons.Deeplink, Added(l_Recorder).Last().m_Reason);
        // Confirming the popup uses up the reward, so HasReward turns false.
        Assert.False(Manager.DeepLinkManager.HasReward);

        // A reputation reward goes to its race.
        Manager.DeepLinkManager.ReadDeepLink("allalor://reward?id=REPUTATION_Human&qty=30");
        l_Popup = Ui.Build<DeepLinkPopup>();
        l_Popup.Setup(new PopupConfig());
        l_Popup.BtnConfirm_OnClick();
        // The reputation command carries the race first and then the amount, 30.
        Assert.Equal(new object[] { World.HUMAN, 30 }, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.RACE_REPUTATION_CHANGE).m_Params);
    }

    [Fact]
    public void APriceNotAffordedIsNotPaidAndShortHardCurrencyOpensTheShop()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        int l_Hard = World.Qty(World.HARD);
        bool l_Done = false;

        TransactionButton l_Button = Ui.Build<TransactionButton>();
        // The price is one more than the hard currency owned, so CanAfford is false and the price
        // is shown in red.
        l_Button.Setup("Test", "Test", l_Hard + 1, TemplateConfig.GetHardCurrency(), () => l_Done = true);
        Assert.False(l_Button.CanAfford);
        Assert.Equal(Color.red, l_Button.PriceText.color);
        l_Button.OnButtonClicked();

        Assert.False(l_Done);
        Assert.Equal(l_Hard, World.Qty(World.HARD));
        // Short hard currency sends the player to the black market instead of paying anything.
        Assert.Equal(EScreen.BlackMarketScreen, (EScreen)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN).m_Params[0]);

        // A condition given to Setup keeps the button shut.
        l_Button.Setup("Test", "Test", 1, TemplateConfig.GetHardCurrency(), () => l_Done = true, () => false);
        l_Button.OnButtonClicked();
        Assert.False(l_Done);
        Assert.False(l_Button.Button.interactable);
    }

    [Fact]
    public void APaidPurchaseIsGrantedAndAStarterKitIsLeftToItsPopup()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        int l_Hard = World.Qty(World.HARD);

        StandInBilling.SetPaid("com.allalor.hardpack01");
        Manager.CDCore.BroadcastCommand(CDDispatchId.IAP_BUY, TemplateConfig.GetTransaction("TRANSACTION_HardPack_01"));
        // The paid hard pack grants its 100 hard.
        Assert.Equal(l_Hard + 100, World.Qty(World.HARD));

        // The starter kit is not the shop's to grant: its popup's purchase grants each of its
        // lots once (its 200 hard currency among them).
        StandInBilling.SetPaid("com.allalor.starterkit");
        PopupStarterKit l_Popup = Ui.Screen<PopupStarterKit>(EScreen.PopupStarterKit);
        // The popup is opened with the StarterKitAction found in the world as its parameter.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupStarterKit, World.Find<StarterKitAction>());
        l_Popup.OnClickBtnPurchase();
        // The balance now holds the earlier 100 plus the kit's 200.
        Assert.Equal(l_Hard + 100 + 200, World.Qty(World.HARD));
        // Each bundle lot is added exactly once with the "StarterKitPopup" location.
        Assert.Equal(TemplateConfig.GetBundle("BUNDLE_Starter").Items.Count, Added(l_Recorder).Count(a => a.m_Location == "StarterKitPopup"));
    }

    [Fact]
    public void TheLootTableGainsTheEventsEntriesWhileItRunsAndTheEventEndsOnTime()
    {
        World.Boot();
        // A sample of 200 seeded rolls contains no alloy before the event starts.
        Assert.DoesNotContain("RESOURCE_Alloy", RollTable());

        LootboxHackingLiveEvent l_Event = NewHackingEvent();
        Manager.LiveEvent.StartLiveEvent(l_Event);
        // Progress is set by hand so the test can later check that it is cleared when the event
        // ends.
        Manager.LiveEvent.LiveEventProgress = new LootBoxHackProgress();
        Assert.True(Manager.LiveEvent.HasCurrentEvent(ELiveEventType.LootboxHacking));
        Assert.Contains("RESOURCE_Alloy", RollTable());

        // At its end date the event ends and the player's progress in it goes.
        World.Pass((float)(l_Event.EndDate - Manager.Time.ServerTime).TotalSeconds + 1);
        Assert.False(Manager.LiveEvent.EventAvailable);
        Assert.Null(Manager.LiveEvent.LiveEventProgress);
        Assert.DoesNotContain("RESOURCE_Alloy", RollTable());
    }

    private static List<string> RollTable()
    {
        // Each call reseeds with 3, so the samples taken before, during and after the event come
        // from the same random sequence.
        UnityEngine.Random.InitState(3);
        List<string> l_Rolled = new List<string>();
        for (int i = 0; i < 200; i++)
        {
            l_Rolled.Add(TLoot.GetLootList(1)[0].TemplateId.Id);
        }
        return l_Rolled;
    }

    private static LootboxHackingLiveEvent NewHackingEvent()
    {
        LootboxHackingLiveEvent l_Event = new LootboxHackingLiveEvent();
        // Starting an hour ago and ending five minutes ahead makes the event current as soon as it
        // starts.
        l_Event.StartDate = Manager.Time.ServerTime.AddHours(-1);
        l_Event.EndDate = Manager.Time.ServerTime.AddMinutes(5);
        l_Event.LootboxHackIds.Add("LOOTBOXHACK_Basic");
        l_Event.InitialCardsAmount = 50;
        l_Event.DailyBonusCardsAmount = 10;
        return l_Event;
    }

    [Fact]
    public void ThePacksLastDailyRewardLeavesTodayClaimed()
    {
        World.Boot();
        int l_Days = Manager.DailyLogin.CurrentRewardList.Count;
        // For a pack of 7 days, the loop claims 6 times and moves the server time forward one day
        // after each claim.
        for (int i = 1; i < l_Days; i++)
        {
            Assert.True(Manager.DailyLogin.UpdateDaily());
            Manager.Time.Sync(Manager.Time.ServerTime.AddDays(1));
        }

        // Claiming the last reward does not start the next pack the same day.
        Assert.True(Manager.DailyLogin.UpdateDaily());
        Assert.True(Manager.DailyLogin.IsTodaysRewardClaimed);
        Assert.Equal(l_Days, Manager.DailyLogin.DaysClaimed);
        // A second UpdateDaily on the same day returns false, because the claimed last reward does
        // not start the next pack.
        Assert.False(Manager.DailyLogin.UpdateDaily());
    }

    [Fact]
    public void ABundleLotGivesItsQuantityOnce()
    {
        World.Boot();
        int l_Metal = World.Qty("RESOURCE_Metal");
        int l_Agents = Manager.Inventory.TryGetItems(EItemCategory.Agent).Count;
        TemplateConfig.GetAgentTier("AGENTTIER_Rare", out TAgentTier l_Tier);
        TBundle l_Bundle = new TBundle();
        l_Bundle.Items.Add(new TemplateItemLot(TemplateConfig.GetItem("RESOURCE_Metal").TemplateId, 3));
        // The tier lot of 2 is expected to add two agents, and the metal lot adds 3 metal, each
        // exactly once.
        l_Bundle.Items.Add(new TemplateItemLot(l_Tier.TemplateId, 2));

        l_Bundle.CreateRewards(TemplateConfig.GetTransaction("TRANSACTION_Bundle_01"), "Test", "Test");

        Assert.Equal(l_Metal + 3, World.Qty("RESOURCE_Metal"));
        Assert.Equal(l_Agents + 2, Manager.Inventory.TryGetItems(EItemCategory.Agent).Count);
    }

    [Fact]
    public void APaymentInSoftCurrencyIsTrackedWithTheCurrencyCategoryAsItsId()
    {
        World.Boot();
        // 10 soft currency is paid with no callback, which is meant to send a tracking update.
        World.PayAndDo(new List<TemplateItemLot> { new TemplateItemLot(new TemplateId(ETemplateType.Currency, World.SOFT), 10) }, null);

        SpilGames.Unity.Base.Implementations.SpilUnityImplementationBase.SpilEvent l_Event = SpilGames.Unity.Spil.Instance.Events.FindLast(e => e.Name == "updatePlayerData");
        SpilGames.Unity.Helpers.GameData.TrackingCurrency l_Currency = Assert.Single((List<SpilGames.Unity.Helpers.GameData.TrackingCurrency>)l_Event.Data["currencies"]);
        // The single currency entry is named with the soft currency's id and the integer value of
        // EItemCategory.SoftCurrency as its id, and it has a delta of -10.
        Assert.Equal(("name:" + World.SOFT + ", id:" + (int)EItemCategory.SoftCurrency, -10), (l_Currency.name, l_Currency.delta));
    }
}
