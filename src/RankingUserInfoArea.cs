using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The player's state in one ranking area: the stages played with their scores (key = stage
/// number 1 to 5) and whether the area's score reward was already received.
/// </summary>
public class RankingUserInfoArea
{
	public AreaItems m_Area;
	public Dictionary<int, RankingUserInfoStage> m_dicRankingIserInfoStage = new Dictionary<int, RankingUserInfoStage>();
	public bool m_bRewardComplete = false;

	public RankingUserInfoArea(AreaItems area)
	{
		m_Area = area;
	}

	public RankingUserInfoArea(AreaItems area, JSONNode json)
	{
		m_Area = area;
		m_bRewardComplete = json["reward"].AsInt != 0;

		JSONNode stages = json["stage"];
		for(int i = 0; i < stages.Count; ++i)
		{
			RankingUserInfoStage info = new RankingUserInfoStage(stages[i]);
			m_dicRankingIserInfoStage[info.m_nStage] = info;
		}
	}
}
