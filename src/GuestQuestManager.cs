using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Guest quests: each guest's trigger count (visits, upgrades ... that bring the guest's quest
/// once the count reaches the table's maximum) and each quest's progress and status.
/// Counts gained in play wait here until they are sent (GetTriggerString / GetQuestString);
/// the server's answer (trigger[], quest[]) then sets the counts. The state is saved locally
/// (HashItems.QUEST) and read back at start when the server's hash says it is current.
/// </summary>
public class GuestQuestManager
{
	private Dictionary<GuestItems, int> m_dicTrigger = new Dictionary<GuestItems, int>();
	private Dictionary<GuestItems, int> m_dicSendTrigger = new Dictionary<GuestItems, int>();
	private Dictionary<GuestQuestItems, int> m_dicSendQuest = new Dictionary<GuestQuestItems, int>();

	public GuestQuestManager()
	{
		Init();

		JSONNode saved = LocalData.Instance.Load(AreaItems.None, HashItems.QUEST);
		if(saved != null && saved.Count > 0)
		{
			InitTriggerCount(saved["trigger"], false);
			InitQuestCount(saved["quest"], false);
		}
	}

	/// <summary>
	/// Every quest back to no quest and every count to 0.
	/// </summary>
	public void Init()
	{
		m_dicTrigger.Clear();
		m_dicSendTrigger.Clear();
		m_dicSendQuest.Clear();

		foreach(GuestQuestItems id in Enum.GetValues(typeof(GuestQuestItems)))
		{
			GuestQuestStruct quest = FindQuest(id);
			if(quest == null)
				continue;

			quest.Count = 0;
			quest.Status = GuestQuestStatus.NoQuest;
		}
	}

	/// <summary>
	/// QUEST trigger: [{id: guest, count}], the whole list. bClear drops the counts not yet sent.
	/// </summary>
	public void InitTriggerCount(JSONNode json, bool bClear)
	{
		m_dicTrigger.Clear();
		if(bClear)
			m_dicSendTrigger.Clear();
		SetTriggerCount(json);
	}

	/// <summary>
	/// QUEST quest: [{id: quest, count, status}], the whole list. bClear drops the counts not yet sent.
	/// </summary>
	public void InitQuestCount(JSONNode json, bool bClear)
	{
		if(bClear)
			m_dicSendQuest.Clear();
		SetQuestCount(json);
	}

	/// <summary>
	/// trigger: [{id: guest, count}], the guests whose count changed.
	/// </summary>
	public void SetTriggerCount(JSONNode json)
	{
		if(json == null)
			return;

		for(int i = 0; i < json.Count; ++i)
		{
			string id = json[i]["id"].Value;
			if(string.IsNullOrEmpty(id) || !Enum.IsDefined(typeof(GuestItems), id))
				continue;

			GuestItems guest = (GuestItems)Enum.Parse(typeof(GuestItems), id);
			m_dicTrigger[guest] = json[i]["count"].AsInt;
		}
	}

