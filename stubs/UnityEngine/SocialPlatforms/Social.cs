// Stand-in for Unity's Social API (the Unity engine is not rebuilt here): Social, ISocialPlatform,
// ILocalUser, IUserProfile, IAchievement, the default Local platform and GameCenterPlatform. Sign-in
// never succeeds here: Authenticate calls back false, the local user stays unauthenticated, and
// reporting or resetting achievements calls back false. A plug-in platform (Play Games) implements
// ISocialPlatform and becomes Social.Active when activated.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
    }

    /// <summary>Unity's platform where no social service exists: the user is never signed in.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser m_LocalUser = new LocalUser();

        public ILocalUser localUser { get { return m_LocalUser; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback?.Invoke(new IAchievement[0]);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social.ShowAchievementsUI: no social platform signed in.");
        }

        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return "0"; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: sign-in is not available here.");
                callback?.Invoke(false);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local
    {
        public static void ResetAllAchievements(Action<bool> callback)
        {
            callback?.Invoke(false);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_Active;

        /// <summary>The platform Social calls go to: Local until a plug-in activates its own.</summary>
        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new Local()); }
            set { s_Active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
