// Stand-in for Unity's Social API and its local platform: sign-in succeeds, scores are kept in
// memory (the best per board) and the board prints. UnityEngine.Events and
// UnityEngine.SocialPlatforms.GameCenter only answer the scripts' usings.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Each call is forwarded to Active, which starts as Local. Local keeps the highest score per
    /// board once the user is signed in. Authenticate and ReportScore both run their callback
    /// before returning, and ReportScore passes false before sign-in.
    /// </summary>
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowLeaderboardUI();
    }

    public class Local : ISocialPlatform, ILocalUser
    {
        readonly Dictionary<string, long> best = new Dictionary<string, long>();

        public bool authenticated { get; private set; }

        public ILocalUser localUser
        {
            get { return this; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated && (!best.TryGetValue(board, out long old) || score > old))
            {
                best[board] = score;
            }
            callback(authenticated);
        }

        public void ShowLeaderboardUI()
        {
            Engine.Write("leaderboard: " + (best.Count == 0 ? "no scores" : string.Join(", ", best.Select(b => b.Key + " " + b.Value))));
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
