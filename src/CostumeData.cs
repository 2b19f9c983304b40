using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Norma's costumes: those the player owns (the server's costume), the event ones (kept by
/// EventCostume) and the one worn on each part (the server's equip, kept by Config and read
/// back by LoadData). Worn costumes add their stat (FunctionId = an UpgradeAttribute value)
/// to the game, more in their bonus area.
/// </summary>
public class CostumeData
{
	private List<string> m_listPossess = new List<string>();
	private Dictionary<CostumeParts, string> m_dicWear = new Dictionary<CostumeParts, string>();

	public CostumeData()
	{
	}

	/// <summary>
	/// costume: {costume_id: ...} (or [costume_id]), costumes the player owns.
	/// </summary>
	public void AddOnInventory(JSONNode json)
	{
		foreach(string id in GetIDs(json))
		{
			if(!m_listPossess.Contains(id))
				m_listPossess.Add(id);
		}
	}

	/// <summary>
	/// event_costume: {costume_id: ...} (or [costume_id]), costumes given by events.
	/// </summary>
	public void AddOnEventInventory(JSONNode json)
	{
		foreach(string id in GetIDs(json))
		{
			EventCostume.Instance.AddCostume(id);
		}
	}

	/// <summary>
	/// Reads the worn costume of each part from Config (set there from the server's equip).
	/// </summary>
	public void LoadData()
	{
		m_dicWear.Clear();
		foreach(CostumeParts part in Enum.GetValues(typeof(CostumeParts)))
		{
			string id = Config.Instance.GetCostume(part);
			if(!string.IsNullOrEmpty(id))
				m_dicWear[part] = id;
		}
	}

	/// <summary>
	/// The costume worn on the part; the part's default costume when none is.
	/// </summary>
	public CostumeWear GetWear(CostumeParts part)
	{
		if(m_dicWear.ContainsKey(part))
			return new CostumeWear(part, m_dicWear[part]);

		string id = string.Empty;
		try
		{
			CostumeStructV2 costume = JsonParse.Instance.GetCostumeV2(part, string.Empty);
			if(costume != null)
				id = costume.ID;
		}
		catch(Exception)
		{
			id = string.Empty;
		}
		return new CostumeWear(part, id);
	}

	/// <summary>
	/// The owned costumes of a part, in the table's order.
	/// </summary>
	public List<CostumeStructV2> GetPossess(CostumeParts part)
	{
		List<CostumeStructV2> list = new List<CostumeStructV2>();
		foreach(CostumeStructV2 costume in JsonParse.Instance.GetCostumeV2(part))
		{
			if(m_listPossess.Contains(costume.ID))
				list.Add(costume);
		}
		return list;
	}

	/// <summary>
	/// The sum of the worn costumes' values for that stat, with each one's bonus when the area
	/// is its bonus area.
	/// </summary>
	public int GetTotalValue(UpgradeAttribute attr, AreaItems area)
	{
		int total = 0;
		List<string> counted = new List<string>();
		foreach(CostumeParts part in Enum.GetValues(typeof(CostumeParts)))
		{
			string id = GetWear(part).ID;
			if(counted.Contains(id))
				continue;
			counted.Add(id);

			CostumeStructV2 costume = null;
			try
			{
				costume = JsonParse.Instance.GetCostumeV2(part, id);
			}
			catch(Exception)
			{
				costume = null;
			}
			if(costume == null || costume.FunctionId != (int)attr)
				continue;

			total += costume.Value;
			foreach(AreaItems bonusArea in costume.BonusArea)
			{
				if(bonusArea == area)
				{
					total += costume.BonusValue(area);
					break;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// The costume table row with this id, whatever its part; null if none.
	/// </summary>
	public static CostumeStructV2 FindCostume(string id)
	{
		foreach(CostumeParts part in Enum.GetValues(typeof(CostumeParts)))
		{
			foreach(CostumeStructV2 costume in JsonParse.Instance.GetCostumeV2(part))
			{
				if(costume.ID == id)
					return costume;
			}
		}
		return null;
	}

	private static List<string> GetIDs(JSONNode json)
	{
		List<string> ids = new List<string>();
		if(json == null)
			return ids;

		if(json is JSONArray)
		{
			for(int i = 0; i < json.Count; ++i)
			{
				ids.Add(json[i].Value);
			}
		}
		else
		{
			foreach(string key in json.Keys)
			{
				ids.Add(key);
			}
		}
		return ids;
	}
}
