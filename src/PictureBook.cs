using Kernys.Bson;

/// <summary>
/// One recipe of an area's recipe book (language "picturebook"): shown dimmed until the player
/// reaches its opening stage. Row: {"id", "area", "name", "description", "open"}.
/// </summary>
public class PictureBook
{
	private string		m_ID;
	private AreaItems	m_Area;
	private string		m_Name;
	private string		m_Description;
	private int			m_Open;

	public PictureBook(BSONObject node)
	{
		m_ID			= StaticRow.Str(node, "id");
		m_Area			= StaticRow.Enum<AreaItems>(node, "area", AreaItems.NONE);
		m_Name			= StaticRow.Str(node, "name");
		m_Description	= StaticRow.Str(node, "description");
		m_Open			= StaticRow.Int(node, "open");
	}

	public	string		ID			{
		get				{ return m_ID;			}
	}

	public	AreaItems	Area		{
		get				{ return m_Area;		}
	}

	public	string		Name		{
		get				{ return m_Name;		}
	}

	public	string		Description	{
		get				{ return m_Description;	}
	}

	public	int			Open		{
		get				{ return m_Open;		}
	}
}
