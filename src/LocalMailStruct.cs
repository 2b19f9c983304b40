using Kernys.Bson;

/// <summary>
/// One mail the game sends itself (language "mail") when something happens in an area: a stage
/// cleared (case STAGE, trigger the stage number) or an achievement (case ACHIVES, trigger the
/// achievement name). Row: {"id", "case", "area", "trigger", "title", "content", "icon" (the
/// sender's icon)}.
/// </summary>
public class LocalMailStruct
{
	private LocalMailID			m_ID;
	private LocalMailSendCase	m_Case;
	private AreaItems			m_Area;
	private string				m_Trigger;
	private string				m_Title;
	private string				m_Content;
	private string				m_Icon;

	public LocalMailStruct(BSONObject node)
	{
		m_ID		= (LocalMailID)System.Enum.Parse(typeof(LocalMailID), StaticRow.Str(node, "id"));
		m_Case		= StaticRow.Enum<LocalMailSendCase>(node, "case", default(LocalMailSendCase));
		m_Area		= StaticRow.Enum<AreaItems>(node, "area", AreaItems.NONE);
		m_Trigger	= StaticRow.Str(node, "trigger");
		m_Title		= StaticRow.Str(node, "title");
		m_Content	= StaticRow.Str(node, "content");
		m_Icon		= StaticRow.Str(node, "icon");
	}

	public	LocalMailID			ID		{
		get						{ return m_ID;		}
	}

	public	LocalMailSendCase	Case	{
		get						{ return m_Case;	}
	}

	public	AreaItems			Area	{
		get						{ return m_Area;	}
	}

	public	string				Trigger	{
		get						{ return m_Trigger;	}
	}

	public	string				Title	{
		get						{ return m_Title;	}
	}

	public	string				Content	{
		get						{ return m_Content;	}
	}

	public	string				Icon	{
		get						{ return m_Icon;	}
	}
}
