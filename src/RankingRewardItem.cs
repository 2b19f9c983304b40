using System;
using SimpleJSON;

/// <summary>
/// One money reward of a ranking reward tier, from {"type": MoneyTypes name, "value": amount}.
/// </summary>
public class RankingRewardItem
{
	public MoneyTypes Type;
	public int Value;

	public RankingRewardItem(MoneyTypes type, int value)
	{
		Type = type;
		Value = value;
	}

	public RankingRewardItem(JSONNode json)
	{
		Type = ParseMoneyType(json["type"].Value);
		Value = json["value"].AsInt;
	}

	// The data names the type (as the static tables do); a plain number is taken as the enum value.
	public static MoneyTypes ParseMoneyType(string value)
	{
		int n;
		if(int.TryParse(value, out n))
			return (MoneyTypes)n;
		if(Enum.IsDefined(typeof(MoneyTypes), value))
			return (MoneyTypes)Enum.Parse(typeof(MoneyTypes), value);
		return MoneyTypes.None;
	}
}
