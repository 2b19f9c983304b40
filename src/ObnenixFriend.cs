using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// An Obnenix (messenger) friend, or the player (ME): profile, friend-gift and invite state, and
/// the friend's best score per area and normal stage with the stage reached in each area (their
/// "map"), shown on the stage circle and in the friend ranking.
/// </summary>
public class ObnenixFriend
{
	public string ObnenixID = string.Empty;
	public string UserName = string.Empty;
	public string PictureUrl = string.Empty;
	public bool ALLOWED_MSG = false;
	public bool ME = false;
	public int Gift = 0;
	public bool INVITE = false;
	// 1 can be ticked for a gift (none sent today), 2 ticked, 3 sent today.
	public int SEND_TICKET = 1;

	private Dictionary<AreaItems, Dictionary<int, int>> m_dicScore = new Dictionary<AreaItems, Dictionary<int, int>>();
	private Dictionary<AreaItems, int> m_dicMap = new Dictionary<AreaItems, int>();

	public ObnenixFriend(string id, string name, string picture, bool allowedMsg, bool me = false)
	{
		ObnenixID = id;
		UserName = name;
		PictureUrl = picture;
		ALLOWED_MSG = allowedMsg;
		ME = me;
	}

	/// <summary>
	/// FRIEND_SCORE scores[id]: {area: [{stage, score, star}]}. The friend is then placed on the maps.
	/// </summary>
	public void InitScore(JSONNode json)
	{
		foreach(string key in json.Keys)
		{
			if(!Enum.IsDefined(typeof(AreaItems), key))
				continue;

			AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), key);
			SetScore(area, json[key]);
			if(json[key].Count > 0)
				SetMap(area, new StageScore(json[key][json[key].Count - 1]).STAGE);
		}
		AddFriend();
	}

	/// <summary>
	/// An area's stage list, [{stage, score, star}] or the local cache's [[stage, score, star]].
	/// </summary>
	public void SetScore(AreaItems area, JSONNode stages)
	{
		for(int i = 0; i < stages.Count; ++i)
		{
			StageScore score = new StageScore(stages[i]);
			SetScore(area, score.STAGE, score.SCORE, false);
		}
	}

	/// <summary>
	/// One stage's score; with bBest only a higher score replaces the kept one.
	/// </summary>
	public void SetScore(AreaItems area, int stage, int score, bool bBest = true)
	{
		if(!m_dicScore.ContainsKey(area))
			m_dicScore[area] = new Dictionary<int, int>();

		if(bBest && m_dicScore[area].ContainsKey(stage) && m_dicScore[area][stage] >= score)
			return;

		m_dicScore[area][stage] = score;
	}

	public int GetScore(AreaItems area, int stage)
	{
		if(!m_dicScore.ContainsKey(area) || !m_dicScore[area].ContainsKey(stage))
			return 0;
		return m_dicScore[area][stage];
	}

	public bool HasScore(AreaItems area, int stage)
	{
		return m_dicScore.ContainsKey(area) && m_dicScore[area].ContainsKey(stage);
	}

	/// <summary>
	/// The stage the friend has reached in the area.
	/// </summary>
	public void SetMap(AreaItems area, int stage)
	{
		m_dicMap[area] = stage;
	}

	public int GetMap(AreaItems area)
	{
		if(!m_dicMap.ContainsKey(area))
			return 0;
		return m_dicMap[area];
	}

	public IEnumerable<AreaItems> GetMapAreas()
	{
		return m_dicMap.Keys;
	}

	/// <summary>
	/// Puts the friend on the friend maps (GameExtern's ObnenixFriendMap).
	/// </summary>
	public void AddFriend()
	{
		if(GameExtern.Instance.m_ObnenixFriend != null)
			GameExtern.Instance.m_ObnenixFriend.AddFriend(this);
	}

	/// <summary>
	/// Moves the friend to the stage now reached in the area.
	/// </summary>
	public void UpdateStages(AreaItems area)
	{
		if(GameExtern.Instance.m_ObnenixFriend != null)
			GameExtern.Instance.m_ObnenixFriend.UpdateStages(this, area);
	}
}
