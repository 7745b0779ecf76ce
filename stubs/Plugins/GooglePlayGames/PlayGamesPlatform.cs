// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform and
// GooglePlayGames.BasicApi.PlayGamesClientConfiguration; not rebuilt here): no Play Games
// service is reached, the player is never signed in, so achievement calls answer failure.
// Activate makes it Social.Active, as the plug-in does.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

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
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_Instance;
        readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration aConfiguration)
        {
            // The configuration is ignored here, whereas the plug-in builds its client from it.
            s_Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Log("activated");
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        public void ReportProgress(string aAchievementId, double aProgress, Action<bool> aCallback)
        {
            Log("ReportProgress " + aAchievementId + " " + aProgress + ": not signed in");
            aCallback?.Invoke(false);
        }

        public void LoadAchievements(Action<IAchievement[]> aCallback)
        {
            aCallback?.Invoke(new IAchievement[0]);
        }

        public void ShowAchievementsUI()
        {
            Log("ShowAchievementsUI: not signed in");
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

        sealed class PlayGamesLocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public bool authenticated { get { return false; } }

            /// <summary>Sign-in never succeeds here: the callback gets false.</summary>
            public void Authenticate(Action<bool> aCallback)
            {
                Log("sign-in is not available here");
                // This always reports failure and never contacts a service, whereas the plug-in
                // attempts a Play Games sign-in.
                aCallback?.Invoke(false);
            }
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
