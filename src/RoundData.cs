/// <summary>
/// Per-round counters of health, total and successful hits and knockouts for enemy and player.
/// </summary>
public class RoundData
{
	public int enemyHealth;
	public int playerHealth;

	public int enemyTotalHits;
	public int playerTotalHits;

	public int enemySuccessHits;
	public int playerSuccessHits;

	public int enemyKOnumber;
	public int playerKOnumber;
}
