using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The surprise in-game events now running (from ingame_event_status in any server reply);
/// their ids go with the packets that earn rewards (ingame_evt_code). Kept across scenes.
/// </summary>
public class InGameEvent : MonoBehaviour
{
	private static InGameEvent _instance = null;

	public static InGameEvent Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(InGameEvent)) as InGameEvent;
			}
			if(_instance == null)
			{
				GameObject obj = new GameObject("InGameEvent");
				_instance = obj.AddComponent(typeof(InGameEvent)) as InGameEvent;
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	private List<string> m_listEventID = new List<string>();

	void OnDestroy()
	{
		if(_instance == this)
			_instance = null;
	}

	public void Clear()
	{
		m_listEventID.Clear();
	}

	/// <summary>
	/// ingame_event_status: {event id: {status}}, the events' states; status 0 means ended
	/// (an event without status is running).
	/// </summary>
	public void UpdataData(JSONNode json)
	{
		foreach(string id in json.Keys)
		{
			bool running = json[id]["status"] == null || json[id]["status"].AsInt != 0;
			if(running)
			{
				if(!m_listEventID.Contains(id))
					m_listEventID.Add(id);
			}
			else
			{
				m_listEventID.Remove(id);
			}
		}
	}

	/// <summary>
	/// The running events' ids joined by '|' ("" when none).
	/// </summary>
	public string GetIDs()
	{
		return string.Join("|", m_listEventID.ToArray());
	}
}
