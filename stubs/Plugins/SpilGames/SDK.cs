// Stand-in for the SpilGames SDK's response types (SpilGames.Unity.Base.SDK; not rebuilt here):
// the push-notification reward and the error message the SDK hands to the game's handlers.
namespace SpilGames.Unity.Base.SDK
{
    public class PushNotificationRewardResponse
    {
        public PushNotificationRewardData data;

        public class PushNotificationRewardData
        {
            public PushNotificationRewardEventData eventData;
        }

        public class PushNotificationRewardEventData
        {
            public int reward;
        }
    }

    public class SpilErrorMessage
    {
        public int id;
        public string name;
        public string message;
    }
}
