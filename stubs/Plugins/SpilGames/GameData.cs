// Stand-in for the SpilGames SDK's tracking records (SpilGames.Unity.Helpers.GameData; not
// rebuilt here): a currency or an item change sent with a wallet/inventory event.
namespace SpilGames.Unity.Helpers.GameData
{
    public class TrackingCurrency
    {
        public string name;
        public int type;
        public int currentBalance;
        public int delta;
    }

    public class TrackingItem
    {
        public string name;
        public int type;
        public int amount;
        public int delta;
    }
}
