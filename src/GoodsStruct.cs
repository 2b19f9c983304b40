using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One goods (dish) of MySource_goods. Row: {"id", "bowl" (read by JsonParse), "time_bonus",
/// "wait_time"}: the time bonus the dish gives when served, and the seconds a customer waits for
/// it.
/// </summary>
public class GoodsStruct
{
	private GoodsItems	m_ID;
	private int			m_TimeBonus;
	private int			m_WaitTime;

	public GoodsStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ID		= StaticRow.Enum<GoodsItems>(node, "id", GoodsItems.NONE);
		m_TimeBonus	= StaticRow.Int(node, "time_bonus");
		m_WaitTime	= StaticRow.Int(node, "wait_time");
	}

	public	int	TimeBonus	{
		get			{ return m_TimeBonus;	}
	}

	public	int	WaitTime	{
		get			{ return m_WaitTime;	}
	}
}
