/// <summary>
/// A bowl as it exists in a stage: its id and its upgrade level.
/// </summary>
public class BowlInfo
{
	private BowlItems	m_ID;
	private int			m_Lv;

	public BowlInfo(BowlItems id, int lv)
	{
		m_ID	= id;
		m_Lv	= lv;
	}

	public	BowlItems	ID	{
		get				{ return m_ID;	}
	}

	public	int			Lv	{
		get				{ return m_Lv;	}
	}
}
