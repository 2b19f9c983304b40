using SimpleJSON;

/// <summary>
/// The player's score on one stage of a ranking area in the current event.
/// </summary>
public class RankingUserInfoStage
{
	public int m_nStage;
	public int m_nScore;

	public RankingUserInfoStage(JSONNode json)
	{
		m_nStage = json["stage"].AsInt;
		m_nScore = json["score"].AsInt;
	}
}
