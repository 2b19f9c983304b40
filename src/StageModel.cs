using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The player's stage records per area: the best score and stars of each normal and master
/// stage, whether master mode is cleared, today's master challenge (stages already cleared
/// today, resets bought today) and, from AREA_INFO, each area's star total.
/// Most getters read the area chosen by SelectArea. Stage records are saved locally
/// (HashItems.STAGES / MSTAGES, one [stage, score, star] array per stage) and read back when
/// the server's hash says they are current.
/// </summary>
public class StageModel
{
	private class AreaStage
	{
		public SortedDictionary<int, StageScore> m_Normal = new SortedDictionary<int, StageScore>();
		public SortedDictionary<int, StageScore> m_Master = new SortedDictionary<int, StageScore>();
		public bool m_bMasterClear = false;
		public DateTime m_ChallengeDay;
		public List<int> m_listChallengeClear = new List<int>();
		public int m_nResetCount = 0;
	}

	private AreaItems m_CurArea = AreaItems.NONE;
	private Dictionary<AreaItems, AreaStage> m_dicArea = new Dictionary<AreaItems, AreaStage>();
	private Dictionary<AreaItems, int> m_dicAreaStar = new Dictionary<AreaItems, int>();

	public StageModel()
	{
		JSONNode saved = LocalData.Instance.Load(AreaItems.None, HashItems.AREAS);
		if(saved != null && saved.Count > 0)
			ReadAreaInfo(saved);
	}

	/// <summary>
	/// Chooses the area the getters read; its saved records are loaded if not yet in memory.
	/// </summary>
	public void SelectArea(AreaItems area)
	{
		m_CurArea = area;
		GetArea(area);
	}

	/// <summary>
	/// Forgets the chosen area's records (the account changed).
	/// </summary>
	public void Clear()
	{
		m_dicArea[m_CurArea] = new AreaStage();
		m_dicAreaStar.Remove(m_CurArea);
	}

	/// <summary>
	/// AREA_INFO areas: [{area, star}] or AREA_BUY area: {area, star}.
	/// </summary>
	public void SetAreaInfo(JSONNode json)
	{
		if(json == null)
			return;

		ReadAreaInfo(json);

		JSONArray arr = new JSONArray();
		foreach(KeyValuePair<AreaItems, int> item in m_dicAreaStar)
		{
			JSONClass node = new JSONClass();
			node.Add("area", item.Key.ToString());
			node.Add("star", item.Value.ToString());
			arr.Add(node);
		}
		// A common table (area None), saved with the server's current hash.
		LocalData.Instance.Save(AreaItems.None, HashItems.AREAS, arr);
	}

	private void ReadAreaInfo(JSONNode json)
	{
		if(json is JSONClass)
		{
			ReadOneArea(json);
			return;
		}

		for(int i = 0; i < json.Count; ++i)
		{
			ReadOneArea(json[i]);
		}
	}

