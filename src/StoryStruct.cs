using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One story of an episode (MySource_scenario "story"). Row: {"id", "episode", "prev_stroy" (the
/// story that must be seen first; absent for none), "title", "open_tip", "illust_msg1",
/// "illust_msg2" (language message keys, or the text itself), "illust_full",
/// "illust_thumnail" (texture names in the "secnario" bundle; empty when the story has no
/// illustration)}. STATUS is the player's state of the story, set by ScenarioData.
/// </summary>
public class StoryStruct
{
	private StoryTypes		m_ID;
	private EpisodeTypes	m_Episode;
	private StoryTypes		m_PrevStroy;
	private string			m_Title;
	private string			m_OpenTip;
	private string			m_IllustFull;
	private string			m_IllustThumnail;
	private string			m_IllustMsg1;
	private string			m_IllustMsg2;
	private StoryStatus		m_Status;

	public StoryStruct(BSONObject node, Dictionary<string, List<string>> message)
	{
		m_ID				= StaticRow.Enum<StoryTypes>(node, "id", default(StoryTypes));
		m_Episode			= StaticRow.Enum<EpisodeTypes>(node, "episode", default(EpisodeTypes));
		m_PrevStroy			= StaticRow.Enum<StoryTypes>(node, "prev_stroy", default(StoryTypes));
		m_Title				= StaticRow.Message(message, StaticRow.Str(node, "title"));
		m_OpenTip			= StaticRow.Message(message, StaticRow.Str(node, "open_tip"));
		m_IllustMsg1		= StaticRow.Message(message, StaticRow.Str(node, "illust_msg1"));
		m_IllustMsg2		= StaticRow.Message(message, StaticRow.Str(node, "illust_msg2"));
		m_IllustFull		= StaticRow.Str(node, "illust_full");
		m_IllustThumnail	= StaticRow.Str(node, "illust_thumnail");
		m_Status			= StoryStatus.NONE;
	}

	public	StoryTypes		ID				{
		get					{ return m_ID;				}
	}

	// The episode the story belongs to (ScenarioData).
	public	EpisodeTypes	Episode			{
		get					{ return m_Episode;			}
	}

	public	StoryTypes		PrevStroy		{
		get					{ return m_PrevStroy;		}
	}

	public	string			Title			{
		get					{ return m_Title;			}
	}

	public	string			OpenTip			{
		get					{ return m_OpenTip;			}
	}

	public	string			IllustFull		{
		get					{ return m_IllustFull;		}
	}

	public	string			IllustThumnail	{
		get					{ return m_IllustThumnail;	}
	}

	public	string			IllustMsg1		{
		get					{ return m_IllustMsg1;		}
	}

	public	string			IllustMsg2		{
		get					{ return m_IllustMsg2;		}
	}

	public	StoryStatus		STATUS			{
		get					{ return m_Status;			}
		set					{ m_Status = value;			}
	}
}
