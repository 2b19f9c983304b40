using Kernys.Bson;

/// <summary>
/// One day of the daily bonus cycle (MySource_daily_bonus, keyed "1".."n"). Row: {"type",
/// "value"}: the money given that day.
/// </summary>
public class DailyBonusStruct
{
	private MoneyAmount m_Reward;

	public DailyBonusStruct(BSONObject node)
	{
		m_Reward = new MoneyAmount(node);
	}
}
