// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform and
// GooglePlayGames.BasicApi.PlayGamesClientConfiguration; not rebuilt here): no Play Games
// service is reached, the player is never signed in, so achievement calls answer failure.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform s_Instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration aConfiguration)
        {
            s_Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Log("activated");
            return Instance;
        }

        public void SignOut()
        {
            Log("sign out (was not signed in)");
        }

        /// <summary>Never signed in: the callback gets false.</summary>
        public void IncrementAchievement(string aAchievementId, int aSteps, Action<bool> aCallback)
        {
            Log("IncrementAchievement " + aAchievementId + " +" + aSteps + ": not signed in");
            aCallback?.Invoke(false);
        }

        static void Log(string aMessage)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[Play Games] " + aMessage);
            }
        }
    }
}
