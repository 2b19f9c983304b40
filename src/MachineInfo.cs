using System.Collections.Generic;

/// <summary>
/// One machine working in a stage. Stuffs are added one by one; when they match one of the
/// machine's recipes (JsonParse.GetMachineFunc), Making turns them into the recipe's output and
/// gives the seconds after which a finished product burns. Output and Waste stay until the next
/// making or Clear.
/// </summary>
public class MachineInfo
{
	private MachineItems		m_ID;
	private int					m_OperationLv;
	private int					m_OperationTime;
	private int					m_SlotCount;
	private NamingRule			m_Naming;
	private List<MachineTable>	m_Recipes;
	private List<StuffInfo>		m_Input		= new List<StuffInfo>();
	private List<StuffInfo>		m_Output	= new List<StuffInfo>();
	private StuffInfo			m_Waste		= null;

	public MachineInfo(MachineStruct machine)
	{
		m_ID			= machine.ID;
		m_OperationLv	= machine.OperationLv;
		m_OperationTime	= machine.OperationTime;
		m_SlotCount		= machine.SlotCount;
		m_Naming		= machine.Naming;
		m_Recipes		= JsonParse.Instance.GetMachineFunc(m_ID);
	}

	public	MachineItems	ID				{
		get					{ return m_ID;				}
	}

	public	int				OperationLv		{
		get					{ return m_OperationLv;		}
	}

	// Seconds one making takes.
	public	int				OperationTime	{
		get					{ return m_OperationTime;	}
	}

	public	int				SlotCount		{
		get					{ return m_SlotCount;		}
	}

	// What the last making produced; empty before the first one.
	public	List<StuffInfo>	Output			{
		get					{ return m_Output;			}
	}

	// What the last making leaves when it burns; null when its recipe has no waste.
	public	StuffInfo		Waste			{
		get					{ return m_Waste;			}
	}

	public void Clear()
	{
		m_Input.Clear();
		m_Output.Clear();
		m_Waste = null;
	}

	public void AddStuff(StuffInfo stuff)
	{
		if (stuff == null)
			return;
		m_Input.Add(stuff);
	}

	/// <summary>
	/// True when some recipe still takes this stuff beside what is already in the machine.
	/// </summary>
	public bool IsAddStuff(StuffItems item)
	{
		List<StuffItems> items = InputItems();
		items.Add(item);
		foreach (MachineTable recipe in m_Recipes)
		{
			if (IsPartOf(items, recipe.Input))
				return true;
		}
		return false;
	}

	/// <summary>
	/// The recipe that what is in the machine makes exactly, or null while it is incomplete.
	/// </summary>
	public MachineTable IsCompleteStuff()
	{
		List<StuffItems> items = InputItems();
		foreach (MachineTable recipe in m_Recipes)
		{
			if (items.Count == recipe.Input.Count && IsPartOf(items, recipe.Input))
				return recipe;
		}
		return null;
	}

	/// <summary>
	/// Makes the recipe that the added stuffs complete: Output becomes its product, at the
	/// highest level that went in, and the inputs are used up. burn_time is the seconds before
	/// the product burns. False, with the inputs kept, when no recipe is complete.
	/// </summary>
	public bool Making(out int burn_time)
	{
		burn_time = 0;

		MachineTable recipe = IsCompleteStuff();
		if (recipe == null)
			return false;

		int lv = 0;
		foreach (StuffInfo stuff in m_Input)
		{
			if (stuff.Lv > lv)
				lv = stuff.Lv;
		}

		m_Output.Clear();
		m_Output.Add(MakeStuff(recipe.Output, lv));
		m_Waste = recipe.HasWaste ? MakeStuff(recipe.Waste, lv) : null;
		m_Input.Clear();

		burn_time = recipe.BurnTime;
		return true;
	}

	private StuffInfo MakeStuff(StuffItems id, int lv)
	{
		if (m_Naming == null)
			return new StuffInfo(id, lv);
		return new StuffInfo(id, lv, m_Naming.GetImage(id, lv, m_OperationLv));
	}

	private List<StuffItems> InputItems()
	{
		List<StuffItems> ret = new List<StuffItems>();
		foreach (StuffInfo stuff in m_Input)
		{
			ret.Add(stuff.ID);
		}
		return ret;
	}

	// True when every item (counted with repeats) is among the recipe inputs.
	private static bool IsPartOf(List<StuffItems> items, List<StuffItems> recipe)
	{
		List<StuffItems> rest = new List<StuffItems>(recipe);
		foreach (StuffItems item in items)
		{
			if (!rest.Remove(item))
				return false;
		}
		return true;
	}
}
