using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

/// <summary>
/// A mail in the mailbox's mail tab, from the operator or a game system (prizes, gifts):
/// {post_id, title, content, expire_date, order_id, reward_list: [{type, value}]}.
/// isNew until the mail is opened.
/// </summary>
public class OperaterMail
{
	public string post_id = string.Empty;
	public string title = string.Empty;
	public string content = string.Empty;
	public DateTime expire_date;
	public string order_id = string.Empty;
	public List<KeyValuePair<MoneyTypes, int>> reward_list = new List<KeyValuePair<MoneyTypes, int>>();
	public bool isNew = true;

	public OperaterMail(JSONNode json)
	{
		post_id = json["post_id"].Value;
		title = json["title"].Value;
		content = json["content"].Value;
		order_id = json["order_id"].Value;

		DateTime time;
		if(DateTime.TryParse(json["expire_date"].Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
			expire_date = time;

		for(int i = 0; i < json["reward_list"].Count; ++i)
		{
			JSONNode reward = json["reward_list"][i];
			reward_list.Add(new KeyValuePair<MoneyTypes, int>(RankingRewardItem.ParseMoneyType(reward["type"].Value), reward["value"].AsInt));
		}
	}

	/// <summary>
	/// The energy the mail gives (the energy cap is checked before claiming it).
	/// </summary>
	public int GetEnergyCount()
	{
		int count = 0;
		foreach(KeyValuePair<MoneyTypes, int> reward in reward_list)
		{
			if(reward.Key == MoneyTypes.Energy)
				count += reward.Value;
		}
		return count;
	}

	/// <summary>
	/// More than one reward: the mail shows a gift box instead of one money icon.
	/// </summary>
	public bool IsBoxIcon()
	{
		return reward_list.Count > 1;
	}

	/// <summary>
	/// The icon sprite number (icon_N): the reward's money type, 0 for a box or no reward.
	/// </summary>
	public int GetIconIndex()
	{
		if(IsBoxIcon() || reward_list.Count == 0)
			return 0;
		return (int)reward_list[0].Key;
	}
}
