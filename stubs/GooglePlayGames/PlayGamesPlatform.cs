// Stand-in for Google Play Games: activating it makes its one instance Social.Active. Its user
// signs in on their own, apart from the platform that was active before, and its scores are kept
// in memory like the local platform's.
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
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        internal static void Forget()
        {
            instance = null;
            DebugLogEnabled = false;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(null);
            Social.Active = instance;
            Engine.Write("Play Games is the active social platform");
            return instance;
        }
    }
}
