using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The event costumes the player holds (from the server's event_costume), by body part.
/// Kept across scenes.
/// </summary>
public class EventCostume : MonoBehaviour
{
	private static EventCostume _instance = null;

	public static EventCostume Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(EventCostume)) as EventCostume;
			}
			if(_instance == null)
			{
				GameObject obj = new GameObject("EventCostume");
				_instance = obj.AddComponent(typeof(EventCostume)) as EventCostume;
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	private List<EventCostumeData> m_listCostume = new List<EventCostumeData>();

	void OnDestroy()
	{
		if(_instance == this)
			_instance = null;
	}

	/// <summary>
	/// Adds an event costume (once); the part comes from the costume table.
	/// </summary>
	public void AddCostume(string costumeID)
	{
		if(string.IsNullOrEmpty(costumeID) || m_listCostume.Exists(item => item.CostumeID == costumeID))
			return;

		CostumeStructV2 costume = CostumeData.FindCostume(costumeID);
		if(costume == null)
			return;

		m_listCostume.Add(new EventCostumeData(costumeID, costume.Parts));
	}

	public List<EventCostumeData> GetEventCostumeData(CostumeParts part)
	{
		return m_listCostume.FindAll(item => item.Parts == part);
	}
}