	private void ReadOneArea(JSONNode json)
	{
		string id = json["area"].Value;
		if(string.IsNullOrEmpty(id) || !Enum.IsDefined(typeof(AreaItems), id))
			return;

		AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), id);
		m_dicAreaStar[area] = json["star"].AsInt;
	}

	/// <summary>
	/// STAGE_INFO stage or NORMAL_STAGE_CLEAR best: [{stage, score, star}]. STAGE_INFO sends the
	/// whole list, a clear only the stage played.
	/// </summary>
	public void NormalStageUpdate(JSONNode json, Cmds cmd)
	{
		AreaStage data = GetArea(m_CurArea);
		if(cmd == Cmds.STAGE_INFO)
			data.m_Normal.Clear();

		for(int i = 0; i < json.Count; ++i)
		{
			StageScore score = new StageScore(json[i]);
			if(score.STAGE > 0)
				data.m_Normal[score.STAGE] = score;
		}

		m_dicAreaStar[m_CurArea] = SumStar(data.m_Normal);
		LocalData.Instance.Save(m_CurArea, HashItems.STAGES, ToCache(data.m_Normal));
	}

	/// <summary>
	/// STAGE_INFO mstages or MASTER_STAGE_CLEAR best: [{stage, score, star}].
	/// </summary>
	public void MasterStageUpdate(JSONNode json)
	{
		AreaStage data = GetArea(m_CurArea);
		for(int i = 0; i < json.Count; ++i)
		{
			StageScore score = new StageScore(json[i]);
			if(score.STAGE > 0)
				data.m_Master[score.STAGE] = score;
		}

		// Only starred master stages are cached: their count tells a cleared master mode.
		SortedDictionary<int, StageScore> cleared = new SortedDictionary<int, StageScore>();
		foreach(StageScore score in data.m_Master.Values)
		{
			if(score.STAR > 0)
				cleared[score.STAGE] = score;
		}
		LocalData.Instance.Save(m_CurArea, HashItems.MSTAGES, ToCache(cleared));
	}

	public void SetMasterClear(int clear)
	{
		GetArea(m_CurArea).m_bMasterClear = clear != 0;
	}

	public bool GetMasterClear(AreaItems area)
	{
		return GetArea(area).m_bMasterClear;
	}

	/// <summary>
	/// master_challenge: {clear_stage: [master stages cleared today], reset_count}, for the day today.
	/// </summary>
	public void SetMasterChallenge(DateTime today, JSONNode json)
	{
		AreaStage data = GetArea(m_CurArea);
		data.m_ChallengeDay = today.Date;
		data.m_listChallengeClear.Clear();
		for(int i = 0; i < json["clear_stage"].Count; ++i)
		{
			data.m_listChallengeClear.Add(json["clear_stage"][i].AsInt);
		}
		data.m_nResetCount = json["reset_count"].AsInt;
	}

	/// <summary>
	/// A master stage was cleared in today's challenge.
	/// </summary>
	public void SetClearMasterChallengeStage(int stage)
	{
		AreaStage data = GetArea(m_CurArea);
		if(data.m_ChallengeDay != Extern.GetCurTime().Date)
		{
			data.m_ChallengeDay = Extern.GetCurTime().Date;
			data.m_listChallengeClear.Clear();
		}
		if(!data.m_listChallengeClear.Contains(stage))
			data.m_listChallengeClear.Add(stage);
	}

	/// <summary>
	/// How many times today's challenge was reset (the next reset's price step).
	/// </summary>
	public int ResetCount
	{
		get
		{
			AreaStage data = GetArea(m_CurArea);
			if(data.m_ChallengeDay != Extern.GetCurTime().Date)
				return 0;
			return data.m_nResetCount;
		}
	}

	public StageScore GetNormalStage(int stage)
	{
		return GetNoramlStage(stage, m_CurArea);
	}

	public StageScore GetNoramlStage(int stage, AreaItems area)
	{
		AreaStage data = GetArea(area);
		if(data.m_Normal.ContainsKey(stage))
			return data.m_Normal[stage];
		return new StageScore(stage);
	}

	public StageScore GetMasterStage(int stage)
	{
		AreaStage data = GetArea(m_CurArea);
		if(data.m_Master.ContainsKey(stage))
			return data.m_Master[stage];
		return new StageScore(stage);
	}

	/// <summary>
	/// The normal stage the player may play up to: the one after the last cleared (starred) stage,
	/// at most the area's last stage.
	/// </summary>
	public int GetNormalTryStage()
	{
		AreaStage data = GetArea(m_CurArea);
		int stage = 1;
		while(data.m_Normal.ContainsKey(stage) && data.m_Normal[stage].STAR > 0)
		{
			stage++;
		}

		int count = NormalStageCount(m_CurArea);
		if(count > 0 && stage > count)
			stage = count;
		return stage;
	}

	/// <summary>
	/// The stage the area has reached (the one being tried); items open up to it.
	/// </summary>
	public int GetClearStage()
	{
		return GetNormalTryStage();
	}

	/// <summary>
	/// Every master stage of the area and whether it can be played now. Before master mode is
	/// cleared only the first stage without stars is open; after, each stage not yet cleared in
	/// today's challenge.
	/// </summary>
	public Dictionary<int, bool> GetMasterTryStage()
	{
		AreaStage data = GetArea(m_CurArea);
		Dictionary<int, bool> result = new Dictionary<int, bool>();

		int count = 0;
		try
		{
			count = JsonParse.Instance.GetMasterStageCount(m_CurArea);
		}
		catch(Exception)
		{
			count = 0;
		}

		if(!data.m_bMasterClear)
		{
			bool found = false;
			for(int stage = 1; stage <= count; ++stage)
			{
				bool cleared = data.m_Master.ContainsKey(stage) && data.m_Master[stage].STAR > 0;
				bool now = !found && !cleared;
				if(now)
					found = true;
				result[stage] = now;
			}
			return result;
		}

		bool today = data.m_ChallengeDay == Extern.GetCurTime().Date;
		for(int stage = 1; stage <= count; ++stage)
		{
			result[stage] = !(today && data.m_listChallengeClear.Contains(stage));
		}
		return result;
	}

	/// <summary>
	/// The area's normal-stage star total: from its records when loaded, else AREA_INFO's count.
	/// </summary>
	public int GetAreaStars(AreaItems area)
	{
		if(m_dicArea.ContainsKey(area) && m_dicArea[area].m_Normal.Count > 0)
			return SumStar(m_dicArea[area].m_Normal);
		if(m_dicAreaStar.ContainsKey(area))
			return m_dicAreaStar[area];
		return 0;
	}

	private AreaStage GetArea(AreaItems area)
	{
		if(m_dicArea.ContainsKey(area))
			return m_dicArea[area];

		AreaStage data = new AreaStage();
		m_dicArea[area] = data;

		JSONNode normal = LocalData.Instance.Load(area, HashItems.STAGES);
		if(normal != null)
		{
			for(int i = 0; i < normal.Count; ++i)
			{
				StageScore score = new StageScore(normal[i]);
				if(score.STAGE > 0)
					data.m_Normal[score.STAGE] = score;
			}
		}

		JSONNode master = LocalData.Instance.Load(area, HashItems.MSTAGES);
		if(master != null)
		{
			for(int i = 0; i < master.Count; ++i)
			{
				StageScore score = new StageScore(master[i]);
				if(score.STAGE > 0)
					data.m_Master[score.STAGE] = score;
			}
		}
		return data;
	}

	private static int SumStar(SortedDictionary<int, StageScore> stages)
	{
		int star = 0;
		foreach(StageScore score in stages.Values)
		{
			star += score.STAR;
		}
		return star;
	}

	private static JSONNode ToCache(SortedDictionary<int, StageScore> stages)
	{
		JSONArray arr = new JSONArray();
		foreach(StageScore score in stages.Values)
		{
			arr.Add(score.ToCache());
		}
		return arr;
	}

	private static int NormalStageCount(AreaItems area)
	{
		try
		{
			return JsonParse.Instance.GetNormalStageCount(area);
		}
		catch(Exception)
		{
			return 0;
		}
	}
}
