using System.Collections.Generic;

/// <summary>
/// The Facebook friends (and the player) known with their scores and reached stages.
/// </summary>
public class FacebookFriendMap
{
	private List<FacebookFriend> m_listFriend = new List<FacebookFriend>();

	public FacebookFriendMap()
	{
	}

	public void Clear()
	{
		m_listFriend.Clear();
	}

	public void AddFriend(FacebookFriend friend)
	{
		if(!m_listFriend.Contains(friend))
			m_listFriend.Add(friend);
	}
}
