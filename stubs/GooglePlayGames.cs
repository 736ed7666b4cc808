// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi and the namespaces of its
// Events, Quests and Multiplayer parts): a social platform that signs in as the player in the setting GAME_PLAYER
// (see the Social stand-in). The server auth code is that player's id, when the configuration asks for one; the server
// stand-in turns it into a token. The avatar is an image URL under the player's id.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;
        PlayGamesClientConfiguration configuration;

        static PlayGamesPlatform() { Engine.OnReset += () => instance = null; }

        PlayGamesPlatform(PlayGamesClientConfiguration configuration) : base(new PlayGamesLocalUser())
        {
            this.configuration = configuration;
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration)); }
        }

        // The first call makes the instance; later calls only change its configuration, keeping who is signed in.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null) instance = new PlayGamesPlatform(configuration);
            else instance.configuration = configuration;
        }

        // Makes Play Games the platform behind UnityEngine.Social.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        PlayGamesLocalUser user { get { return (PlayGamesLocalUser)localUser; } }

        public bool IsAuthenticated() { return user.authenticated; }

        public string GetUserId() { return user.authenticated ? user.id : "0"; }

        public string GetServerAuthCode()
        {
            return user.authenticated && configuration.IsRequestingAuthCode ? user.id : null;
        }

        public string GetUserImageUrl()
        {
            return user.authenticated ? "https://images.playgames.example/" + Uri.EscapeDataString(user.id) + "/s96-ns/photo.png" : null;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Report("achievement " + achievementID + " +" + steps, callback);
        }

        public void SignOut() { if (user.authenticated) user.SignOut(); }
    }

    public class PlayGamesLocalUser : LocalUser
    {
        // The player is playing now, so the stats show 0 days since last played.
        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            bool signedIn = authenticated;
            Engine.Later(1, () => callback(signedIn ? CommonStatusCodes.Success : CommonStatusCodes.SignInRequired,
                new PlayerStats { DaysSinceLastPlayed = signedIn ? 0 : -1 }));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes { SuccessCached = -1, Success = 0, SignInRequired = 4 }

    public class PlayerStats
    {
        public int DaysSinceLastPlayed { get; set; } = -1;
        public bool HasDaysSinceLastPlayed() { return DaysSinceLastPlayed >= 0; }
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public bool IsRequestingAuthCode { get; private set; }

        public class Builder
        {
            bool requestAuthCode;

            // Asks for a server auth code at sign-in; the argument only says whether to force a fresh one.
            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                requestAuthCode = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { IsRequestingAuthCode = requestAuthCode };
            }
        }
    }
}

// The plugin's other parts: src/ only names their namespaces (GooglePlayWrapper.cs), so each holds one plain type.
namespace GooglePlayGames.BasicApi.Events { public interface IEvent { string Id { get; } } }
namespace GooglePlayGames.BasicApi.Quests { public interface IQuest { string Id { get; } } }
namespace GooglePlayGames.BasicApi.Multiplayer { public class Invitation { public string InvitationId { get; set; } } }
