// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms with its Impl and GameCenter parts):
// the phone's game account. Signing in signs in as the player in the setting GAME_PLAYER (default player1); an empty
// setting makes sign-in fail. Until then the user's id is "". Achievements and scores are logged, one line each, and
// succeed when signed in. Every callback runs on a later frame, as the real service answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        static Social() { Engine.OnReset += () => active = null; }

        // Unity's default platform until a plugin (Play Games) makes itself the active one.
        public static ISocialPlatform Active
        {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    // Unity's built-in platform: reports go to the signed-in player's account (here: a log line).
    public class Local : ISocialPlatform
    {
        readonly LocalUser user;

        public Local() : this(new LocalUser()) { }
        protected Local(LocalUser user) { this.user = user; }

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Report("achievement " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture), callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Report("score " + board + " " + score, callback);
        }

        // One log line per report; it succeeds when the player is signed in.
        protected void Report(string what, Action<bool> callback)
        {
            bool ok = user.authenticated;
            Console.WriteLine("[Social] " + what + (ok ? "" : " (not signed in)"));
            Engine.Later(1, () => callback?.Invoke(ok));
        }

        public void ShowAchievementsUI() { Console.WriteLine("[Social] achievements UI"); }
        public void ShowLeaderboardUI() { Console.WriteLine("[Social] leaderboard UI"); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        protected string m_UserName = "";
        protected string m_ID = "";
        public string userName { get { return m_UserName; } }
        public string id { get { return m_ID; } }
    }

    // The phone's player: signs in as GAME_PLAYER, whose name is shown with a capital first letter.
    public class LocalUser : UserProfile, ILocalUser
    {
        bool m_Authenticated;
        public bool authenticated { get { return m_Authenticated; } }

        public void Authenticate(Action<bool> callback)
        {
            string player = Application.Setting("GAME_PLAYER", "player1").Trim();
            Engine.Later(1, () =>
            {
                if (player.Length > 0)
                {
                    m_ID = player;
                    m_UserName = char.ToUpperInvariant(player[0]) + player.Substring(1);
                    m_Authenticated = true;
                    Console.WriteLine("[Social] signed in as " + player);
                }
                else Console.WriteLine("[Social] sign-in failed: no player (GAME_PLAYER is empty)");
                callback?.Invoke(player.Length > 0);
            });
        }

        internal void SignOut()
        {
            m_Authenticated = false;
            m_ID = m_UserName = "";
            Console.WriteLine("[Social] signed out");
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // The iPhone's platform; only its namespace is used here, and it works as the built-in one.
    public class GameCenterPlatform : Local { }
}
