/// <summary>
/// Ranking event phase; stage slots open the start popup only during PLAY.
/// </summary>
public enum RankingRunningState
{
	NONE,
	LOCK,
	PLAY,
	REWARD
}
