// Stand-in for the Google Play Games plugin: sign-in succeeds locally; achievements, scores and saved games are kept in JSON files under persistentDataPath.
namespace GooglePlayGames
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;
    using Newtonsoft.Json;
    using UnityEngine;

    public class PlayGamesLocalUser
    {
        public bool authenticated { get; internal set; }

        /// <summary>
        /// This is a fixed name for everyone, not the signed-in player's name.
        /// </summary>
        public string userName { get { return "Local Player"; } }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds and the callback runs before Authenticate returns, while the
            // plugin signs in asynchronously and can fail.
            authenticated = true;
            Debug.Log("Play Games: signed in as " + userName);
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    public class PlayGamesPlatform
    {
        private const string AchievementsFile = "achievements.json";

        private const string ScoresFile = "scores.json";

        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        private PlayGamesPlatform()
        {
            SavedGame = new SavedGameClient(this);
        }

        public static PlayGamesPlatform Instance { get { return instance; } }

        public PlayGamesLocalUser localUser { get { return user; } }

        public ISavedGameClient SavedGame { get; private set; }

        /// <summary>
        /// The configuration is ignored here, while the plugin builds its client from it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public bool IsAuthenticated()
        {
            return user.authenticated;
        }

        public Achievement GetAchievement(string achievementId)
        {
            Achievement achievement;
            if (!ReadFile<Dictionary<string, Achievement>>(AchievementsFile).TryGetValue(achievementId, out achievement))
            {
                achievement = new Achievement { Id = achievementId };
            }
            return achievement;
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            UpdateAchievement(achievementId, achievement => achievement.IsUnlocked = true, callback);
        }

        // An achievement is incremental when the achievements file gives it TotalSteps; reaching them unlocks it.
        public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
        {
            UpdateAchievement(achievementId, achievement =>
            {
                achievement.CurrentSteps = Math.Max(achievement.CurrentSteps, steps);
                achievement.IsUnlocked |= achievement.IsIncremental && achievement.CurrentSteps >= achievement.TotalSteps;
            }, callback);
        }

        public void ShowAchievementsUI()
        {
            // No screen opens, and the achievements stored in the file are written to the log
            // instead.
            foreach (Achievement achievement in ReadFile<Dictionary<string, Achievement>>(AchievementsFile).Values)
            {
                Debug.Log("Play Games achievement " + achievement.Id + (achievement.IsUnlocked ? ": unlocked" : ": locked") + (achievement.IsIncremental ? " " + achievement.CurrentSteps + "/" + achievement.TotalSteps : string.Empty));
            }
        }

        // Keeps the best score of each board, as the service does.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool success = IsAuthenticated();
            if (success)
            {
                Dictionary<string, long> scores = ReadFile<Dictionary<string, long>>(ScoresFile);
                long best;
                scores[board] = scores.TryGetValue(board, out best) ? Math.Max(best, score) : score;
                WriteFile(ScoresFile, scores);
                Debug.Log("Play Games: score " + score + " reported to " + board);
            }
            if (callback != null)
            {
                callback(success);
            }
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // The start, rowCount, collection and timeSpan arguments are ignored, so only the
            // player's own best score comes back and never other players' rows as from the
            // service.
            LeaderboardScoreData data = new LeaderboardScoreData { Status = IsAuthenticated() ? ResponseStatus.Success : ResponseStatus.NotAuthorized };
            long score;
            if (data.Valid && ReadFile<Dictionary<string, long>>(ScoresFile).TryGetValue(leaderboardId, out score))
            {
                data.PlayerScore = new PlayGamesScore { value = score };
            }
            callback(data);
        }

        public void ShowLeaderboardUI(string leaderboardId = null)
        {
            foreach (KeyValuePair<string, long> pair in ReadFile<Dictionary<string, long>>(ScoresFile).Where(pair => leaderboardId == null || pair.Key == leaderboardId))
            {
                Debug.Log("Play Games leaderboard " + pair.Key + ": " + user.userName + " " + pair.Value);
            }
        }

        internal T ReadFile<T>(string name) where T : new()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayGames", name);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
        }

        internal void WriteFile(string name, object content)
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayGames", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(content, Formatting.Indented));
        }

        private void UpdateAchievement(string achievementId, Action<Achievement> change, Action<bool> callback)
        {
            bool success = IsAuthenticated();
            if (success)
            {
                Dictionary<string, Achievement> achievements = ReadFile<Dictionary<string, Achievement>>(AchievementsFile);
                Achievement achievement;
                if (!achievements.TryGetValue(achievementId, out achievement))
                {
                    achievements[achievementId] = achievement = new Achievement { Id = achievementId };
                }
                change(achievement);
                WriteFile(AchievementsFile, achievements);
            }
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
