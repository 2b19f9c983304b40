using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One gem-shop item of an area's special store (MySource_shop_display "starter", entries 3 to 5):
/// bought once, it makes its coin booster free. Its texts come from the language table by
/// product_id. Row: {"product_id", "version", "area", "stage" (the normal stage that puts it on
/// sale), "price" (gems), "icon"}. IsSale starts at None; a clear of its stage puts it on Sale,
/// and the server's game_item state ({"date", "sale": ItemShopSalesTypes}) or a purchase sets it.
/// </summary>
public class InGameItemShop
{
	private InGameItems		m_ProductId;
	private string			m_Version;
	private AreaItems		m_Area;
	private int				m_Stage;
	private int				m_Price;
	private int				m_Icon;
	private string			m_Name;
	private string			m_Description1;
	private string			m_Description2;
	private SaleState		m_IsSale;
	private string			m_SaleDate;

	public InGameItemShop(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		string product_id	= StaticRow.Str(node, "product_id");
		m_ProductId			= StaticRow.Enum<InGameItems>(product_id, default(InGameItems));
		m_Version			= StaticRow.Str(node, "version");
		m_Area				= StaticRow.Enum<AreaItems>(node, "area", AreaItems.NONE);
		m_Stage				= StaticRow.Int(node, "stage");
		m_Price				= StaticRow.Int(node, "price");
		m_Icon				= StaticRow.Int(node, "icon");
		m_Name				= StaticRow.Text(text, product_id, "name", product_id);
		m_Description1		= StaticRow.Text(text, product_id, "description1", string.Empty);
		m_Description2		= StaticRow.Text(text, product_id, "description2", string.Empty);
		m_IsSale			= SaleState.None;
		m_SaleDate			= string.Empty;
	}

	public	InGameItems	ProductId		{
		get				{ return m_ProductId;		}
	}

	public	string		Version			{
		get				{ return m_Version;			}
	}

	public	AreaItems	Area			{
		get				{ return m_Area;			}
	}

	public	int			Stage			{
		get				{ return m_Stage;			}
	}

	public	int			Price			{
		get				{ return m_Price;			}
	}

	public	int			Icon			{
		get				{ return m_Icon;			}
	}

	public	string		Name			{
		get				{ return m_Name;			}
	}

	public	string		Description1	{
		get				{ return m_Description1;	}
	}

	public	string		Description2	{
		get				{ return m_Description2;	}
	}

	public	SaleState	IsSale			{
		get				{ return m_IsSale;			}
	}

	/// <summary>
	/// A cleared normal stage: the item goes on sale once its stage is reached. A sold-out item
	/// stays sold out.
	/// </summary>
	public void OnSale(int stage)
	{
		if (m_IsSale == SaleState.None && stage >= m_Stage)
		{
			m_IsSale = SaleState.Sale;
		}
	}

	/// <summary>
	/// The server's state of the item: the date of that state and an ItemShopSalesTypes number.
	/// </summary>
	public void SetSaleState(string date, int sale)
	{
		m_SaleDate = date;
		SetSaleState((ItemShopSalesTypes)sale);
	}

	public void SetSaleState(ItemShopSalesTypes sale)
	{
		switch (sale)
		{
			case ItemShopSalesTypes.SOLD_OUT:
				m_IsSale = SaleState.SoldOut;
				break;
			case ItemShopSalesTypes.SALE:
				m_IsSale = SaleState.Sale;
				break;
			default:
				m_IsSale = SaleState.None;
				break;
		}
	}
}
