using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The mailbox's message tab: story messages (local mails) that guests send after stage clears,
/// newest first, with their read mark, saved in a file. Posted mails (POST_MAIL's post_data) go
/// to the mail tab (OperaterMailManager).
/// </summary>
public class MailManager
{
	private const string MAIL_FILE = "LocalMail.txt";

	private List<MailData> m_listLocalMail = new List<MailData>();

	public MailManager()
	{
		Load();
	}

	public List<MailData> GetLocalMailList()
	{
		return m_listLocalMail;
	}

	/// <summary>
	/// A guest sent this message (each message arrives once).
	/// </summary>
	public void NewLocalMail(LocalMailID id)
	{
		if(m_listLocalMail.Exists(item => item.ID == id))
			return;

		m_listLocalMail.Insert(0, new MailData(id, false));
		Save();
	}

	/// <summary>
	/// The message was opened.
	/// </summary>
	public void ReadLocalMail(LocalMailID id)
	{
		MailData mail = m_listLocalMail.Find(item => item.ID == id);
		if(mail == null || mail.IsChecked)
			return;

		mail.IsChecked = true;
		Save();
	}

	/// <summary>
	/// post_data: the posted mail list, shown in the mail tab.
	/// </summary>
	public void PushPostMail(JSONNode post_data)
	{
		OperaterMailManager.Instance.Init(post_data);
	}

	private void Load()
	{
		string path = Extern.GetFilePath(MAIL_FILE);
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

		for(int i = 0; i < json.Count; ++i)
		{
			string id = json[i]["id"].Value;
			if(string.IsNullOrEmpty(id) || !Enum.IsDefined(typeof(LocalMailID), id))
				continue;

			try
			{
				m_listLocalMail.Add(new MailData((LocalMailID)Enum.Parse(typeof(LocalMailID), id), json[i]["checked"].AsBool));
			}
			catch(Exception)
			{
				// A message no longer in the mail table is dropped.
			}
		}
	}

	private void Save()
	{
		JSONArray json = new JSONArray();
		foreach(MailData mail in m_listLocalMail)
		{
			JSONClass node = new JSONClass();
			node.Add("id", mail.ID.ToString());
			node.Add("checked", mail.IsChecked ? "true" : "false");
			json.Add(node);
		}
		Extern.SaveFile(Extern.GetFilePath(MAIL_FILE), json.ToString());
	}
}
