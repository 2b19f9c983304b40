/// <summary>
/// A machine at given upgrade levels (JsonParse.GetItemInfo(MachineItems, operation_lv,
/// slot_lv)): the operation upgrade gives its level and its making time in seconds, the slot
/// upgrade gives how many of it stand in the shop.
/// </summary>
public class MachineStruct
{
	private MachineItems	m_ID;
	private UpgradeStruct	m_Operation;
	private UpgradeStruct	m_Slot;
	private NamingRule		m_Naming;		// null when the machine has no image rule

	public MachineStruct(MachineItems id, UpgradeStruct operation, UpgradeStruct slot, NamingRule naming)
	{
		m_ID		= id;
		m_Operation	= operation;
		m_Slot		= slot;
		m_Naming	= naming;
	}

	public	MachineItems	ID				{
		get					{ return m_ID;					}
	}

	public	int				OperationLv		{
		get					{ return m_Operation.Lv;		}
	}

	public	int				OperationTime	{
		get					{ return m_Operation.Value;		}
	}

	public	int				SlotCount		{
		get					{ return m_Slot.Value;			}
	}

	public	NamingRule		Naming			{
		get					{ return m_Naming;				}
	}
}
