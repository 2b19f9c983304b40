using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One goods (dish) of MySource_goods. Row: {"id", "bowl" (read by JsonParse), "stuff",
/// "time_bonus", "wait_time"}: the stuffs the dish holds (in any order) in its bowl, or, without a
/// bowl, the machine's product it is; the time bonus the dish gives when served, and the seconds a
/// customer waits for it.
/// </summary>
public class GoodsStruct
{
	private GoodsItems	m_ID;
	private List<StuffItems>	m_Stuff = new List<StuffItems>();
	private int			m_TimeBonus;
	private int			m_WaitTime;

	public GoodsStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ID		= StaticRow.Enum<GoodsItems>(node, "id", GoodsItems.NONE);
		foreach (string stuff in StaticRow.Strings(node, "stuff"))
		{
			m_Stuff.Add(StaticRow.Enum<StuffItems>(stuff, StuffItems.None));
		}
		m_TimeBonus	= StaticRow.Int(node, "time_bonus");
		m_WaitTime	= StaticRow.Int(node, "wait_time");
	}

	public	GoodsItems	ID	{
		get			{ return m_ID;	}
	}

	public	List<StuffItems>	Stuff	{
		get			{ return m_Stuff;	}
	}

	public	int	TimeBonus	{
		get			{ return m_TimeBonus;	}
	}

	public	int	WaitTime	{
		get			{ return m_WaitTime;	}
	}
}
