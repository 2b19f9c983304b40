using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The daily attendance state from DAILY (user/dailyv2): the 28-day card with today's cell,
/// today's master-challenge area, and a comeback bonus for a player returning after a while.
/// </summary>
public class DailyDataManager
{
	private List<DailyBonusData> m_listBonus = new List<DailyBonusData>();
	private AreaItems m_MasterArea = AreaItems.None;
	private bool m_bShowComeback = false;

	public DailyDataManager()
	{
	}

	/// <summary>
	/// bonus: {list: [28 x {reward, reward_count, is_new}], master_area}; a bare array is the list.
	/// </summary>
	public void ReciveBonus(JSONNode json)
	{
		JSONNode list = json is JSONArray ? json : json["list"];

		m_listBonus.Clear();
		for(int i = 0; i < list.Count; ++i)
		{
			m_listBonus.Add(new DailyBonusData(list[i]));
		}

		string area = json["master_area"].Value;
		if(!string.IsNullOrEmpty(area) && Enum.IsDefined(typeof(AreaItems), area))
			m_MasterArea = (AreaItems)Enum.Parse(typeof(AreaItems), area);
	}

	/// <summary>
	/// comeback_info: the comeback reward given with today's attendance; shown once after it.
	/// </summary>
	public void RecveComebackBonus(JSONNode json)
	{
		m_bShowComeback = true;
	}

	public List<DailyBonusData> GetBonusList()
	{
		return m_listBonus;
	}

	/// <summary>
	/// Today's cell was stamped: it becomes a received one.
	/// </summary>
	public void DoCommitBonus()
	{
		for(int i = 0; i < m_listBonus.Count; ++i)
		{
			if(m_listBonus[i].IsNew == (int)NEW_TYPE.TODAY)
				m_listBonus[i].IsNew = (int)NEW_TYPE.END;
		}
	}

	/// <summary>
	/// The area where master mode may be challenged today.
	/// </summary>
	public AreaItems GetMasterArea()
	{
		return m_MasterArea;
	}

	/// <summary>
	/// True once after a comeback bonus arrived.
	/// </summary>
	public bool ShowComebackBonusPopup()
	{
		if(!m_bShowComeback)
			return false;
		m_bShowComeback = false;
		return true;
	}
}