	/// <summary>
	/// quest: [{id: quest, count, status: GuestQuestStatus name or value}], the quests that
	/// changed or were given (a given quest without status is in progress).
	/// </summary>
	public void SetQuestCount(JSONNode json)
	{
		if(json == null)
			return;

		for(int i = 0; i < json.Count; ++i)
		{
			string id = json[i]["id"].Value;
			if(string.IsNullOrEmpty(id) || !Enum.IsDefined(typeof(GuestQuestItems), id))
				continue;

			GuestQuestStruct quest = FindQuest((GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), id));
			if(quest == null)
				continue;

			quest.Count = json[i]["count"].AsInt;
			quest.Status = ParseStatus(json[i]["status"].Value, quest);
		}
	}

	/// <summary>
	/// Saves the current state as the one matching the server's quest hash.
	/// </summary>
	public void UpdateQuestHash()
	{
		JSONClass json = new JSONClass();

		JSONArray trigger = new JSONArray();
		foreach(KeyValuePair<GuestItems, int> item in m_dicTrigger)
		{
			trigger.Add(MakeCount(item.Key.ToString(), item.Value));
		}
		json.Add("trigger", trigger);

		JSONArray quest = new JSONArray();
		foreach(GuestQuestItems id in Enum.GetValues(typeof(GuestQuestItems)))
		{
			GuestQuestStruct data = FindQuest(id);
			if(data == null || data.Status == GuestQuestStatus.NoQuest)
				continue;

			JSONClass node = MakeCount(id.ToString(), data.Count);
			node.Add("status", data.Status.ToString());
			quest.Add(node);
		}
		json.Add("quest", quest);

		// A common table (area None), saved with the server's current hash.
		LocalData.Instance.Save(AreaItems.None, HashItems.QUEST, json);
	}

	/// <summary>
	/// Something a guest's trigger counts happened (cnt times). Only guests that bring quests count.
	/// </summary>
	public void AddTrigger(GuestItems guest, int cnt)
	{
		if(cnt <= 0 || JsonParse.Instance.GuestQuestTriggerMaxCount(guest) <= 0)
			return;

		if(!m_dicTrigger.ContainsKey(guest))
			m_dicTrigger[guest] = 0;
		m_dicTrigger[guest] += cnt;

		if(!m_dicSendTrigger.ContainsKey(guest))
			m_dicSendTrigger[guest] = 0;
		m_dicSendTrigger[guest] += cnt;
	}

	/// <summary>
	/// Progress on a quest in progress (cnt steps); it completes at its MaxCount.
	/// </summary>
	public void AddQuest(GuestQuestItems id, int cnt)
	{
		GuestQuestStruct quest = FindQuest(id);
		if(quest == null || cnt <= 0 || quest.Status != GuestQuestStatus.NotEnought)
			return;

		quest.Count = Math.Min(quest.Count + cnt, quest.MaxCount);
		if(quest.Count >= quest.MaxCount)
			quest.Status = GuestQuestStatus.Complete;

		if(!m_dicSendQuest.ContainsKey(id))
			m_dicSendQuest[id] = 0;
		m_dicSendQuest[id] += cnt;
	}

	/// <summary>
	/// The trigger counts gained since the last send, as the QUEST_TRIGGER "trigger" value:
	/// a JSON array [{id, count}], or "" when there is none. Taking it clears them.
	/// </summary>
	public string GetTriggerString()
	{
		if(m_dicSendTrigger.Count == 0)
			return string.Empty;

		JSONArray arr = new JSONArray();
		foreach(KeyValuePair<GuestItems, int> item in m_dicSendTrigger)
		{
			arr.Add(MakeCount(item.Key.ToString(), item.Value));
		}
		m_dicSendTrigger.Clear();
		return arr.ToString();
	}

	/// <summary>
	/// The quest progress gained since the last send, as the QUEST_UPDATE "quest" value:
	/// a JSON array [{id, count}], or "" when there is none. Taking it clears it.
	/// </summary>
	public string GetQuestString()
	{
		if(m_dicSendQuest.Count == 0)
			return string.Empty;

		JSONArray arr = new JSONArray();
		foreach(KeyValuePair<GuestQuestItems, int> item in m_dicSendQuest)
		{
			arr.Add(MakeCount(item.Key.ToString(), item.Value));
		}
		m_dicSendQuest.Clear();
		return arr.ToString();
	}

	public GuestQuestStruct GetQuest(GuestQuestItems id)
	{
		return FindQuest(id);
	}

	/// <summary>
	/// The guest's current quest (in progress or complete), or null.
	/// </summary>
	public GuestQuestStruct GetQuestStruct(GuestItems guest)
	{
		List<GuestQuestItems> list = JsonParse.Instance.GetTriggerQuest(guest);
		for(int i = 0; i < list.Count; ++i)
		{
			GuestQuestStruct quest = FindQuest(list[i]);
			if(quest != null && quest.Status != GuestQuestStatus.NoQuest)
				return quest;
		}
		return null;
	}

	public List<GuestQuestStruct> GetQuests(GuestQuestStatus status)
	{
		List<GuestQuestStruct> list = new List<GuestQuestStruct>();
		foreach(GuestQuestItems id in Enum.GetValues(typeof(GuestQuestItems)))
		{
			GuestQuestStruct quest = FindQuest(id);
			if(quest != null && quest.Status == status && !list.Contains(quest))
				list.Add(quest);
		}
		return list;
	}

	private GuestQuestStruct FindQuest(GuestQuestItems id)
	{
		try
		{
			return JsonParse.Instance.GetGuestQuest(id);
		}
		catch(Exception)
		{
			return null;
		}
	}

	private static GuestQuestStatus ParseStatus(string value, GuestQuestStruct quest)
	{
		int n;
		if(int.TryParse(value, out n))
			return (GuestQuestStatus)n;
		if(!string.IsNullOrEmpty(value) && Enum.IsDefined(typeof(GuestQuestStatus), value))
			return (GuestQuestStatus)Enum.Parse(typeof(GuestQuestStatus), value);
		return quest.Count >= quest.MaxCount ? GuestQuestStatus.Complete : GuestQuestStatus.NotEnought;
	}

	private static JSONClass MakeCount(string id, int count)
	{
		JSONClass node = new JSONClass();
		node.Add("id", id);
		node.Add("count", count.ToString());
		return node;
	}
}
