using Kernys.Bson;

/// <summary>
/// One costume on show in the costume shop (MySource_costume_display, per part, keyed by
/// position). Row: {"product": the costume id sold there, "price_type": the money it is bought
/// with (a MoneyTypes name, Coin when absent), "price"}.
/// </summary>
public class CostumeDisplayV2
{
	private string m_Product;
	private MoneyTypes m_PriceType;
	private int m_Price;

	public CostumeDisplayV2(BSONObject node)
	{
		m_Product = StaticRow.Str(node, "product");
		m_PriceType = StaticRow.Enum<MoneyTypes>(node, "price_type", MoneyTypes.Coin);
		m_Price = StaticRow.Int(node, "price");
	}

	public	string		Product		{
		get				{ return m_Product;		}
	}

	public	MoneyTypes	PriceType	{
		get				{ return m_PriceType;	}
	}

	public	int			Price		{
		get				{ return m_Price;		}
	}
}
