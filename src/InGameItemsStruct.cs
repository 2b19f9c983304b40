using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One coin booster offered before a stage (MySource_item_shop, slots "0".."2" per area; area
/// value 0 holds the ranking booster). Its texts come from the language table by item_id.
/// Row: {"id", "item_id", "buy_id", "item_type", "price", "stage", "area", "spcial_item_id"}:
/// buy_id is what the stage start sends for a bought booster, stage the normal stage that opens
/// it, spcial_item_id the gem-shop item (InGameItemShop) that makes it free once bought.
/// </summary>
public class InGameItemsStruct
{
	private int				m_ID;
	private InGameItems		m_ItemID;
	private string			m_BuyID;
	private int				m_ItemType;
	private int				m_Price;
	private int				m_Stage;
	private AreaItems		m_Area;
	private InGameItems		m_SpcialItemId;
	private string			m_Description1;
	private string			m_Description2;

	public InGameItemsStruct(BSONObject node, Dictionary<string, string> text)
	{
		string item_id	= StaticRow.Str(node, "item_id");
		m_ID			= StaticRow.Int(node, "id");
		m_ItemID		= StaticRow.Enum<InGameItems>(item_id, default(InGameItems));
		m_BuyID			= StaticRow.Str(node, "buy_id", item_id);
		m_ItemType		= StaticRow.Int(node, "item_type");
		m_Price			= StaticRow.Int(node, "price");
		m_Stage			= StaticRow.Int(node, "stage");
		m_Area			= StaticRow.Enum<AreaItems>(node, "area", AreaItems.NONE);
		m_SpcialItemId	= StaticRow.Enum<InGameItems>(node, "spcial_item_id", default(InGameItems));
		m_Description1	= StaticRow.Text(text, "description1", string.Empty);
		m_Description2	= StaticRow.Text(text, "description2", string.Empty);
	}

	public	int			ID				{
		get				{ return m_ID;				}
	}

	public	InGameItems	ItemID			{
		get				{ return m_ItemID;			}
	}

	public	string		BuyID			{
		get				{ return m_BuyID;			}
	}

	public	int			ItemType		{
		get				{ return m_ItemType;		}
	}

	public	int			Price			{
		get				{ return m_Price;			}
	}

	public	int			Stage			{
		get				{ return m_Stage;			}
	}

	public	AreaItems	Area			{
		get				{ return m_Area;			}
	}

	public	InGameItems	SpcialItemId	{
		get				{ return m_SpcialItemId;	}
	}

	public	string		Description1	{
		get				{ return m_Description1;	}
	}

	public	string		Description2	{
		get				{ return m_Description2;	}
	}
}
