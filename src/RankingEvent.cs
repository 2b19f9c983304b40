using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

/// <summary>
/// The ranking event ("world chef") season: the event data from the notice server (code, times,
/// open areas, stage rules, rewards; NoticeManager.RankingEventData, read again whenever the
/// notice is fetched again) and the player's state from the game server's ranking replies
/// (registration, scores, leaderboards, champions, medal missions).
/// Kept across scenes; Extern.GoTitleScene destroys it by name and the title fetches it again.
/// </summary>
public class RankingEvent : MonoBehaviour
{
	private static RankingEvent _instance = null;

	public static RankingEvent Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(RankingEvent)) as RankingEvent;
			}
			if(_instance == null)
			{
				GameObject obj = new GameObject("RankingEvent");
				_instance = obj.AddComponent(typeof(RankingEvent)) as RankingEvent;
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		if(_instance == this)
			_instance = null;
	}

	// ---------------------------------------------------------------- event data (notice server)
	private JSONNode m_EventData = null;
	private string m_strEventCode = string.Empty;
	private DateTime m_StartTime;
	private DateTime m_FinishTime;
	private DateTime m_RewardTime;
	private List<AreaItems> m_listOpenArea = new List<AreaItems>();
	private Dictionary<int, RankingStageInfo> m_dicStage = new Dictionary<int, RankingStageInfo>();
	private Dictionary<AreaItems, Dictionary<int, RankingStageInfo>> m_dicAreaStage = new Dictionary<AreaItems, Dictionary<int, RankingStageInfo>>();
	private Dictionary<AreaItems, List<RankingRewardItem>> m_dicAreaClearReward = new Dictionary<AreaItems, List<RankingRewardItem>>();
	private List<RankingReward> m_listRankReward = new List<RankingReward>();
	private RankingReward m_OtherReward = null;
	private Dictionary<AreaItems, List<RankingReward>> m_dicScoreReward = new Dictionary<AreaItems, List<RankingReward>>();
	private Dictionary<AreaItems, RankingReward> m_dicScoreOtherReward = new Dictionary<AreaItems, RankingReward>();

	// ---------------------------------------------------------------- player state (game server)
	public bool m_bRegistered = false;
	// The game server's ranking_stage of this event has been read (so m_bRegistered is known).
	private bool m_bUserInfoLoaded = false;
	public string m_strNickName = string.Empty;
	public int m_nPhotoIndex = 0;
	private bool m_bMedalRewardComplete = false;
	private Dictionary<AreaItems, RankingUserInfoArea> m_dicUserInfoArea = new Dictionary<AreaItems, RankingUserInfoArea>();
	private Dictionary<AreaItems, int> m_dicClearStage = new Dictionary<AreaItems, int>();
	private Dictionary<AreaItems, int> m_dicBestTotalScore = new Dictionary<AreaItems, int>();
	private Dictionary<AreaItems, List<RankingWinnerHistory>> m_dicWinnerHistory = new Dictionary<AreaItems, List<RankingWinnerHistory>>();

	public List<RankingLeaderBoardInfo> m_listLeaderBoardInfo = new List<RankingLeaderBoardInfo>();
	public RankingLeaderBoardInfo m_myLeaderBoardInfo = null;
	private Dictionary<AreaItems, List<RankingLeaderBoardInfo>> m_dicScoreLeaderBoardInfo = new Dictionary<AreaItems, List<RankingLeaderBoardInfo>>();
	private Dictionary<AreaItems, RankingLeaderBoardInfo> m_dicMyScoreLeaderBoardInfo = new Dictionary<AreaItems, RankingLeaderBoardInfo>();

	public List<int> m_listMedalMissionStepInfo = new List<int>();
	public List<int> m_listNowMedalMissionStepInfo = new List<int>();

	// ---------------------------------------------------------------- UI state
	public AreaItems m_nowSelectAreaItem = AreaItems.NONE;
	public float m_fLeaderBoardRefreshTime = 0.0f;

	public string EventCode
	{
		get { CheckEventInfo(); return m_strEventCode; }
	}

	public DateTime FinshTime
	{
		get { CheckEventInfo(); return m_FinishTime; }
	}

	public DateTime RewardTime
	{
		get { CheckEventInfo(); return m_RewardTime; }
	}

	public List<AreaItems> OpenAreaID
	{
		get { CheckEventInfo(); return m_listOpenArea; }
	}

	/// <summary>
	/// NONE without an event; LOCK before it starts; PLAY until FinshTime; REWARD until RewardTime;
	/// NONE after that.
	/// </summary>
	public RankingRunningState State
	{
		get
		{
			CheckEventInfo();
			if(string.IsNullOrEmpty(m_strEventCode))
				return RankingRunningState.NONE;

			DateTime now = Extern.GetCurTime();
			if(now < m_StartTime)
				return RankingRunningState.LOCK;
			if(now < m_FinishTime)
				return RankingRunningState.PLAY;
			if(now < m_RewardTime)
				return RankingRunningState.REWARD;
			return RankingRunningState.NONE;
		}
	}

	/// <summary>
	/// Takes the notice's ranking event data when it is not the one already read.
	/// </summary>
	private void CheckEventInfo()
	{
		JSONNode data = NoticeManager.Instance.RankingEventData;
		if(ReferenceEquals(data, m_EventData))
			return;
		if(data == null && m_EventData == null)
			return;

		// A missing node (no event in the notice) is kept as null.
		m_EventData = data == null ? null : data;
		SetEventInfo(m_EventData == null ? new JSONClass() : data);
	}

	/// <summary>
	/// The event data, as the notice server gives it under "RankingEvent":
	/// {event_code, start_time, finish_time, reward_time, open_area:[area],
	///  stage:{"1":{accept_miss, goal_score:[5], play_time, referee_name}} (or stage:{area:{"1":{...}}}),
	///  area_clear_reward:{area:[{type,value}]}, rank_reward:[{rank, reward:[{type,value}]}], other_reward:{rank, reward},
	///  score_reward:{area:[{rank, reward}]}, score_other_reward:{area:{rank, reward}}}.
	/// An empty node clears the event (no event running). Another event code than the one read
	/// before drops the player state of the old event.
	/// </summary>
	private void SetEventInfo(JSONNode json)
	{
		string code = json["event_code"].Value;
		if(m_strEventCode.Length > 0 && code != m_strEventCode)
		{
			ClearUserInfo();
		}

		m_strEventCode = code;
		m_StartTime = ParseTime(json["start_time"].Value);
		m_FinishTime = ParseTime(json["finish_time"].Value);
		m_RewardTime = ParseTime(json["reward_time"].Value);

		m_listOpenArea.Clear();
		for(int i = 0; i < json["open_area"].Count; ++i)
		{
			AreaItems area;
			if(TryArea(json["open_area"][i].Value, out area))
				m_listOpenArea.Add(area);
		}

		m_dicStage.Clear();
		m_dicAreaStage.Clear();
		foreach(string key in json["stage"].Keys)
		{
			int stage;
			AreaItems area;
			if(int.TryParse(key, out stage))
			{
				m_dicStage[stage] = new RankingStageInfo(stage, json["stage"][key]);
			}
			else if(TryArea(key, out area))
			{
				m_dicAreaStage[area] = new Dictionary<int, RankingStageInfo>();
				foreach(string stageKey in json["stage"][key].Keys)
				{
					if(int.TryParse(stageKey, out stage))
						m_dicAreaStage[area][stage] = new RankingStageInfo(stage, json["stage"][key][stageKey]);
				}
			}
		}

		m_dicAreaClearReward.Clear();
		foreach(string key in json["area_clear_reward"].Keys)
		{
			AreaItems area;
			if(!TryArea(key, out area))
				continue;

			List<RankingRewardItem> list = new List<RankingRewardItem>();
			for(int i = 0; i < json["area_clear_reward"][key].Count; ++i)
			{
				list.Add(new RankingRewardItem(json["area_clear_reward"][key][i]));
			}
			m_dicAreaClearReward[area] = list;
		}

		m_listRankReward = ParseRewardList(json["rank_reward"]);
		m_OtherReward = json["other_reward"] is JSONClass ? new RankingReward(json["other_reward"]) : null;

		m_dicScoreReward.Clear();
		foreach(string key in json["score_reward"].Keys)
		{
			AreaItems area;
			if(TryArea(key, out area))
				m_dicScoreReward[area] = ParseRewardList(json["score_reward"][key]);
		}

		m_dicScoreOtherReward.Clear();
		foreach(string key in json["score_other_reward"].Keys)
		{
			AreaItems area;
			if(TryArea(key, out area) && json["score_other_reward"][key] is JSONClass)
				m_dicScoreOtherReward[area] = new RankingReward(json["score_other_reward"][key]);
		}
	}

	private void ClearUserInfo()
	{
		m_bRegistered = false;
		m_bUserInfoLoaded = false;
		m_strNickName = string.Empty;
		m_nPhotoIndex = 0;
		m_bMedalRewardComplete = false;
		m_dicUserInfoArea.Clear();
		m_dicClearStage.Clear();
		m_dicBestTotalScore.Clear();
		m_dicWinnerHistory.Clear();
		m_listLeaderBoardInfo.Clear();
		m_myLeaderBoardInfo = null;
		m_dicScoreLeaderBoardInfo.Clear();
		m_dicMyScoreLeaderBoardInfo.Clear();
		m_listMedalMissionStepInfo.Clear();
		m_listNowMedalMissionStepInfo.Clear();
		m_nowSelectAreaItem = AreaItems.NONE;
		m_fLeaderBoardRefreshTime = 0.0f;
	}

	/// <summary>
	/// Asks the game server for the player's ranking state; ModelManager applies the reply.
	/// </summary>
	public void SendRankingInfoPacket()
	{
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(EventCode, "event_code");
		request.DoneFun = null;
		request.m_nCmd = Cmds.RANKING_INFO;
		VirtualServer.Instance.PushPacket(request);
	}

	// ---------------------------------------------------------------- game server replies

	/// <summary>
	/// normal_stage: {area: last cleared normal stage}. An area opens for the event once all its
	/// normal stages are cleared.
	/// </summary>
	public void SetClearStage(JSONNode json)
	{
		foreach(string key in json.Keys)
		{
			AreaItems area;
			if(TryArea(key, out area))
				m_dicClearStage[area] = json[key].AsInt;
		}
	}

	/// <summary>
	/// ranking_stage: {nickname, photo, reward (medal reward received, 0/1),
	/// area:{area:{stage:[{stage, score}], reward (score reward received, 0/1)}}}.
	/// Registered once a nickname is there.
	/// </summary>
	public void SetUserInfoRankingStage(JSONNode json)
	{
		if(!(json is JSONClass))
			return;

		m_bUserInfoLoaded = true;
		if(json["nickname"] != null)
		{
			m_strNickName = json["nickname"].Value;
			m_nPhotoIndex = json["photo"].AsInt;
			m_bRegistered = m_strNickName.Length > 0;
		}

		if(json["reward"] != null)
			m_bMedalRewardComplete = json["reward"].AsInt != 0;

		foreach(string key in json["area"].Keys)
		{
			AreaItems area;
			if(TryArea(key, out area))
				m_dicUserInfoArea[area] = new RankingUserInfoArea(area, json["area"][key]);
		}
	}

	/// <summary>
	/// winner_history: {area: [{nickname, photo}], newest first}. With bAdd the entries go in
	/// front of the kept ones, otherwise they replace them.
	/// </summary>
	public void SetWinnerHistory(JSONNode json, bool bAdd)
	{
		foreach(string key in json.Keys)
		{
			AreaItems area;
			if(!TryArea(key, out area))
				continue;

			List<RankingWinnerHistory> list = new List<RankingWinnerHistory>();
			for(int i = 0; i < json[key].Count; ++i)
			{
				list.Add(new RankingWinnerHistory(json[key][i]));
			}

			if(bAdd && m_dicWinnerHistory.ContainsKey(area))
				list.AddRange(m_dicWinnerHistory[area]);

			m_dicWinnerHistory[area] = list;
		}
	}

	/// <summary>
	/// medal_reward_step: the medal mission steps already rewarded.
	/// </summary>
	public void SetMedalMissionStepInfo(JSONNode json)
	{
		m_listMedalMissionStepInfo = ParseSteps(json);
	}

	/// <summary>
	/// medal_step: the medal mission steps reached by the stage just played (shown once after it).
	/// </summary>
	public void SetNowMedalMissionStepInfo(JSONNode json)
	{
		m_listNowMedalMissionStepInfo = ParseSteps(json);
	}

	/// <summary>
	/// top: [{rank, nickname, photo, medal}], the medal leaderboard.
	/// </summary>
	public void SetRankingLeaderBoardInfo(JSONNode json)
	{
		m_listLeaderBoardInfo = new List<RankingLeaderBoardInfo>();
		for(int i = 0; i < json.Count; ++i)
		{
			m_listLeaderBoardInfo.Add(new RankingLeaderBoardInfo(json[i]));
		}
	}

	/// <summary>
	/// rank: {rank, nickname, photo, medal}, the player's line on the medal leaderboard.
	/// </summary>
	public void SetMyRankingLeaderBoardInfo(JSONNode json)
	{
		if(json is JSONClass)
			m_myLeaderBoardInfo = new RankingLeaderBoardInfo(json);
	}

	/// <summary>
	/// scoretop: {area: [{rank, nickname, photo, score}]}, the score leaderboard of each area.
	/// </summary>
	public void SetRankingScoreLeaderBoardInfo(JSONNode json)
	{
		foreach(string key in json.Keys)
		{
			AreaItems area;
			if(!TryArea(key, out area))
				continue;

			List<RankingLeaderBoardInfo> list = new List<RankingLeaderBoardInfo>();
			for(int i = 0; i < json[key].Count; ++i)
			{
				list.Add(new RankingLeaderBoardInfo(json[key][i]));
			}
			m_dicScoreLeaderBoardInfo[area] = list;
		}
	}

	/// <summary>
	/// scorerank: {area: {rank, nickname, photo, score}}, the player's line on each area's score board.
	/// </summary>
	public void SetMyRankingScoreLeaderBoardInfo(JSONNode json)
	{
		foreach(string key in json.Keys)
		{
			AreaItems area;
			if(TryArea(key, out area) && json[key] is JSONClass)
				m_dicMyScoreLeaderBoardInfo[area] = new RankingLeaderBoardInfo(json[key]);
		}
	}

	/// <summary>
	/// best_score: {area: best total of the five stages in this event}.
	/// </summary>
	public void SetBestScoreInfo(JSONNode json)
	{
		foreach(string key in json.Keys)
		{
			AreaItems area;
			if(TryArea(key, out area))
				m_dicBestTotalScore[area] = json[key].AsInt;
		}
	}

	// ---------------------------------------------------------------- queries

	/// <summary>
	/// The player's state in this event has come from the game server.
	/// </summary>
	public bool HasUserInfo
	{
		get { CheckEventInfo(); return m_bUserInfoLoaded; }
	}

	public bool CheckAreaOpen(AreaItems area)
	{
		if(!m_dicClearStage.ContainsKey(area))
			return false;

		int count = 0;
		try
		{
			count = JsonParse.Instance.GetNormalStageCount(area);
		}
		catch(Exception)
		{
			return false;
		}
		return m_dicClearStage[area] >= count;
	}

	/// <summary>
	/// The medal reward (area None/NONE) or an area's score reward has been received.
	/// </summary>
	public bool CheckRankingRewardComplete(AreaItems area)
	{
		if(IsNoArea(area))
			return m_bMedalRewardComplete;

		if(!m_dicUserInfoArea.ContainsKey(area))
			return false;
		return m_dicUserInfoArea[area].m_bRewardComplete;
	}

	/// <summary>
	/// Nothing is left to claim: the medal reward and the score reward of every area where the
	/// player holds a rank.
	/// </summary>
	public bool CheckRankingRewardCompleteTotal()
	{
		CheckEventInfo();
		if(!m_bRegistered)
			return true;

		if(m_myLeaderBoardInfo != null && !m_bMedalRewardComplete)
			return false;

		for(int i = 0; i < m_listOpenArea.Count; ++i)
		{
			if(GetMyScoreRankingLeaderBoardInfo(m_listOpenArea[i]) != null && !CheckRankingRewardComplete(m_listOpenArea[i]))
				return false;
		}
		return true;
	}

	public RankingUserInfoArea GeRankingUserInfoArea(AreaItems area)
	{
		if(!m_dicUserInfoArea.ContainsKey(area))
			m_dicUserInfoArea[area] = new RankingUserInfoArea(area);
		return m_dicUserInfoArea[area];
	}

	public int GetBestTotalScore(AreaItems area)
	{
		if(!m_dicBestTotalScore.ContainsKey(area))
			return 0;
		return m_dicBestTotalScore[area];
	}

	/// <summary>
	/// The rules of the stage being played: GameExtern's ranking stage in the current area.
	/// </summary>
	public RankingStageInfo GetCurrentRankingStage()
	{
		CheckEventInfo();
		int stage = GameExtern.Instance.RankingStage;
		AreaItems area = GameExtern.Instance.AreaItem;

		if(m_dicAreaStage.ContainsKey(area) && m_dicAreaStage[area].ContainsKey(stage))
			return m_dicAreaStage[area][stage];
		if(m_dicStage.ContainsKey(stage))
			return m_dicStage[stage];
		return null;
	}

	/// <summary>
	/// The amount of one money type given for clearing the area's last ranking stage.
	/// </summary>
	public int GetAreaClearRewardInfo(AreaItems area, MoneyTypes type)
	{
		CheckEventInfo();
		if(!m_dicAreaClearReward.ContainsKey(area))
			return 0;

		int value = 0;
		foreach(RankingRewardItem item in m_dicAreaClearReward[area])
		{
			if(item.Type == type)
				value += item.Value;
		}
		return value;
	}

	public RankingLeaderBoardInfo GetMyScoreRankingLeaderBoardInfo(AreaItems area)
	{
		if(!m_dicMyScoreLeaderBoardInfo.ContainsKey(area))
			return null;
		return m_dicMyScoreLeaderBoardInfo[area];
	}

	public List<RankingLeaderBoardInfo> GetRankingScoreLeaderBoardInfoList(AreaItems area)
	{
		if(!m_dicScoreLeaderBoardInfo.ContainsKey(area))
			return new List<RankingLeaderBoardInfo>();
		return m_dicScoreLeaderBoardInfo[area];
	}

	public RankingWinnerHistory GetRankingWinnerHistory(AreaItems area)
	{
		if(!m_dicWinnerHistory.ContainsKey(area) || m_dicWinnerHistory[area].Count == 0)
			return null;
		return m_dicWinnerHistory[area][0];
	}

	/// <summary>
	/// The medal reward tiers.
	/// </summary>
	public List<RankingReward> RankReward()
	{
		CheckEventInfo();
		return m_listRankReward;
	}

	/// <summary>
	/// An area's score reward tiers.
	/// </summary>
	public List<RankingReward> RankReward(AreaItems area)
	{
		CheckEventInfo();
		if(IsNoArea(area))
			return m_listRankReward;
		if(!m_dicScoreReward.ContainsKey(area))
			return new List<RankingReward>();
		return m_dicScoreReward[area];
	}

	/// <summary>
	/// The medal reward for everyone below the listed tiers.
	/// </summary>
	public RankingReward OtherReward()
	{
		CheckEventInfo();
		return m_OtherReward;
	}

	public RankingReward OtherReward(AreaItems area)
	{
		CheckEventInfo();
		if(IsNoArea(area))
			return m_OtherReward;
		if(!m_dicScoreOtherReward.ContainsKey(area))
			return null;
		return m_dicScoreOtherReward[area];
	}

	/// <summary>
	/// The medal reward tier of a rank: the first tier whose Rank is at least it, else the other reward.
	/// </summary>
	public RankingReward MyReward(int rank)
	{
		CheckEventInfo();
		return FindReward(m_listRankReward, m_OtherReward, rank);
	}

	public RankingReward MyReward(AreaItems area, int rank)
	{
		CheckEventInfo();
		return FindReward(RankReward(area), OtherReward(area), rank);
	}

	private RankingReward FindReward(List<RankingReward> list, RankingReward other, int rank)
	{
		if(rank > 0)
		{
			for(int i = 0; i < list.Count; ++i)
			{
				if(rank <= list[i].Rank)
					return list[i];
			}
		}

		if(other != null)
			return other;
		return new RankingReward();
	}

	// ---------------------------------------------------------------- helpers

	private List<RankingReward> ParseRewardList(JSONNode json)
	{
		List<RankingReward> list = new List<RankingReward>();
		for(int i = 0; i < json.Count; ++i)
		{
			list.Add(new RankingReward(json[i]));
		}
		list.Sort((RankingReward x, RankingReward y) => x.Rank.CompareTo(y.Rank));
		return list;
	}

	private List<int> ParseSteps(JSONNode json)
	{
		List<int> list = new List<int>();
		if(json == null)
			return list;

		for(int i = 0; i < json.Count; ++i)
		{
			if(json[i] is JSONClass)
				list.Add(json[i]["step"].AsInt);
			else
				list.Add(json[i].AsInt);
		}
		return list;
	}

	private static bool IsNoArea(AreaItems area)
	{
		return area == AreaItems.None || area == AreaItems.NONE;
	}

	private static bool TryArea(string value, out AreaItems area)
	{
		area = AreaItems.NONE;
		if(string.IsNullOrEmpty(value) || !Enum.IsDefined(typeof(AreaItems), value))
			return false;
		area = (AreaItems)Enum.Parse(typeof(AreaItems), value);
		return true;
	}

	private static DateTime ParseTime(string value)
	{
		DateTime time;
		if(DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
			return time;
		return DateTime.MinValue;
	}
}
