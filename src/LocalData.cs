using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The server data kept on the device and the hashes that tell whether it is still current.
/// USER_INFO gives the server's hashes (SetServerHashs); a packet is skipped when the saved hash
/// equals the server's (CompareHash). A hash is saved only together with the data it guards:
/// the model that stores a received table calls Save(area, item, data) (a common table with the
/// area NONE, which means "Common"), which takes the server's current hash.
/// Files: data-Common.dat {"hash":{USER,AREAS,QUEST}} and data-&lt;area&gt;.dat
/// {"hash":{ITEMS,STAGES,MSTAGES},"data":{ITEMS,STAGES,MSTAGES},"master_date":"..."}.
/// USER_INFO's output.hash is an array of {"area": "Common" or an area name, "&lt;HashItems&gt;": hash, ...}.
/// Persistent until GoTitleScene.
/// </summary>
public class LocalData : MonoBehaviour
{
	private static LocalData _instance = null;
	public static LocalData Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(LocalData)) as LocalData;
				if (!_instance)
				{
					GameObject obj = new GameObject("LocalData");
					_instance = obj.AddComponent(typeof(LocalData)) as LocalData;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	private const string COMMON = "Common";

	// "Common" or an area name -> HashItems name -> the server's hash
	private Dictionary<string, Dictionary<string, string>> m_ServerHash = new Dictionary<string, Dictionary<string, string>>();
	// "Common" or an area name -> the file's content
	private Dictionary<string, JSONNode> m_Local = new Dictionary<string, JSONNode>();

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	//-----------------------------------------------
	// 서버 해시
	//-----------------------------------------------
	public void SetServerHashs(JSONNode hashs)
	{
		m_ServerHash.Clear();
		if (hashs == null)
			return;

		// The object form {"Common": {...}, "A_0003": {...}} is read as well.
		if (hashs is JSONClass)
		{
			foreach (string owner in hashs.Keys)
				SetServerHash(owner, hashs[owner]);
			return;
		}

		foreach (JSONNode entry in hashs.Children)
			SetServerHash(entry["area"].Value, entry);
	}

	private void SetServerHash(string owner, JSONNode entry)
	{
		if (owner.Length == 0)
			return;

		Dictionary<string, string> items = new Dictionary<string, string>();
		foreach (string key in entry.Keys)
		{
			if (key.Equals("area"))
				continue;
			items[key] = entry[key].Value;
		}
		m_ServerHash[owner] = items;
	}

	private string GetServerHash(string owner, HashItems item)
	{
		Dictionary<string, string> items;
		string hash;
		if (m_ServerHash.TryGetValue(owner, out items) && items.TryGetValue(item.ToString(), out hash))
			return hash;
		return string.Empty;
	}

	//-----------------------------------------------
	// 해시 비교: true when the saved hash equals the server's (an unknown or empty hash never does)
	//-----------------------------------------------
	public bool CompareHash(HashItems item)
	{
		return Compare(COMMON, item);
	}

	public bool CompareHash(AreaItems area, HashItems item)
	{
		return Compare(Owner(area), item);
	}

	private bool Compare(string owner, HashItems item)
	{
		string server = GetServerHash(owner, item);
		if (server.Length == 0)
			return false;

		return server.Equals(GetLocal(owner)["hash"][item.ToString()].Value);
	}

	/// <summary>
	/// Forgets the saved common hash, so the next compare asks the server again.
	/// </summary>
	public void SetDefaultHash(HashItems item)
	{
		JSONNode local = GetLocal(COMMON);
		local["hash"].Remove(item.ToString());
		SaveLocal(COMMON);
	}

	//-----------------------------------------------
	// 지역 데이터
	//-----------------------------------------------
	/// <summary>
	/// An area table (ITEMS, STAGES, MSTAGES) was received: the data is saved with the server's
	/// hash for it.
	/// </summary>
	public void Save(AreaItems area, HashItems item, JSONNode data)
	{
		string owner = Owner(area);
		JSONNode local = GetLocal(owner);
		local["data"][item.ToString()] = data ?? new JSONArray();
		local["hash"][item.ToString()] = GetServerHash(owner, item);
		SaveLocal(owner);
	}

	/// <summary>
	/// The saved data (an empty array when none was saved).
	/// </summary>
	public JSONNode Load(AreaItems area, HashItems item)
	{
		JSONNode data = GetLocal(Owner(area))["data"][item.ToString()];
		if (data == null)
			return new JSONArray();
		return data;
	}

	public JSONNode GetData(AreaItems area, HashItems item)
	{
		return Load(area, item);
	}

	//-----------------------------------------------
	// 마스터 모드 플레이 날짜
	//-----------------------------------------------
	public void SetMasterModePlayDate(AreaItems area, string date)
	{
		string owner = Owner(area);
		GetLocal(owner)["master_date"] = date ?? string.Empty;
		SaveLocal(owner);
	}

	// Whether the saved play date is the day given ("yyyy-MM-dd"; the server's date may carry a time).
	public bool CompareMasterModeDate(AreaItems area, string today)
	{
		string saved = GetLocal(Owner(area))["master_date"].Value;
		DateTime savedDate;
		DateTime todayDate;
		if (!DateTime.TryParse(saved, out savedDate) || !DateTime.TryParse(today, out todayDate))
			return false;

		return savedDate.Date == todayDate.Date;
	}

	//-----------------------------------------------
	// 파일
	//-----------------------------------------------
	// The area 0 (NONE, None, CNT) is the common data.
	private static string Owner(AreaItems area)
	{
		return (int)area == 0 ? COMMON : area.ToString();
	}

	private string GetPath(string owner)
	{
		return Extern.GetFilePath("data-" + owner + ".dat");
	}

	private JSONNode GetLocal(string owner)
	{
		JSONNode local;
		if (m_Local.TryGetValue(owner, out local))
			return local;

		local = null;
		string path = GetPath(owner);
		if (Extern.GetFileExists(path))
		{
			try
			{
				local = JSONNode.Parse(Extern.LoadFile(path));
			}
			catch (Exception)
			{
				local = null;
			}
		}

		if (local == null || !(local is JSONClass))
			local = new JSONClass();
		if (!(local["hash"] is JSONClass))
			local["hash"] = new JSONClass();
		if (!(local["data"] is JSONClass))
			local["data"] = new JSONClass();

		m_Local[owner] = local;
		return local;
	}

	private void SaveLocal(string owner)
	{
		Extern.SaveFile(GetPath(owner), GetLocal(owner).ToString());
	}
}
