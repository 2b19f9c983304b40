using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One episode of a guest's scenario (MySource_scenario "episode"). Row: {"id", "guest" (the
/// guest whose episode it is), "name" (a language message key, or the text itself), "icon" (the
/// sprite name)}. The stories name their episode (StoryStruct.Episode).
/// </summary>
public class EpisodeStruct
{
	private EpisodeTypes	m_ID;
	private GuestItems		m_Guest;
	private string			m_Name;
	private string			m_Icon;

	public EpisodeStruct(BSONObject node, Dictionary<string, List<string>> message)
	{
		m_ID	= StaticRow.Enum<EpisodeTypes>(node, "id", default(EpisodeTypes));
		m_Guest	= StaticRow.Enum<GuestItems>(node, "guest", GuestItems.None);
		m_Name	= StaticRow.Message(message, StaticRow.Str(node, "name"));
		m_Icon	= StaticRow.Str(node, "icon");
	}

	public	EpisodeTypes	ID		{
		get					{ return m_ID;		}
	}

	// The guest whose episode this is (ScenarioData).
	public	GuestItems		Guest	{
		get					{ return m_Guest;	}
	}

	public	string			Name	{
		get					{ return m_Name;	}
	}

	public	string			Icon	{
		get					{ return m_Icon;	}
	}
}
