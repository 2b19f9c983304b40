using Kernys.Bson;

/// <summary>
/// One line of an intro scene (language "intro", scene1..scene5). Row: {"type", "effect",
/// "text"}.
/// </summary>
public class IntroScene
{
	private int		m_Type;
	private int		m_Effect;
	private string	m_Text;

	public IntroScene(BSONObject node)
	{
		m_Type		= StaticRow.Int(node, "type");
		m_Effect	= StaticRow.Int(node, "effect");
		m_Text		= StaticRow.Str(node, "text");
	}

	public	int		Type	{
		get			{ return m_Type;	}
	}

	public	int		Effect	{
		get			{ return m_Effect;	}
	}

	public	string	Text	{
		get			{ return m_Text;	}
	}
}
