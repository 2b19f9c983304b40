using System.Collections.Generic;

/// <summary>
/// The friends (and the player) placed on each area's stages: which friends stand on which
/// normal stage, and the friends' ranking on a stage.
/// </summary>
public class ObnenixFriendMap
{
	private List<ObnenixFriend> m_listFriend = new List<ObnenixFriend>();
	private Dictionary<AreaItems, Dictionary<int, List<ObnenixFriend>>> m_dicMap = new Dictionary<AreaItems, Dictionary<int, List<ObnenixFriend>>>();

	public ObnenixFriendMap()
	{
	}

	public void Clear()
	{
		m_listFriend.Clear();
		m_dicMap.Clear();
	}

	public void AddFriend(ObnenixFriend friend)
	{
		if(!m_listFriend.Contains(friend))
			m_listFriend.Add(friend);

		foreach(AreaItems area in new List<AreaItems>(friend.GetMapAreas()))
		{
			UpdateStages(friend, area);
		}
	}

	public void UpdateStages(ObnenixFriend friend, AreaItems area)
	{
		if(!m_listFriend.Contains(friend))
			m_listFriend.Add(friend);

		Dictionary<int, List<ObnenixFriend>> map = GetFriendMap(area);
		foreach(List<ObnenixFriend> list in map.Values)
		{
			list.Remove(friend);
		}

		int stage = friend.GetMap(area);
		if(stage <= 0)
			return;

		if(!map.ContainsKey(stage))
			map[stage] = new List<ObnenixFriend>();
		map[stage].Add(friend);
	}

	/// <summary>
	/// Stage number -> the friends standing on it, for the area.
	/// </summary>
	public Dictionary<int, List<ObnenixFriend>> GetFriendMap(AreaItems area)
	{
		if(!m_dicMap.ContainsKey(area))
			m_dicMap[area] = new Dictionary<int, List<ObnenixFriend>>();
		return m_dicMap[area];
	}

	/// <summary>
	/// The friends with a score on the stage, best first.
	/// </summary>
	public List<ObnenixFriend> GetFriendScore(AreaItems area, int stage)
	{
		List<ObnenixFriend> list = m_listFriend.FindAll(friend => friend.HasScore(area, stage));
		list.Sort((ObnenixFriend a, ObnenixFriend b) => b.GetScore(area, stage).CompareTo(a.GetScore(area, stage)));
		return list;
	}
}
