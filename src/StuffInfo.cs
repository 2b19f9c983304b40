/// <summary>
/// A stuff (ingredient or product) as it exists in a stage: its id, its level (the price upgrade
/// level for an input, the level of what went in for a machine output) and its image name.
/// </summary>
public class StuffInfo
{
	private StuffItems	m_ID;
	private int			m_Lv;
	private string		m_Image;

	// The image name is "<id>_<lv>", e.g. "S_9009_2".
	public StuffInfo(StuffItems id, int lv)
	{
		m_ID	= id;
		m_Lv	= lv;
		m_Image	= string.Format("{0}_{1}", id, lv);
	}

	public StuffInfo(StuffItems id, int lv, string image)
	{
		m_ID	= id;
		m_Lv	= lv;
		m_Image	= image;
	}

	public	StuffItems	ID		{
		get				{ return m_ID;		}
	}

	public	int			Lv		{
		get				{ return m_Lv;		}
	}

	public	string		Image	{
		get				{ return m_Image;	}
	}
}
