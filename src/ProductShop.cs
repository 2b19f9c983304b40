using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One product bought with game money (MySource_shop_display "ranking_ticket"). Row:
/// {"product_id", "version", "price": {"type": "Coin" or "Gem", "value"}}; Seq is the number the
/// product is filed under.
/// </summary>
public class ProductShop
{
	private string		m_ProductID;
	private string		m_Version;
	private MoneyAmount	m_Price;
	private int			m_Seq;

	public ProductShop(BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ProductID	= StaticRow.Str(node, "product_id");
		m_Version	= StaticRow.Str(node, "version");
		m_Price		= StaticRow.Has(node, "price") ? new MoneyAmount(node["price"] as BSONObject) : new MoneyAmount();
		m_Seq		= seq;
	}

	public	string		ProductID	{
		get				{ return m_ProductID;	}
	}

	public	string		Version		{
		get				{ return m_Version;		}
	}

	public	MoneyAmount	Price		{
		get				{ return m_Price;		}
	}

	public	int			Seq			{
		get				{ return m_Seq;			}
	}
}
