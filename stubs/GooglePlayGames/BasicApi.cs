// Stand-in for the Google Play Games plugin: configuration, achievement and leaderboard data types.
namespace GooglePlayGames.BasicApi
{
    using System;
    using Newtonsoft.Json;

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            private bool enableSavedGames;

            public Builder EnableSavedGames()
            {
                enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { EnableSavedGames = enableSavedGames };
            }
        }
    }

    public class Achievement
    {
        public string Id { get; set; }

        [JsonIgnore]
        public bool IsIncremental { get { return TotalSteps > 0; } }

        public bool IsUnlocked { get; set; }

        public int CurrentSteps { get; set; }

        public int TotalSteps { get; set; }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        public string Id { get; set; }

        public bool Valid { get { return Status == ResponseStatus.Success; } }

        public ResponseStatus Status { get; set; }

        public PlayGamesScore PlayerScore { get; set; }

        public PlayGamesScore[] Scores { get; set; }
    }

    public class PlayGamesScore
    {
        public string leaderboardID { get; set; }

        public string userID { get; set; }

        public long value { get; set; }

        public int rank { get; set; }

        public DateTime date { get; set; }
    }
}
