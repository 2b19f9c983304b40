using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A ranking reward tier: Rank is the last rank the tier covers (rank 1, 2, 3, 10 ...), Reward
/// the money it gives.
/// </summary>
public class RankingReward
{
	public int Rank;
	public List<RankingRewardItem> Reward = new List<RankingRewardItem>();

	public RankingReward()
	{
	}

	public RankingReward(JSONNode json)
	{
		Rank = json["rank"].AsInt;
		for(int i = 0; i < json["reward"].Count; ++i)
		{
			Reward.Add(new RankingRewardItem(json["reward"][i]));
		}
	}
}
