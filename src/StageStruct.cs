using System;
using System.Collections.Generic;
using Kernys.Bson;
using SimpleJSON;

/// <summary>
/// One normal or master stage of an area (MySource_A_xxxx or the "stagedata" bundle).
/// "open" lists what this stage opens: {"bowl", "goods", "guest", "machine", "stuff",
/// "worktable"} (arrays of item names). "setting": {"next_gen_time", "stars": [score of star 1,
/// 2, 3], "max_coin", "playtime", "require_energy", "event_type"}. SetOpendItem then gives the
/// stage everything opened up to it.
/// </summary>
public class StageStruct
{
	private int					m_Stage;
	private int					m_OrderCnt;			// order rows of the stage
	private int					m_TotalOrderCnt;	// orders they stand for
	private int					m_NextGenTime;		// customer interval
	private List<int>			m_Stars = new List<int>();
	private int					m_MaxCoin;
	private int					m_Playtime;
	private int					m_RequireEnergy;
	private StageEventType		m_EventType;

	// opened by this stage
	private List<string>		m_OpenNames		= new List<string>();
	private List<BowlItems>		m_OpenBowl		= new List<BowlItems>();
	private List<GoodsItems>	m_OpenGoods		= new List<GoodsItems>();
	private List<GuestItems>	m_OpenGuest		= new List<GuestItems>();
	private List<MachineItems>	m_OpenMachine	= new List<MachineItems>();
	private List<StuffItems>	m_OpenStuff		= new List<StuffItems>();
	private List<TableItems>	m_OpenWorktable	= new List<TableItems>();

	// opened up to this stage
	private List<BowlItems>		m_OpenedBowl		= new List<BowlItems>();
	private List<GoodsItems>	m_OpenedGoods		= new List<GoodsItems>();
	private List<GuestItems>	m_OpenedGuest		= new List<GuestItems>();
	private List<MachineItems>	m_OpenedMachine		= new List<MachineItems>();
	private List<StuffItems>	m_OpenedStuff		= new List<StuffItems>();
	private List<TableItems>	m_OpenedWorktable	= new List<TableItems>();

	public StageStruct(int stage, JSONNode open, JSONNode setting, int order_cnt, int total_order_cnt)
	{
		m_Stage			= stage;
		m_OrderCnt		= order_cnt;
		m_TotalOrderCnt	= total_order_cnt;

		m_NextGenTime	= setting["next_gen_time"].AsInt;
		m_MaxCoin		= setting["max_coin"].AsInt;
		m_Playtime		= setting["playtime"].AsInt;
		m_RequireEnergy	= setting["require_energy"].AsInt;
		m_EventType		= new StageEventType(setting["event_type"].Value);
		JSONArray stars	= setting["stars"] as JSONArray;
		if (stars != null)
		{
			for (int i = 0; i < stars.Count; i++)
			{
				m_Stars.Add(stars[i].AsInt);
			}
		}

		SetOpen(ToList(open["bowl"]), ToList(open["goods"]), ToList(open["guest"]), ToList(open["machine"]), ToList(open["stuff"]), ToList(open["worktable"]));
	}

	public StageStruct(int stage, BSONObject open, BSONObject setting, int order_cnt, int total_order_cnt)
	{
		m_Stage			= stage;
		m_OrderCnt		= order_cnt;
		m_TotalOrderCnt	= total_order_cnt;

		m_NextGenTime	= StaticRow.Int(setting, "next_gen_time");
		m_MaxCoin		= StaticRow.Int(setting, "max_coin");
		m_Playtime		= StaticRow.Int(setting, "playtime");
		m_RequireEnergy	= StaticRow.Int(setting, "require_energy");
		m_EventType		= new StageEventType(StaticRow.Str(setting, "event_type"));
		m_Stars			= StaticRow.Ints(setting, "stars");

		SetOpen(StaticRow.Strings(open, "bowl"), StaticRow.Strings(open, "goods"), StaticRow.Strings(open, "guest"), StaticRow.Strings(open, "machine"), StaticRow.Strings(open, "stuff"), StaticRow.Strings(open, "worktable"));
	}

	private static List<string> ToList(JSONNode node)
	{
		List<string> ret = new List<string>();
		JSONArray array = node as JSONArray;
		if (array == null)
			return ret;
		for (int i = 0; i < array.Count; i++)
		{
			ret.Add(array[i].Value);
		}
		return ret;
	}

	// Names that are not members of the item enum are left out.
	private static List<T> ToItems<T>(List<string> names) where T : struct
	{
		List<T> ret = new List<T>();
		foreach (string name in names)
		{
			if (string.IsNullOrEmpty(name) || !Enum.IsDefined(typeof(T), name))
				continue;
			T item = (T)Enum.Parse(typeof(T), name);
			if (!ret.Contains(item))
				ret.Add(item);
		}
		return ret;
	}

	private void SetOpen(List<string> bowl, List<string> goods, List<string> guest, List<string> machine, List<string> stuff, List<string> worktable)
	{
		m_OpenNames.AddRange(bowl);
		m_OpenNames.AddRange(goods);
		m_OpenNames.AddRange(guest);
		m_OpenNames.AddRange(machine);
		m_OpenNames.AddRange(stuff);
		m_OpenNames.AddRange(worktable);

		m_OpenBowl		= ToItems<BowlItems>(bowl);
		m_OpenGoods		= ToItems<GoodsItems>(goods);
		m_OpenGuest		= ToItems<GuestItems>(guest);
		m_OpenMachine	= ToItems<MachineItems>(machine);
		m_OpenStuff		= ToItems<StuffItems>(stuff);
		m_OpenWorktable	= ToItems<TableItems>(worktable);
	}

