// Stand-in for Google Play Games (GooglePlayGames and its BasicApi namespaces): the player is offline, so sign-in fails and nothing is reported.
using System;

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static void Activate() { }

        public void Authenticate(Action<bool> callback, bool silent) { callback(false); }

        public bool IsAuthenticated() { return false; }

        public void SignOut() { }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }

        public void ShowAchievementsUI() { }
    }
}

namespace GooglePlayGames.BasicApi
{
    public sealed class PlayGamesClientConfiguration { }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameClient { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public sealed class Invitation { }
}
