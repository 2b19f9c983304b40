using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One area (theme restaurant) of MySource_area. Texts come from the language table by the area
/// id. Row: {"id", "time_bonus", "open1".."open4": AreaBuyPrice, "auto_sales": [AreaAutoSales],
/// "reset_price": [gems of the 1st, 2nd ... master reset]}.
/// </summary>
public class AreaStruct
{
	private AreaItems			m_ID;
	private string				m_Description2;
	private int					m_TimeBonus;		// coins per remaining second at the end of a stage
	private AreaBuyPrice		m_Open1;
	private AreaBuyPrice		m_Open2;
	private AreaBuyPrice		m_Open3;
	private AreaBuyPrice		m_Open4;
	private List<AreaAutoSales>	m_Sales = new List<AreaAutoSales>();
	private List<int>			m_ResetPrice;

	public AreaStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		string id		= StaticRow.Str(node, "id");
		m_ID			= StaticRow.Enum<AreaItems>(id, AreaItems.NONE);
		m_Description2	= StaticRow.Text(text, id, "description2", string.Empty);
		m_TimeBonus		= StaticRow.Int(node, "time_bonus");

		m_Open1			= new AreaBuyPrice(node.ContainsKey("open1") ? node["open1"] as BSONObject : null);
		m_Open2			= new AreaBuyPrice(node.ContainsKey("open2") ? node["open2"] as BSONObject : null);
		m_Open3			= new AreaBuyPrice(node.ContainsKey("open3") ? node["open3"] as BSONObject : null);
		m_Open4			= new AreaBuyPrice(node.ContainsKey("open4") ? node["open4"] as BSONObject : null);

		foreach (BSONObject sales in StaticRow.Rows(node, "auto_sales"))
		{
			m_Sales.Add(new AreaAutoSales(sales));
		}
		// Lowest star requirement first, so GetSalesGroup can stop at the first one out of reach.
		m_Sales.Sort((AreaAutoSales a, AreaAutoSales b) => { return a.RequireStar.CompareTo(b.RequireStar); });

		m_ResetPrice	= StaticRow.Ints(node, "reset_price");
	}

	public	AreaItems		ID				{
		get					{ return m_ID;				}
	}

	public	string			Description2	{
		get					{ return m_Description2;	}
	}

	public	int				TimeBonus		{
		get					{ return m_TimeBonus;		}
	}

	public	AreaBuyPrice	Open1			{
		get					{ return m_Open1;			}
	}

	public	AreaBuyPrice	Open2			{
		get					{ return m_Open2;			}
	}

	public	AreaBuyPrice	Open3			{
		get					{ return m_Open3;			}
	}

	public	AreaBuyPrice	Open4			{
		get					{ return m_Open4;			}
	}

	/// <summary>
	/// The highest grade reached with this star total, or null below the first grade.
	/// </summary>
	public AreaAutoSales GetSalesGroup(int star)
	{
		AreaAutoSales ret = null;
		foreach (AreaAutoSales sales in m_Sales)
		{
			if (sales.RequireStar > star)
				break;
			ret = sales;
		}
		return ret;
	}

	/// <summary>
	/// The grade row with this grade number, or null when the area has none.
	/// </summary>
	public AreaAutoSales GetSalesGroupFromGarde(int grade)
	{
		return m_Sales.Find(i => i.Grade == grade);
	}

	/// <summary>
	/// Gems asked for the next master-mode reset after `count` resets today. Past the end of the
	/// list the last price stays; an area without prices resets for free.
	/// </summary>
	public int ResetPrice(int count)
	{
		if (m_ResetPrice.Count == 0)
			return 0;
		if (count < 0)
			count = 0;
		if (count >= m_ResetPrice.Count)
			return m_ResetPrice[m_ResetPrice.Count - 1];
		return m_ResetPrice[count];
	}
}
