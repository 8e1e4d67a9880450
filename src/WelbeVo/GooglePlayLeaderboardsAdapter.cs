using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Leaderboard backend for Google Play Games: the player's score on the game's one leaderboard.
	/// Each call first ensures sign-in.
	/// </summary>
	public class GooglePlayLeaderboardsAdapter : LeaderboardsAdapter
	{
		[SerializeField]
		private string leaderboardIdentifier = "YOUR_LEADERBOARD_ID";

		public override void Initialize()
		{
			PlayGamesPlatform.InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
		}

		/// <summary>
		/// A player with no score yet on the board gets a score of 0, so a first report can add to it.
		/// </summary>
		public override void RetrieveOwnScore(Action<bool, LeaderboardScore> callback)
		{
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (!isSuccess)
				{
					callback(false, null);
					return;
				}
				PlayGamesPlatform.Instance.LoadScores(leaderboardIdentifier, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, delegate(LeaderboardScoreData data)
				{
					callback(data.Valid, data.Valid ? new LeaderboardScore(data.PlayerScore != null ? data.PlayerScore.value : 0) : null);
				});
			});
		}

		public override void ReportOwnScore(long score)
		{
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (isSuccess)
				{
					PlayGamesPlatform.Instance.ReportScore(score, leaderboardIdentifier, null);
				}
			});
		}

		public override void ShowOwnGUI()
		{
			TryAuthenticate(delegate(bool isSuccess)
			{
				if (isSuccess)
				{
					PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardIdentifier);
				}
			});
		}

		private void TryAuthenticate(Action<bool> callback)
		{
			if (!PlayGamesPlatform.Instance.IsAuthenticated())
			{
				PlayGamesPlatform.Instance.localUser.Authenticate(callback);
			}
			else
			{
				callback(true);
			}
		}
	}
}
