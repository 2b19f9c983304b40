using System;
using SimpleJSON;

/// <summary>
/// One day of the 28-day attendance card: the money it gives, how much, and its state as a
/// NEW_TYPE value (already received, today's, or to come).
/// </summary>
public class DailyBonusData
{
	public MoneyTypes Reward;
	public int RewardCount;
	public int IsNew;

	/// <summary>
	/// {reward: MoneyTypes name, reward_count, is_new: NEW_TYPE name or value}.
	/// </summary>
	public DailyBonusData(JSONNode json)
	{
		Reward = RankingRewardItem.ParseMoneyType(json["reward"].Value);
		RewardCount = json["reward_count"].AsInt;

		string state = json["is_new"].Value;
		int n;
		if(int.TryParse(state, out n))
			IsNew = n;
		else if(Enum.IsDefined(typeof(NEW_TYPE), state))
			IsNew = (int)(NEW_TYPE)Enum.Parse(typeof(NEW_TYPE), state);
		else
			IsNew = 0;
	}
}
