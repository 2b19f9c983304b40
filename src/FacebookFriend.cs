using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A Facebook friend, or the player (ME): profile, gift and invite state, and best scores per
/// area and stage with the stage reached in each area.
/// </summary>
public class FacebookFriend
{
	public string FacebookID = string.Empty;
	public string UserName = string.Empty;
	public string PictureUrl = string.Empty;
	public bool ME = false;
	public int Gift = 0;
	public bool INVITE = false;
	// 1 can be ticked for a gift (none sent today), 2 ticked, 3 sent today.
	public int SEND_TICKET = 1;
	public string _InviteTempID = string.Empty;

	private Dictionary<AreaItems, Dictionary<int, int>> m_dicScore = new Dictionary<AreaItems, Dictionary<int, int>>();
	private Dictionary<AreaItems, int> m_dicMap = new Dictionary<AreaItems, int>();

	/// <summary>
	/// The id is also the invite token of an invitable friend.
	/// </summary>
	public FacebookFriend(string id, string name, string picture, bool me)
	{
		FacebookID = id;
		UserName = name;
		PictureUrl = picture;
		ME = me;
		_InviteTempID = id;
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
		if(!m_dicScore.ContainsKey(area))
			m_dicScore[area] = new Dictionary<int, int>();

		for(int i = 0; i < stages.Count; ++i)
		{
			StageScore score = new StageScore(stages[i]);
			m_dicScore[area][score.STAGE] = score.SCORE;
		}
	}

	public void SetMap(AreaItems area, int stage)
	{
		m_dicMap[area] = stage;
	}

	/// <summary>
	/// Puts the friend in GameExtern's FacebookFriendMap.
	/// </summary>
	public void AddFriend()
	{
		if(GameExtern.Instance.m_FaceBookFriend != null)
			GameExtern.Instance.m_FaceBookFriend.AddFriend(this);
	}
}
