using Kernys.Bson;

/// <summary>
/// An amount of one money type, as the tables write it: {"type": "Gem", "value": 30}. It is the
/// reward of CompensationAds and the price of ProductShop. An unknown or absent type is None.
/// </summary>
public class MoneyAmount
{
	private MoneyTypes	m_Type;
	private int			m_Value;

	public MoneyAmount()
	{
		m_Type	= MoneyTypes.None;
		m_Value	= 0;
	}

	public MoneyAmount(MoneyTypes type, int value)
	{
		m_Type	= type;
		m_Value	= value;
	}

	public MoneyAmount(BSONObject node)
	{
		m_Type	= StaticRow.Enum<MoneyTypes>(node, "type", MoneyTypes.None);
		m_Value	= StaticRow.Int(node, "value");
	}

	public	MoneyTypes	Type	{
		get				{ return m_Type;	}
	}

	public	int			Value	{
		get				{ return m_Value;	}
	}
}
