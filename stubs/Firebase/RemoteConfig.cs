// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): offline, so a fetch fails and every value is the static default.
using System;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        public static ConfigInfo Info { get; } = new ConfigInfo();

        // Completed: a ContinueWith on it runs on a thread-pool thread and finds LastFetchStatus.Failure.
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Info.LastFetchStatus = LastFetchStatus.Failure;
            return Task.CompletedTask;
        }

        public static bool ActivateFetched() { return false; }

        public static ConfigValue GetValue(string key) { return new ConfigValue(); }
    }

    public sealed class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public DateTime FetchTime { get; } = DateTime.UnixEpoch;
    }

    public enum LastFetchStatus { Success, Failure, Pending }

    public enum ValueSource { StaticValue }

    // No defaults are set by the scripts: the static value (empty, false, 0).
    public struct ConfigValue
    {
        public string StringValue { get { return string.Empty; } }
        public bool BooleanValue { get { return false; } }
        public long LongValue { get { return 0; } }
        public double DoubleValue { get { return 0; } }
        public ValueSource Source { get { return ValueSource.StaticValue; } }
    }
}
