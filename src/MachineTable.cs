using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One recipe of a machine (machine_table "table", rows per machine in file order): the stuffs
/// that go in, the stuff that comes out, and the stuff left when it burns after "burn_time"
/// seconds. Row: {"input": [stuff names], "output", "waste", "burn_time"}.
/// </summary>
public class MachineTable
{
	private List<StuffItems>	m_Input = new List<StuffItems>();
	private StuffItems			m_Output;
	private StuffItems			m_Waste;
	private bool				m_HasWaste;
	private int					m_BurnTime;

	public MachineTable(BSONObject node)
	{
		foreach (string name in StaticRow.Strings(node, "input"))
		{
			if (System.Enum.IsDefined(typeof(StuffItems), name))
			{
				m_Input.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), name));
			}
		}
		m_Output	= StaticRow.Enum<StuffItems>(node, "output", StuffItems.None);
		m_HasWaste	= System.Enum.IsDefined(typeof(StuffItems), StaticRow.Str(node, "waste"));
		m_Waste		= StaticRow.Enum<StuffItems>(node, "waste", StuffItems.None);
		m_BurnTime	= StaticRow.Int(node, "burn_time");
	}

	public	List<StuffItems>	Input		{
		get						{ return m_Input;		}
	}

	public	StuffItems			Output		{
		get						{ return m_Output;		}
	}

	public	bool				HasWaste	{
		get						{ return m_HasWaste;	}
	}

	public	StuffItems			Waste		{
		get						{ return m_Waste;		}
	}

	public	int					BurnTime	{
		get						{ return m_BurnTime;	}
	}
}