	/// <summary>
	/// Everything opened up to and including this stage. The lists are copied, so the caller may
	/// keep adding to its own.
	/// </summary>
	public void SetOpendItem(List<string> bowl, List<string> goods, List<string> guest, List<string> machine, List<string> stuff, List<string> worktable)
	{
		m_OpenedBowl		= ToItems<BowlItems>(bowl);
		m_OpenedGoods		= ToItems<GoodsItems>(goods);
		m_OpenedGuest		= ToItems<GuestItems>(guest);
		m_OpenedMachine		= ToItems<MachineItems>(machine);
		m_OpenedStuff		= ToItems<StuffItems>(stuff);
		m_OpenedWorktable	= ToItems<TableItems>(worktable);
	}

	// True when this stage itself opens the item.
	public bool IsOpen(BowlItems item)		{ return m_OpenBowl.Contains(item);		}
	public bool IsOpen(GoodsItems item)		{ return m_OpenGoods.Contains(item);	}
	public bool IsOpen(GuestItems item)		{ return m_OpenGuest.Contains(item);	}
	public bool IsOpen(MachineItems item)	{ return m_OpenMachine.Contains(item);	}
	public bool IsOpen(StuffItems item)		{ return m_OpenStuff.Contains(item);	}
	public bool IsOpen(TableItems item)		{ return m_OpenWorktable.Contains(item);}
	public bool IsOpen(string item)			{ return m_OpenNames.Contains(item);	}

	public	int					Stage			{
		get						{ return m_Stage;			}
	}

	public	int					NextGenTime		{
		get						{ return m_NextGenTime;		}
	}

	public	List<int>			Stars			{
		get						{ return m_Stars;			}
	}

	public	int					MaxCoin			{
		get						{ return m_MaxCoin;			}
	}

	public	int					Playtime		{
		get						{ return m_Playtime;		}
	}

	public	int					RequireEnergy	{
		get						{ return m_RequireEnergy;	}
	}

	/// <summary>
	/// The stage event: a guest name on a normal stage (compared with GuestItems), a gift box
	/// name on a master stage (stored as StageGiftBox).
	/// </summary>
	public	StageEventType		EventType		{
		get						{ return m_EventType;		}
	}

	public	List<GoodsItems>	OpenGoods		{
		get						{ return m_OpenGoods;		}
	}

	public	List<GuestItems>	OpenGuest		{
		get						{ return m_OpenGuest;		}
	}

	public	List<StuffItems>	OpenStuff		{
		get						{ return m_OpenStuff;		}
	}

	public	List<BowlItems>		OpenedBowl		{
		get						{ return m_OpenedBowl;		}
	}

	public	List<GoodsItems>	OpenedGoods		{
		get						{ return m_OpenedGoods;		}
	}

	public	List<GuestItems>	OpenedGuest		{
		get						{ return m_OpenedGuest;		}
	}

	public	List<MachineItems>	OpenedMachine	{
		get						{ return m_OpenedMachine;	}
	}

	public	List<StuffItems>	OpenedStuff		{
		get						{ return m_OpenedStuff;		}
	}

	public	List<TableItems>	OpenedWorktable	{
		get						{ return m_OpenedWorktable;	}
	}
}

/// <summary>
/// The "event_type" name of a stage setting. A normal stage names a guest and CircleManager
/// compares it with GuestItems; a master stage names a gift box and CircleManager stores it as
/// StageGiftBox. It converts to either enum; a name that is not a member gives GuestItems.None or
/// StageGiftBox.NONE. ToString gives the name.
/// </summary>
public struct StageEventType
{
	private string m_Name;

	public StageEventType(string name)
	{
		m_Name = name;
	}

	public static implicit operator GuestItems(StageEventType value)
	{
		return StaticRow.Enum<GuestItems>(value.m_Name, GuestItems.None);
	}

	public static implicit operator StageGiftBox(StageEventType value)
	{
		return StaticRow.Enum<StageGiftBox>(value.m_Name, StageGiftBox.NONE);
	}

	public static bool operator ==(StageEventType value, GuestItems item)
	{
		return (GuestItems)value == item;
	}

	public static bool operator !=(StageEventType value, GuestItems item)
	{
		return (GuestItems)value != item;
	}

	public static bool operator ==(StageEventType value, StageGiftBox item)
	{
		return (StageGiftBox)value == item;
	}

	public static bool operator !=(StageEventType value, StageGiftBox item)
	{
		return (StageGiftBox)value != item;
	}

	public override bool Equals(object obj)
	{
		if (obj is GuestItems)
			return this == (GuestItems)obj;
		if (obj is StageGiftBox)
			return this == (StageGiftBox)obj;
		if (obj is StageEventType)
			return ToString() == ((StageEventType)obj).ToString();
		return false;
	}

	public override int GetHashCode()
	{
		return ToString().GetHashCode();
	}

	public override string ToString()
	{
		return m_Name ?? string.Empty;
	}
}
