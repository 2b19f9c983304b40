using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One energy (vitamin) product bought with gems (MySource_shop_display "energy"): it gives free
/// play time. Row: {"product_id", "version", "icon", "price" (gems), "free_time"}; Seq is the
/// number the product is filed under.
/// </summary>
public class EnergyShop
{
	private string	m_ProductId;
	private string	m_Version;
	private string	m_Icon;
	private int		m_Price;
	private int		m_FreeTime;
	private int		m_Seq;

	public EnergyShop(BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ProductId	= StaticRow.Str(node, "product_id");
		m_Version	= StaticRow.Str(node, "version");
		m_Icon		= StaticRow.Str(node, "icon");
		m_Price		= StaticRow.Int(node, "price");
		m_FreeTime	= StaticRow.Int(node, "free_time");
		m_Seq		= seq;
	}

	public	string	ProductId	{
		get			{ return m_ProductId;	}
	}

	public	string	Version		{
		get			{ return m_Version;		}
	}

	public	string	Icon		{
		get			{ return m_Icon;		}
	}

	public	int		Price		{
		get			{ return m_Price;		}
	}

	public	int		FreeTime	{
		get			{ return m_FreeTime;	}
	}

	public	int		Seq			{
		get			{ return m_Seq;			}
	}
}
