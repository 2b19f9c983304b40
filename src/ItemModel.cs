using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Upgrade levels of each area's items (machines M_, tables T_, buy B_ and sell S_ stuffs,
/// interiors I_), per upgrade function (slot, operation time, price, play time, wait time, bonus).
/// The server's list holds the levels bought; an item open at the area's reached stage without
/// a level from the server is at level 1, an item not open yet at 0.
/// The levels read are those of the area set by SetArea.
/// </summary>
public class ItemModel
{
	private AreaItems m_CurArea = AreaItems.NONE;
	private Dictionary<AreaItems, Dictionary<string, Dictionary<UpgradeAttribute, int>>> m_dicLevel = new Dictionary<AreaItems, Dictionary<string, Dictionary<UpgradeAttribute, int>>>();
	private Dictionary<AreaItems, int> m_dicOpenStage = new Dictionary<AreaItems, int>();
	private Dictionary<AreaItems, Dictionary<string, int>> m_dicItemOpenStage = new Dictionary<AreaItems, Dictionary<string, int>>();

	public ItemModel()
	{
	}

	public void Clear()
	{
		m_dicLevel.Clear();
		m_dicOpenStage.Clear();
	}

	/// <summary>
	/// Selects the area whose levels the getters read; its saved levels are loaded if not yet in memory.
	/// </summary>
	public void SetArea(AreaItems area)
	{
		m_CurArea = area;
		if(!m_dicLevel.ContainsKey(area))
		{
			m_dicLevel[area] = new Dictionary<string, Dictionary<UpgradeAttribute, int>>();
			JSONNode saved = LocalData.Instance.Load(area, HashItems.ITEMS);
			if(saved != null)
				Apply(area, saved);
		}
	}

	/// <summary>
	/// Items that open at or before this stage count as owned (level 1 when the server has none).
	/// </summary>
	public void SetDefault(AreaItems area, int stage)
	{
		m_dicOpenStage[area] = stage;
	}

	/// <summary>
	/// ITEM_INFO (every level of the area) or ITEM_UPGRADE (the changed ones):
	/// item: [{item_id, func_id (UpgradeAttribute value), item_lv}]. The area's levels are saved locally.
	/// </summary>
	public void Update(string area_id, JSONNode item, Cmds cmd)
	{
		AreaItems area = m_CurArea;
		if(!string.IsNullOrEmpty(area_id) && Enum.IsDefined(typeof(AreaItems), area_id))
			area = (AreaItems)Enum.Parse(typeof(AreaItems), area_id);

		if(cmd == Cmds.ITEM_INFO || !m_dicLevel.ContainsKey(area))
			m_dicLevel[area] = new Dictionary<string, Dictionary<UpgradeAttribute, int>>();
		// The area just received is the one the getters read (SetArea is only called for a cached area).
		m_CurArea = area;

		Apply(area, item);
		LocalData.Instance.Save(area, HashItems.ITEMS, ToJson(area));
	}

	public int GetSlotLv(string id)
	{
		return GetLevel(id, UpgradeAttribute.Slot);
	}

	public int GetOperationLv(string id)
	{
		return GetLevel(id, UpgradeAttribute.OperationTime);
	}

	public int GetPriceLv(string id)
	{
		return GetLevel(id, UpgradeAttribute.Price);
	}

	public int GetPlaytimeLv(string id)
	{
		return GetLevel(id, UpgradeAttribute.PlayTime);
	}

	public int GetWaittimeLv(string id)
	{
		return GetLevel(id, UpgradeAttribute.WaitTime);
	}

	public int GetBonusLv(string id)
	{
		return GetLevel(id, UpgradeAttribute.Bonus);
	}

	private int GetLevel(string id, UpgradeAttribute attr)
	{
		if(!IsOpen(m_CurArea, id))
			return 0;

		if(m_dicLevel.ContainsKey(m_CurArea) && m_dicLevel[m_CurArea].ContainsKey(id) && m_dicLevel[m_CurArea][id].ContainsKey(attr))
			return m_dicLevel[m_CurArea][id][attr];

		return 1;
	}

	private bool IsOpen(AreaItems area, string id)
	{
		// Before SetDefault every item counts as open.
		if(!m_dicOpenStage.ContainsKey(area))
			return true;

		if(!m_dicItemOpenStage.ContainsKey(area))
			m_dicItemOpenStage[area] = new Dictionary<string, int>();

		if(!m_dicItemOpenStage[area].ContainsKey(id))
		{
			int open = 0;
			try
			{
				open = JsonParse.Instance.GetItemOpenStage(area, id);
			}
			catch(Exception)
			{
				open = 0;
			}
			m_dicItemOpenStage[area][id] = open;
		}

		return m_dicItemOpenStage[area][id] <= m_dicOpenStage[area];
	}

	private void Apply(AreaItems area, JSONNode item)
	{
		for(int i = 0; i < item.Count; ++i)
		{
			string id = item[i]["item_id"].Value;
			if(string.IsNullOrEmpty(id))
				continue;

			UpgradeAttribute attr = (UpgradeAttribute)item[i]["func_id"].AsInt;
			if(!m_dicLevel[area].ContainsKey(id))
				m_dicLevel[area][id] = new Dictionary<UpgradeAttribute, int>();
			m_dicLevel[area][id][attr] = item[i]["item_lv"].AsInt;
		}
	}

	private JSONNode ToJson(AreaItems area)
	{
		JSONArray arr = new JSONArray();
		foreach(KeyValuePair<string, Dictionary<UpgradeAttribute, int>> item in m_dicLevel[area])
		{
			foreach(KeyValuePair<UpgradeAttribute, int> level in item.Value)
			{
				JSONClass node = new JSONClass();
				node.Add("item_id", item.Key);
				node.Add("func_id", ((int)level.Key).ToString());
				node.Add("item_lv", level.Value.ToString());
				arr.Add(node);
			}
		}
		return arr;
	}
}
