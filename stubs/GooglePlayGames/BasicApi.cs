// Stand-in for the Google Play Games plugin: configuration, achievement and leaderboard data types.
namespace GooglePlayGames.BasicApi
{
    using System;
    using Newtonsoft.Json;

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
    }

    public class Achievement
    {
        public string Id { get; set; }

        /// <summary>
        /// This is derived from TotalSteps rather than set by the service, so any achievement
        /// stored without TotalSteps counts as non-incremental.
        /// </summary>
        [JsonIgnore]
        public bool IsIncremental { get { return TotalSteps > 0; } }

        public bool IsUnlocked { get; set; }

        public int CurrentSteps { get; set; }

        public int TotalSteps { get; set; }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public enum ResponseStatus
    {
        Success = 1,
        NotAuthorized = -3
    }

    public enum LeaderboardStart
    {
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1
    }

    public enum LeaderboardTimeSpan
    {
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        public bool Valid { get { return Status == ResponseStatus.Success; } }

        public ResponseStatus Status { get; set; }

        public PlayGamesScore PlayerScore { get; set; }
    }

    public class PlayGamesScore
    {
        public long value { get; set; }
    }
}
