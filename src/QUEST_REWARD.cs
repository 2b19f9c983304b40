/// <summary>
/// One reward line of a guest quest popup: a money type and its amount.
/// </summary>
public class QUEST_REWARD
{
	public MoneyTypes m_Type;
	public int m_Cnt;

	public QUEST_REWARD(MoneyTypes type, int cnt)
	{
		m_Type = type;
		m_Cnt = cnt;
	}
}
