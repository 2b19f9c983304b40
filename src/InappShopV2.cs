using System.Collections.Generic;
using Kernys.Bson;
using SimpleJSON;

/// <summary>
/// One real-money product (MySource_shop_display gem, coin, tiara, spcial, starter; event shop
/// products from GameSetting; the special promotion from the server): its store product id and
/// what buying it gives. Row: {"product_id", "version", "icon", "price" (the store price),
/// "gem_count", "cony_count", "tiara_count", "energy_free_time", "event_id"}. Seq, the display
/// order, is the number the product is filed under (the promotion has 0).
/// </summary>
public class InappShopV2
{
	private string	m_ProductId;
	private string	m_Version;
	private string	m_Icon;
	private double	m_Price;
	private int		m_GemCount;
	private int		m_ConyCount;
	private int		m_TiaraCount;
	private int		m_EnergyFreeTime;
	private string	m_EventID;
	private int		m_Seq;

	public InappShopV2(BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ProductId			= StaticRow.Str(node, "product_id");
		m_Version			= StaticRow.Str(node, "version");
		m_Icon				= StaticRow.Str(node, "icon");
		m_Price				= StaticRow.Double(node, "price");
		m_GemCount			= StaticRow.Int(node, "gem_count");
		m_ConyCount			= StaticRow.Int(node, "cony_count");
		m_TiaraCount		= StaticRow.Int(node, "tiara_count");
		m_EnergyFreeTime	= StaticRow.Int(node, "energy_free_time");
		m_EventID			= StaticRow.Str(node, "event_id");
		m_Seq				= seq;
	}

	public InappShopV2(JSONNode node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		Read(node, seq);
	}

	// The special promotion sent by the server.
	public InappShopV2(JSONNode node)
	{
		Read(node, 0);
	}

	private void Read(JSONNode node, int seq)
	{
		m_ProductId			= node["product_id"].Value;
		m_Version			= node["version"].Value;
		m_Icon				= node["icon"].Value;
		m_Price				= node["price"].AsDouble;
		m_GemCount			= node["gem_count"].AsInt;
		m_ConyCount			= node["cony_count"].AsInt;
		m_TiaraCount		= node["tiara_count"].AsInt;
		m_EnergyFreeTime	= node["energy_free_time"].AsInt;
		m_EventID			= node["event_id"].Value;
		m_Seq				= seq;
	}

	public	string	ProductId		{
		get			{ return m_ProductId;		}
	}

	public	string	Version			{
		get			{ return m_Version;			}
	}

	public	string	Icon			{
		get			{ return m_Icon;			}
	}

	public	double	Price			{
		get			{ return m_Price;			}
	}

	public	int		GemCount		{
		get			{ return m_GemCount;		}
	}

	public	int		ConyCount		{
		get			{ return m_ConyCount;		}
	}

	public	int		TiaraCount		{
		get			{ return m_TiaraCount;		}
	}

	public	int		EnergyFreeTime	{
		get			{ return m_EnergyFreeTime;	}
	}

	public	string	EventID			{
		get			{ return m_EventID;			}
	}

	public	int		Seq				{
		get			{ return m_Seq;				}
	}
}
