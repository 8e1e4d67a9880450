namespace WelbeVo
{
	/// <summary>
	/// A player's score on a leaderboard.
	/// </summary>
	public class LeaderboardScore
	{
		public LeaderboardScore(long score)
		{
			Score = score;
		}

		public long Score { get; private set; }
	}
}
