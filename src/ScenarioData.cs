using System;
using System.Collections.Generic;

/// <summary>
/// The guests' stories (scenario album): each guest's episodes, each episode's stories, and
/// each story's status from the server's scenario (locked, open, new ...), kept on the story
/// rows of the scenario table.
/// </summary>
public class ScenarioData
{
	private List<GuestItems> m_listChars = new List<GuestItems>();
	private Dictionary<GuestItems, List<EpisodeStruct>> m_dicEpisode = new Dictionary<GuestItems, List<EpisodeStruct>>();
	private Dictionary<EpisodeTypes, List<StoryStruct>> m_dicStory = new Dictionary<EpisodeTypes, List<StoryStruct>>();
	private Dictionary<StoryTypes, GuestItems> m_dicStoryGuest = new Dictionary<StoryTypes, GuestItems>();
	private List<StoryStruct> m_listIllust = new List<StoryStruct>();

	public ScenarioData()
	{
		foreach(EpisodeTypes type in Enum.GetValues(typeof(EpisodeTypes)))
		{
			EpisodeStruct episode = GetEpisode(type);
			if(episode == null)
				continue;

			GuestItems guest = episode.Guest;
			if(!m_dicEpisode.ContainsKey(guest))
			{
				m_dicEpisode[guest] = new List<EpisodeStruct>();
				m_listChars.Add(guest);
			}
			if(!m_dicEpisode[guest].Contains(episode))
				m_dicEpisode[guest].Add(episode);
		}

		foreach(StoryTypes type in Enum.GetValues(typeof(StoryTypes)))
		{
			StoryStruct story = GetStoryStruct(type);
			if(story == null)
				continue;

			if(!m_dicStory.ContainsKey(story.Episode))
				m_dicStory[story.Episode] = new List<StoryStruct>();
			if(m_dicStory[story.Episode].Contains(story))
				continue;
			m_dicStory[story.Episode].Add(story);

			EpisodeStruct episode = GetEpisode(story.Episode);
			if(episode != null)
				m_dicStoryGuest[story.ID] = episode.Guest;

			if(!string.IsNullOrEmpty(story.IllustFull))
				m_listIllust.Add(story);
		}
	}

	/// <summary>
	/// scenario: {story id: {status}}: one story's status (a StoryStatus value). A story that turns
	/// NEW is handed to ScenarioOpenNoticeManager, which drops it while adding is ignored.
	/// </summary>
	public void Update(string key, int status)
	{
		if(string.IsNullOrEmpty(key) || !Enum.IsDefined(typeof(StoryTypes), key))
			return;

		StoryStruct story = GetStoryStruct((StoryTypes)Enum.Parse(typeof(StoryTypes), key));
		if(story == null)
			return;

		if((StoryStatus)status == StoryStatus.NEW && story.STATUS != StoryStatus.NEW)
		{
			GuestStruct guest = JsonParse.Instance.GetItemInfo(GetGuestIDForStoryType(story.ID));
			ScenarioOpenNoticeManager.GetClass().AddNotice(string.Format(Extern.GetMsg("STORY_KEYWORD_0053"), guest.Name));
		}
		story.STATUS = (StoryStatus)status;
	}

	/// <summary>
	/// The guests that have episodes, in the table's order.
	/// </summary>
	public List<GuestItems> GetChars()
	{
		return m_listChars;
	}

	public List<EpisodeStruct> GetEpisodes(GuestItems guest)
	{
		if(!m_dicEpisode.ContainsKey(guest))
			return new List<EpisodeStruct>();
		return m_dicEpisode[guest];
	}

	/// <summary>
	/// The stories of an episode, in the table's order.
	/// </summary>
	public List<StoryStruct> GetStory(EpisodeTypes type)
	{
		if(!m_dicStory.ContainsKey(type))
			return new List<StoryStruct>();
		return m_dicStory[type];
	}

	private EpisodeStruct GetEpisode(EpisodeTypes type)
	{
		if(type == EpisodeTypes.NONE)
			return null;

		try
		{
			return JsonParse.Instance.GetEpisodes(type);
		}
		catch(Exception)
		{
			return null;
		}
	}

	public StoryStruct GetStoryStruct(StoryTypes type)
	{
		if(type == StoryTypes.NONE)
			return null;

		try
		{
			return JsonParse.Instance.GetStories(type);
		}
		catch(Exception)
		{
			return null;
		}
	}

	public GuestItems GetGuestIDForStoryType(StoryTypes type)
	{
		if(!m_dicStoryGuest.ContainsKey(type))
			return GuestItems.None;
		return m_dicStoryGuest[type];
	}

	/// <summary>
	/// Every story with an illustration (the photo album), locked ones included.
	/// </summary>
	public List<StoryStruct> GetIllust()
	{
		return m_listIllust;
	}

	public bool CheckNewStoryForChar(GuestItems guest)
	{
		foreach(EpisodeStruct episode in GetEpisodes(guest))
		{
			foreach(StoryStruct story in GetStory(episode.ID))
			{
				if(story.STATUS == StoryStatus.NEW)
					return true;
			}
		}
		return false;
	}

	public bool CheckNewStoryForTotal()
	{
		for(int i = 0; i < m_listChars.Count; ++i)
		{
			if(CheckNewStoryForChar(m_listChars[i]))
				return true;
		}
		return false;
	}
}
