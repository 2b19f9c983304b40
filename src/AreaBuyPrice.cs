using Kernys.Bson;

/// <summary>
/// One way to open an area (OpenThemaPopup tiers Open1 to Open4): the stars the player needs and
/// the coin or gem price. A price of 0 means that money is not asked.
/// Row: {"require_star", "require_coin", "require_gem"}.
/// </summary>
public class AreaBuyPrice
{
	private int m_RequireStar;
	private int m_RequireCoin;
	private int m_RequireGem;

	public AreaBuyPrice(BSONObject node)
	{
		m_RequireStar	= StaticRow.Int(node, "require_star");
		m_RequireCoin	= StaticRow.Int(node, "require_coin");
		m_RequireGem	= StaticRow.Int(node, "require_gem");
	}

	public	int	RequireStar	{
		get			{ return m_RequireStar;	}
	}

	public	int	RequireCoin	{
		get			{ return m_RequireCoin;	}
	}

	public	int	RequireGem	{
		get			{ return m_RequireGem;	}
	}
}
