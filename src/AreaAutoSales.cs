using Kernys.Bson;

/// <summary>
/// One restaurant grade of an area (LevelUpPopup stamps 1 to 5): the star total that reaches it
/// and the gems it pays once reached.
/// Row: {"grade", "require_star", "earn_money"}.
/// </summary>
public class AreaAutoSales
{
	private int m_Grade;
	private int m_RequireStar;
	private int m_EarnMoney;

	public AreaAutoSales(BSONObject node)
	{
		m_Grade			= StaticRow.Int(node, "grade");
		m_RequireStar	= StaticRow.Int(node, "require_star");
		m_EarnMoney		= StaticRow.Int(node, "earn_money");
	}

	public	int	Grade		{
		get				{ return m_Grade;		}
	}

	public	int	RequireStar	{
		get				{ return m_RequireStar;	}
	}

	public	int	EarnMoney	{
		get				{ return m_EarnMoney;	}
	}
}
