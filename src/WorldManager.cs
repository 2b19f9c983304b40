using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Root of the world scenes (FirstWorld, SecondWorld). Start builds the world: the camera's scroll
/// range, the money bar, the button bar and the props (WorldObjectManager). Then it goes through
/// the arrival steps: the ranking-open notice once per event, the "customer" bundle with the
/// walking guests and the pets, the world tutorial of a new player, or else the friend and mail
/// data (SOCIAL), the daily attendance (DAILY and its popup), the quest trigger and the pending
/// purchases. StartStage leaves for an area's stage menu.
/// </summary>
public class WorldManager : MonoBehaviour
{
	private static WorldManager _instance = null;
	public static WorldManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(WorldManager)) as WorldManager;

				if (!_instance)
				{
					GameObject obj = new GameObject("WorldManager");
					_instance = obj.AddComponent(typeof(WorldManager)) as WorldManager;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Width of each world's map for the camera scroll (ScrollCameraManager keeps the camera 200
	/// inside it).
	/// </summary>
	private const int FIRST_WORLD_MAP_SIZE = 2800;
	private const int SECOND_WORLD_MAP_SIZE = 2800;
	private const int SCROLL_EDGE = 200;

	/// <summary>
	/// Areas 1 to 12 are the first world's, the later ones the second world's.
	/// </summary>
	private const int MAX_FIRST_WORLD_AREA = 12;

	/// <summary>
	/// File that keeps the code of the last ranking event whose opening was announced.
	/// </summary>
	private const string RANKING_OPEN_FILE = "RankingOpen.dat";

	/// <summary>
	/// Cleared by a prop while its touch animation plays, so one tap at a time reaches the props.
	/// </summary>
	public bool m_bEnableClick = true;

	private bool m_bStartStage = false;

	// The device's back key asks to quit where no popup shows.
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !PopupUIManager.Instance.IsShowPopup())
			ExitPopup.Instance.Init();
	}

	void Start()
	{
		Extern.UIRootChange_WebGl();

		m_bEnableClick = true;
		m_bStartStage = false;

		InitCamera();

		UserMoneyUI.Instance.Init();
		WorldMenuUI.Instance.Init();

		WorldObjectManager.Instance.InitWorldObjectManager();

		// The ranking board follows the event's state (lock, play, reward) while the world is open.
		InvokeRepeating("CheckRankingBoard", 1f, 1f);

		// The player's part in a running event (registration, stages played, areas open for it) is
		// asked once, so the lobby knows it.
		if ((RankingEvent.Instance.State == RankingRunningState.PLAY || RankingEvent.Instance.State == RankingRunningState.REWARD) &&
			!RankingEvent.Instance.HasUserInfo)
		{
			RankingEvent.Instance.SendRankingInfoPacket();
		}

		// The notice's close carries on with LoadAssetBundleData.
		if (IsNewRankingOpen())
		{
			SaveRankingOpen();
			RankingOpenPopup.Instance.Init();
		}
		else
		{
			LoadAssetBundleData();
		}
	}

	/// <summary>
	/// The camera starts over the shop of the area last played when it is in this world, else at
	/// the map's left end.
	/// </summary>
	private void InitCamera()
	{
		bool second = (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD);
		int mapSize = second ? SECOND_WORLD_MAP_SIZE : FIRST_WORLD_MAP_SIZE;

		ScrollCameraManager.Instance.InitScrollMap(mapSize);

		int x = SCROLL_EDGE;
		AreaItems area = GameExtern.Instance.AreaItem;
		int areaIndex = (int)area;
		bool inThisWorld = second ? areaIndex > MAX_FIRST_WORLD_AREA : (areaIndex >= 1 && areaIndex <= MAX_FIRST_WORLD_AREA);
		if (inThisWorld)
		{
			GameObject shop = Resources.Load("World/Shop_" + area.ToString()) as GameObject;
			if (shop != null)
			{
				x = (int)shop.transform.localPosition.x;
			}
		}

		x = Mathf.Clamp(x, SCROLL_EDGE, mapSize - SCROLL_EDGE);
		ScrollCameraManager.Instance.SetDirectPos(x, mapSize);
	}

	private void CheckRankingBoard()
	{
		WorldObjectManager.Instance.UpdateRankingBoard();
	}

	//-----------------------------------------------
	// 랭킹 오픈 알림
	//-----------------------------------------------
	private bool IsNewRankingOpen()
	{
		if (RankingEvent.Instance.State != RankingRunningState.PLAY)
			return false;

		// Announced to a player who can take part: one with an event area whose normal stages are
		// all cleared (the lobby's open restaurant), as far as the stage records loaded tell.
		if (!HasRankingArea())
			return false;

		string code = RankingEvent.Instance.EventCode;
		string path = Extern.GetFilePath(RANKING_OPEN_FILE);
		if (Extern.GetFileExists(path) && Extern.LoadFile(path).Equals(code))
			return false;

		return true;
	}

	private bool HasRankingArea()
	{
		StageModel stages = ModelManager.Instance.GetStageModel();
		foreach (AreaItems area in RankingEvent.Instance.OpenAreaID)
		{
			int count = 0;
			try
			{
				count = JsonParse.Instance.GetNormalStageCount(area);
			}
			catch (Exception)
			{
				continue;
			}

			bool all = count > 0;
			for (int stage = 1; all && stage <= count; ++stage)
				all = stages.GetNoramlStage(stage, area).STAR > 0;
			if (all)
				return true;
		}
		return false;
	}

	private void SaveRankingOpen()
	{
		Extern.SaveFile(Extern.GetFilePath(RANKING_OPEN_FILE), RankingEvent.Instance.EventCode);
	}

	//-----------------------------------------------
	// 월드 에셋 번들
	//-----------------------------------------------
	/// <summary>
	/// Loads the "customer" bundle that holds the guests' and the dog's figures, then goes on with
	/// the arrival steps. Also called by the ranking-open notice when it closes.
	/// </summary>
	public void LoadAssetBundleData()
	{
		LoadMyAssetBundle.Instance.Load("customer", DoneLoadAssetBundleData, true);
	}

	private void DoneLoadAssetBundleData()
	{
		WorldObjectManager.Instance.LoadWorldChar();
		WorldObjectManager.Instance.CreateDog();
		WorldObjectManager.Instance.CreateWorldLooloo();

		WorldMenuUI.Instance.UpdateQuestBtn();

		// A new player's world tutorial comes first; the attendance waits for the next visit.
		if (WorldObjectManager.Instance.CheckTutorial())
			return;

		SendSocialPacket();
		SendDailyPacket();
	}

	//-----------------------------------------------
	// 친구, 우편 (SOCIAL)
	//-----------------------------------------------
	private void SendSocialPacket()
	{
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(ObnenixSDKManager.Instance.ObnenixID, "social_id");
		request.DoneFun = RecvSocialPacket;
		request.m_nCmd = Cmds.SOCIAL;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// The reply's invite and gift blocks are the friends' state; gift.post_list is the mailbox.
	/// </summary>
	private void RecvSocialPacket(JSONNode response, Errors error)
	{
		if (error != Errors.NO_ERROR)
			return;

		ObnenixSDKManager.Instance.SetFriendInfoFromServer(response);

		if (response["gift"]["post_list"] is JSONArray)
		{
			OperaterMailManager.Instance.Init(response["gift"]["post_list"] as JSONArray);
		}

		if (WorldMenuUI.IsCreatedInstance())
		{
			WorldMenuUI.Instance.CheckNewMail();
			WorldMenuUI.Instance.CheckNewMark();
		}
	}

	//-----------------------------------------------
	// 출석 (DAILY)
	//-----------------------------------------------
	private void SendDailyPacket()
	{
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.DoneFun = RecvDailyPacket;
		request.m_nCmd = Cmds.DAILY;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// ModelManager has read the card into DailyDataManager. When today's cell is new the
	/// attendance popup opens, and its close sends the trigger packet of the arrival; otherwise
	/// the trigger packet goes at once.
	/// </summary>
	private void RecvDailyPacket(JSONNode response, Errors error)
	{
		if (error == Errors.NO_ERROR && HasTodayBonus())
		{
			UserMoneyUI.Instance.UpdateUserMoney(true);
			DailyRewardPopup.Instance.Init(false);
			return;
		}

		SendTriggerPacket(true);
	}

	private bool HasTodayBonus()
	{
		foreach (var bonus in ModelManager.Instance.GetDailyData().GetBonusList())
		{
			if (bonus.IsNew == (int)NEW_TYPE.TODAY)
			{
				return true;
			}
		}
		return false;
	}

	//-----------------------------------------------
	// 퀘스트
	//-----------------------------------------------
	/// <summary>
	/// Sends the guest-quest triggers collected so far; new quests open their popups and their
	/// guests walk into the world. Arrival is set for the arrival's own trigger packet, which then
	/// goes on to the pending purchases.
	/// </summary>
	public void SendTriggerPacket(bool Arrival)
	{
		string triggerString = ModelManager.Instance.GetGuestQuestManager().GetTriggerString();
		if (triggerString.Length == 0)
		{
			if (Arrival)
			{
				EndArrival();
			}
			return;
		}

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(triggerString, "trigger");
		request.DoneFun = (response, error) => RecvTriggerPacket(response, error, Arrival);
		request.m_nCmd = Cmds.QUEST_TRIGGER;
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvTriggerPacket(JSONNode response, Errors error, bool Arrival)
	{
		if (error == Errors.NO_ERROR && response["quest"].Count > 0)
		{
			List<GuestQuestItems> qList = new List<GuestQuestItems>();
			for (int i = 0; i < response["quest"].Count; ++i)
			{
				qList.Add((GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value));
			}

			QuestPopupManager.Instance.InitQuestManager(qList, GuestQuestStatus.NotEnought, true);
		}

		if (WorldMenuUI.IsCreatedInstance())
		{
			WorldMenuUI.Instance.UpdateQuestBtn();
		}

		if (Arrival)
		{
			EndArrival();
		}
	}

	/// <summary>
	/// Sends the quest progress collected so far (QUEST_UPDATE). Quests that it completes get their
	/// guest's complete icon. With Trigger set the trigger packet follows; the lucky ball passes
	/// false because it sends the trigger packet itself when it closes.
	/// </summary>
	public void SendQuestPacket(bool Trigger = true)
	{
		string questString = ModelManager.Instance.GetGuestQuestManager().GetQuestString();
		if (questString.Length == 0)
		{
			if (Trigger)
			{
				SendTriggerPacket(false);
			}
			return;
		}

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(questString, "quest");
		request.DoneFun = (response, error) => RecvQuestPacket(response, error, Trigger);
		request.m_nCmd = Cmds.QUEST_UPDATE;
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvQuestPacket(JSONNode response, Errors error, bool Trigger)
	{
		if (error == Errors.NO_ERROR)
		{
			List<GuestQuestStruct> completes = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete);
			for (int i = 0; i < completes.Count; ++i)
			{
				GuestItems guest = JsonParse.Instance.GetGuestByQuestID(completes[i].ID);
				WorldObjectManager.Instance.CompleteQuestIcon(guest);
			}

			if (WorldMenuUI.IsCreatedInstance())
			{
				WorldMenuUI.Instance.UpdateQuestBtn();
			}
		}

		if (Trigger)
		{
			SendTriggerPacket(false);
		}
	}

	//-----------------------------------------------
	// 미결제 구매 복구
	//-----------------------------------------------
	private void EndArrival()
	{
		CheckInventory();
	}

	/// <summary>
	/// Asks the store for a purchase paid but not yet confirmed; IAP confirms it with the server
	/// and then calls NextInventory.
	/// </summary>
	private void CheckInventory()
	{
		IAP.Instance.PurchaseInventory(RecvInventory);
	}

	private void RecvInventory(JSONNode json)
	{
		UserMoneyUI.Instance.UpdateUserMoney(true);
	}

	/// <summary>
	/// A pending purchase was confirmed; the next one is asked for once the finished IAP object
	/// is gone (it is destroyed at the end of this frame).
	/// </summary>
	public void NextInventory()
	{
		Invoke("CheckInventory", 0.1f);
	}

	//-----------------------------------------------
	// 스테이지 이동
	//-----------------------------------------------
	/// <summary>
	/// Makes area the current one, in normal mode, loads the area's bundle and goes to its stage
	/// menu (CircleStage).
	/// </summary>
	public void StartStage(AreaItems area)
	{
		if (m_bStartStage)
			return;
		m_bStartStage = true;

		m_bEnableClick = false;
		CancelInvoke("CheckRankingBoard");

		GameExtern.Instance.AreaItem = area;
		GameExtern.Instance.m_GameMode = GameMode.NORMAL;

		LoadMyAssetBundle.Instance.Load(area.ToString(), GoStageScene, true);
	}

	private void GoStageScene()
	{
		Extern.GoScene(SCENE.CIRCLE_STAGE, Extern.m_CurScene);
	}
}
