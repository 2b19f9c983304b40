using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

/// <summary>
/// The mailbox's mail tab: the mails the server lists (gift.post_list of SOCIAL replies, or
/// post_data), which of them were opened (saved in a file until they are claimed), and their
/// removal once claimed. Kept across scenes.
/// </summary>
public class OperaterMailManager : MonoBehaviour
{
	private const string READ_FILE = "OperaterMail.txt";

	private static OperaterMailManager _instance = null;

	public static OperaterMailManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(OperaterMailManager)) as OperaterMailManager;
			}
			if(_instance == null)
			{
				GameObject obj = new GameObject("OperaterMailManager");
				_instance = obj.AddComponent(typeof(OperaterMailManager)) as OperaterMailManager;
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	public List<OperaterMail> m_OperaterMail = new List<OperaterMail>();

	// post_id -> expire date of the opened mails
	private Dictionary<string, DateTime> m_dicRead = null;

	void OnDestroy()
	{
		if(_instance == this)
			_instance = null;
	}

	/// <summary>
	/// The whole mail list: [{post_id, title, content, expire_date, order_id, reward_list}].
	/// Mails already opened are not new.
	/// </summary>
	public void Init(JSONNode post_list)
	{
		LoadRead();

		m_OperaterMail.Clear();
		if(post_list == null)
			return;

		for(int i = 0; i < post_list.Count; ++i)
		{
			OperaterMail mail = new OperaterMail(post_list[i]);
			if(string.IsNullOrEmpty(mail.post_id))
				continue;

			mail.isNew = !m_dicRead.ContainsKey(mail.post_id);
			m_OperaterMail.Add(mail);
		}
	}

	/// <summary>
	/// The mail was opened; remembered until its expiry.
	/// </summary>
	public void ReadMail(string post_id, DateTime expire_date)
	{
		LoadRead();

		OperaterMail mail = m_OperaterMail.Find(item => item.post_id.Equals(post_id));
		if(mail != null)
			mail.isNew = false;

		m_dicRead[post_id] = expire_date;
		SaveRead();
	}

	/// <summary>
	/// The mail was claimed: it leaves the list.
	/// </summary>
	public void DeleteMail(string post_id)
	{
		m_OperaterMail.RemoveAll(item => item.post_id.Equals(post_id));
	}

	/// <summary>
	/// The claimed mail's opened mark is no longer needed.
	/// </summary>
	public void TakeMail(string post_id)
	{
		LoadRead();
		if(m_dicRead.Remove(post_id))
			SaveRead();
	}

	private void LoadRead()
	{
		if(m_dicRead != null)
			return;

		m_dicRead = new Dictionary<string, DateTime>();
		string path = Extern.GetFilePath(READ_FILE);
		if(!Extern.GetFileExists(path))
			return;

		JSONNode json;
		try
		{
			json = JSONNode.Parse(Extern.LoadFile(path));
		}
		catch(Exception)
		{
			return;
		}

		DateTime now = Extern.GetCurTime();
		foreach(string key in json.Keys)
		{
			DateTime time;
			if(!DateTime.TryParse(json[key].Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
				continue;
			// Marks of expired mails are dropped.
			if(time < now)
				continue;
			m_dicRead[key] = time;
		}
	}

	private void SaveRead()
	{
		JSONClass json = new JSONClass();
		foreach(KeyValuePair<string, DateTime> item in m_dicRead)
		{
			json.Add(item.Key, item.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
		}
		Extern.SaveFile(Extern.GetFilePath(READ_FILE), json.ToString());
	}
}
