using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One upgradable item of MySource_item_index (machine, table, bowl, stuff or interior of an
/// area) with the top level of each upgrade it has. Its name comes from the language table.
/// Row: {"id", "area", "type" ("M" machine, "T" table, "B" bowl, "S" stuff, "I" interior),
/// "max_operation_level", "max_slot_level", "max_price_level", "max_playtime_level",
/// "max_waittime_level", "max_bonus_level"} (0 when it has no such upgrade).
/// </summary>
public class ItemStruct
{
	private string		m_ID;
	private string		m_Name;
	private AreaItems	m_Area;
	private string		m_Type;
	private int			m_MaxOperationLevel;
	private int			m_MaxSlotLevel;
	private int			m_MaxPriceLevel;
	private int			m_MaxPlaytimeLevel;
	private int			m_MaxWaittimeLevel;
	private int			m_MaxBonusLevel;

	public ItemStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ID				= StaticRow.Str(node, "id");
		m_Name				= StaticRow.Text(text, m_ID, "name", m_ID);
		m_Area				= StaticRow.Enum<AreaItems>(node, "area", AreaItems.NONE);
		m_Type				= StaticRow.Str(node, "type");
		m_MaxOperationLevel	= StaticRow.Int(node, "max_operation_level");
		m_MaxSlotLevel		= StaticRow.Int(node, "max_slot_level");
		m_MaxPriceLevel		= StaticRow.Int(node, "max_price_level");
		m_MaxPlaytimeLevel	= StaticRow.Int(node, "max_playtime_level");
		m_MaxWaittimeLevel	= StaticRow.Int(node, "max_waittime_level");
		m_MaxBonusLevel		= StaticRow.Int(node, "max_bonus_level");
	}

	public	string		ID					{
		get				{ return m_ID;					}
	}

	public	string		Name				{
		get				{ return m_Name;				}
	}

	public	AreaItems	Area				{
		get				{ return m_Area;				}
	}

	public	string		Type				{
		get				{ return m_Type;				}
	}

	public	int			MaxOperationLevel	{
		get				{ return m_MaxOperationLevel;	}
	}

	public	int			MaxSlotLevel		{
		get				{ return m_MaxSlotLevel;		}
	}

	public	int			MaxPriceLevel		{
		get				{ return m_MaxPriceLevel;		}
	}

	public	int			MaxPlaytimeLevel	{
		get				{ return m_MaxPlaytimeLevel;	}
	}

	public	int			MaxWaittimeLevel	{
		get				{ return m_MaxWaittimeLevel;	}
	}

	public	int			MaxBonusLevel		{
		get				{ return m_MaxBonusLevel;		}
	}
}
