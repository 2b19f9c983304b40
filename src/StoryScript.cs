using Kernys.Bson;

/// <summary>
/// One line of a story (language "scenario", per story, keyed by line number). Row: {"char_id"
/// (the guest who speaks; C_9000 is Norma), "pos" (0 left, 1 right), "stay" (keeps the previous
/// speaker shown), "background" (texture in the "secnario" bundle), "guest_face_id" (the
/// speaker's animation; also read as a GuestFaceTypes name for Norma's face), "text"}.
/// </summary>
public class StoryScript
{
	private StoryTypes		m_Story;
	private GuestItems		m_CharID;
	private int				m_Pos;
	private bool			m_Stay;
	private string			m_Background;
	private string			m_GuestFaceID;
	private GuestFaceTypes	m_GuestFaceType;
	private string			m_Text;

	public StoryScript(StoryTypes story, BSONObject node)
	{
		m_Story			= story;
		m_CharID		= StaticRow.Enum<GuestItems>(node, "char_id", GuestItems.None);
		m_Pos			= StaticRow.Int(node, "pos");
		m_Stay			= StaticRow.Bool(node, "stay");
		m_Background	= StaticRow.Str(node, "background");
		m_GuestFaceID	= StaticRow.Str(node, "guest_face_id");
		m_GuestFaceType	= StaticRow.Enum<GuestFaceTypes>(m_GuestFaceID, default(GuestFaceTypes));
		m_Text			= StaticRow.Str(node, "text");
	}

	public	GuestItems		CharID			{
		get					{ return m_CharID;			}
	}

	public	int				Pos				{
		get					{ return m_Pos;				}
	}

	public	bool			Stay			{
		get					{ return m_Stay;			}
	}

	public	string			Background		{
		get					{ return m_Background;		}
	}

	public	string			GuestFaceID		{
		get					{ return m_GuestFaceID;		}
	}

	public	GuestFaceTypes	GuestFaceType	{
		get					{ return m_GuestFaceType;	}
	}

	public	string			Text			{
		get					{ return m_Text;			}
	}
}
