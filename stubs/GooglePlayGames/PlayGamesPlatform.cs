// Stand-in for Google Play Games: activating it makes its one instance Social.Active. It signs in
// with the device's account, the platform that was active before, and keeps scores there.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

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
        static PlayGamesPlatform instance;
        readonly ISocialPlatform account;

        public static bool DebugLogEnabled { get; set; }

        PlayGamesPlatform(ISocialPlatform account)
        {
            this.account = account;
        }

        internal static void Forget()
        {
            instance = null;
            DebugLogEnabled = false;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform(Social.Active);
            }
        }

        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(null);
            Social.Active = instance;
            Engine.Write("Play Games is the active social platform");
            return instance;
        }

        public ILocalUser localUser
        {
            get { return account.localUser; }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            account.ReportScore(score, board, callback);
        }

        public void ShowLeaderboardUI()
        {
            account.ShowLeaderboardUI();
        }
    }
}
