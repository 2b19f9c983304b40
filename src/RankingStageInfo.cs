using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The rules of one ranking-event stage, from the event data: how many misses the referee
/// accepts, the five goal scores (the star/medal thresholds), the play time and the referee's line.
/// </summary>
public class RankingStageInfo
{
	public int Stage;
	public int AcceptMiss;
	public List<int> GoalScore = new List<int>();
	public int PlayTime;
	public string RefereeName = string.Empty;

	public RankingStageInfo(int stage, JSONNode json)
	{
		Stage = stage;
		AcceptMiss = json["accept_miss"].AsInt;
		PlayTime = json["play_time"].AsInt;
		RefereeName = json["referee_name"].Value;

		for(int i = 0; i < json["goal_score"].Count; ++i)
		{
			GoalScore.Add(json["goal_score"][i].AsInt);
		}
	}
}
