// Stand-in for Firebase Remote Config: the "server" is a JSON file of key to string, the path in
// REMOTE_CONFIG, else remote-config.json beside the program. A fetch that reads it succeeds; a
// missing or unreadable file fails with reason Error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public class ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> fetched, active = new Dictionary<string, string>();

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        internal static void Forget()
        {
            fetched = null;
            active = new Dictionary<string, string>();
            Info = new ConfigInfo();
        }

        /// <summary>
        /// cacheExpiration is ignored and the file is read at once, so the returned task is already
        /// complete or faulted. Firebase itself fetches over the network and may reuse a fetch
        /// newer than the expiration.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            string path = Environment.GetEnvironmentVariable("REMOTE_CONFIG") ?? Path.Combine(AppContext.BaseDirectory, "remote-config.json");
            try
            {
                fetched = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
                Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success, FetchTime = DateTime.UtcNow };
                return Task.CompletedTask;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
            {
                Info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error, FetchTime = DateTime.UtcNow };
                return Task.FromException(e);
            }
        }

        public static bool ActivateFetched()
        {
            if (fetched == null)
            {
                return false;
            }
            active = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue { StringValue = active.TryGetValue(key, out string value) ? value : string.Empty };
        }
    }
}
