/// <summary>
/// Reasons given with inventory changes; they are sent as is to the publisher's wallet and
/// inventory tracking.
/// </summary>
public static class EventReasons
{
	public static string BonusFeatures { get { return "Bonus Features"; } }
	public static string DailyBonus { get { return "Daily Bonus"; } }
	public static string Deeplink { get { return "Deeplink"; } }
	public static string Gift { get { return "Gift"; } }
	public static string IAP { get { return "IAP"; } }
	public static string ItemBought { get { return "Item Bought"; } }
	public static string ItemSold { get { return "Item Sold"; } }
	public static string ItemUpgrade { get { return "Item Upgrade"; } }
	public static string LootBoxReward { get { return "Loot Box Reward"; } }
}
