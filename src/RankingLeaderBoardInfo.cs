using SimpleJSON;

/// <summary>
/// One line of a ranking leaderboard: rank, nickname, profile photo index and the count shown
/// beside it (medals on the medal board, the score on an area's score board).
/// </summary>
public class RankingLeaderBoardInfo
{
	public int m_nRankNum;
	public string m_strNickName = string.Empty;
	public int m_nProfileIndex;
	public int m_nMedalCount;

	public RankingLeaderBoardInfo(JSONNode json)
	{
		m_nRankNum = json["rank"].AsInt;
		m_strNickName = json["nickname"].Value;
		m_nProfileIndex = json["photo"].AsInt;

		if(json["medal"] != null)
			m_nMedalCount = json["medal"].AsInt;
		else
			m_nMedalCount = json["score"].AsInt;
	}
}
