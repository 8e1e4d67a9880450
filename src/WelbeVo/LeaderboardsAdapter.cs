using System;
using UnityEngine;

namespace WelbeVo
{
	/// <summary>
	/// Base for leaderboard backends: the player's own score on the game's leaderboard.
	/// </summary>
	public abstract class LeaderboardsAdapter : MonoBehaviour
	{
		public abstract void Initialize();

		/// <summary>
		/// The callback gets whether the score was read, and the score.
		/// </summary>
		public abstract void RetrieveOwnScore(Action<bool, LeaderboardScore> callback);

		public abstract void ReportOwnScore(long score);

		public abstract void ShowOwnGUI();
	}
}
