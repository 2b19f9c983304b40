using SimpleJSON;

/// <summary>
/// One champion of a ranking area, as listed (newest first) in winner_history.
/// </summary>
public class RankingWinnerHistory
{
	public string m_strNickName = string.Empty;
	public int m_nProfileIndex;

	public RankingWinnerHistory(JSONNode json)
	{
		m_strNickName = json["nickname"].Value;
		m_nProfileIndex = json["photo"].AsInt;
	}
}
