using System;

namespace WelbeVo
{
	/// <summary>
	/// Leaderboard backend for Google Play Games.
	/// </summary>
	public class GooglePlayLeaderboardsAdapter : LeaderboardsAdapter
	{
		private bool isInitialized;

		public override bool HasOwnGUI
		{
			get { return true; }
		}

		public override bool IsInitialized
		{
			get { return isInitialized; }
		}

		public override void Initialize()
		{
			isInitialized = true;
		}

		public override void RetrieveOwnScore(Action<bool, LeaderboardScore> callback)
		{
			callback(false, null);
		}

		public override void ReportOwnScore(long score)
		{
		}

		public override void ShowOwnGUI()
		{
		}
	}
}
