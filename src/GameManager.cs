/*
 * Runs one play session of a stage. InitGame loads the stage settings and the previous record and
 * logs the start; LoadOpen and OpenAnimation then show the goal card, whose tween chain ends in
 * PlayGame. During play, SelectObject picks up a dish, TriggerEnter and TriggerExit keep a single
 * drop target in m_CollisionObj, the collision checks consume the dish on a hit, and
 * RemoveSelectObj sends it back otherwise. GameOver or EndTimeBonusEffect sends one stage-clear
 * request for the current mode, guarded by m_bSendStageClear, and the response opens the result
 * popup. Master mode adds a reward gauge in m_CheckScore that SetCheckScore fills and
 * UpdateReduceMasterScore drains.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using UnityEngine;
using Spine.Unity;
using JsonData = System.Collections.Generic.Dictionary<string, object>;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for Instance, cleared again in OnDestroy so that a later access searches the
	/// scene anew.
	/// </summary>
	private static GameManager _instance = null;

	/// <summary>
	/// Upper bound on appetizers in the scene when the master gauge reward roll lands on the
	/// appetizer branch; at or above it the roll falls back to a time effect.
	/// </summary>
	protected const int MAX_APPETIZER = 2;
	
	/// <summary>
	/// Taken from ModelManager.Instance in InitGame and used later by CreateGameInterface and the
	/// send methods, so InitGame must run before PlayGame or any send.
	/// </summary>
	protected ModelManager m_Model = null;

	/// <summary>
	/// Collider offset and size saved by RemoveBoxCollider and reapplied by AddBoxCollider. Because
	/// these are shared, each add restores whatever the most recent removal saved, so the remove
	/// and add for one dish must not be interleaved with another dish's.
	/// </summary>
	private Vector2 m_OffSet = Vector2.zero;
	private Vector3 m_Size = Vector2.zero;

	/// <summary>
	/// Upward offset in world units that keeps a dragged dish above the touch point in
	/// MoveSelectObj.
	/// </summary>
	protected const int TOUCH_GAP = 50;
	/// <summary>
	/// Depth given to a picked-up dish in SelectObject; MoveSelectObj keeps this z while dragging.
	/// </summary>
	protected const int SELECT_OBJ_ZORDER = -300;
	
	/// <summary>
	/// Found by name in SetBgEffectObj; CheckBgEffect swaps their sprites and fades the front one
	/// over the back, so both must be found before CheckBgEffect runs.
	/// </summary>
	protected SpriteRenderer m_BgBack = null;
	protected SpriteRenderer m_BgFront = null;
	/// <summary>
	/// One-shot latches for the two background stages in CheckBgEffect; once the second is set, the
	/// first band shows no front overlay.
	/// </summary>
	private bool m_bFirstChange = false;
	private bool m_bSecondChange = false;
	/// <summary>
	/// Reset to 0 when a background stage begins and used only as the starting alpha of the front
	/// renderer.
	/// </summary>
	private float m_Alpha = 0.0f;

	// 터치체크
	protected bool m_bDown = false;
	/// <summary>
	/// These flags and m_bDown are rewritten on every CheckTouch call from finger 0 or, failing
	/// that, from the left mouse button. MoveSelectObj reads m_bMove.
	/// </summary>
	protected bool m_bUp = false;
	protected bool m_bMove = false;

	/// <summary>
	/// The dish currently held. While it is non-null SelectObject refuses a new pick, and that
	/// stays true during the return tween until DoneReposition clears it.
	/// </summary>
	public GameObject m_SelectObj = null;
	private tk2dSprite m_SelectSpr = null;
	/// <summary>
	/// World position the held dish had when picked up; RemoveSelectObj tweens it back here.
	/// </summary>
	private Vector3 m_OrgPos;
	/// <summary>
	/// The single trigger object the held dish is over, chosen by TriggerEnter as the nearest
	/// candidate. Each collision check compares against it, and RemoveSelectObj clears it.
	/// </summary>
	public GameObject m_CollisionObj = null;

	/// <summary>
	/// Each counter below is kept only as the byte array returned by MemEnc.SetInt or SetFloat and
	/// is read back through MemEnc.GetInt or GetFloat on every access.
	/// </summary>
	private byte[] _totalvitamin;
	public int m_TotalVitamin
	{
		get{return MemEnc.GetInt(_totalvitamin);}
		set{_totalvitamin = MemEnc.SetInt(value);}
	}

	private byte[] _totalcoin;
	public int m_TotalCoin
	{
		get{return MemEnc.GetInt(_totalcoin);}
		set{_totalcoin = MemEnc.SetInt(value);}
	}

	private byte[] _totaltip;
	public int m_TotalTip
	{
		get{return MemEnc.GetInt(_totaltip);}
		set{_totaltip = MemEnc.SetInt(value);}
	}
	
	private byte[] _timebonus;
	public int m_TimeBonus
	{
		get{return MemEnc.GetInt(_timebonus);}
		set{_timebonus = MemEnc.SetInt(value);}
	}

	/// <summary>
	/// Latch set once by GameOver. After it, AddPlayTime is ignored and later GameOver calls return
	/// early.
	/// </summary>
	public bool m_bGameOver = false;
	public bool m_bTimeOver = false;
	public bool m_bPause = false;
	/// <summary>
	/// Set by each send method before its request goes out, so only the first send goes through.
	/// ReSendStageClearPacket clears it to allow a retry.
	/// </summary>
	protected bool m_bSendStageClear = false;
	/// <summary>
	/// False from LoadOpen until PlayGame finishes its setup.
	/// </summary>
	protected bool m_bPlayGame = false;
	
	/// <summary>
	/// Master-mode gauge from 0 to 100. SetCheckScore adds to it and clamps it, and
	/// UpdateReduceMasterScore drains it.
	/// </summary>
	private byte[] _checkscore;
	public float m_CheckScore
	{
		get{return MemEnc.GetFloat(_checkscore);}
		set{_checkscore = MemEnc.SetFloat(value);}
	}
	/// <summary>
	/// Amount already drained since the last reward. InitGame sets it to 100 so that nothing drains
	/// before the first reward; ResetCheckScore sets it to 0 to start a drain.
	/// </summary>
	private float m_ReduceFrame = 0.0f;
	
	private byte[] _oldstar;
	public int m_OldStar
	{
		get{return MemEnc.GetInt(_oldstar);}
		set{_oldstar = MemEnc.SetInt(value);}
	}
	
	private byte[] _oldscore;
	public int m_OldScore
	{
		get{return MemEnc.GetInt(_oldscore);}
		set{_oldscore = MemEnc.SetInt(value);}
	}

	/// <summary>
	/// Per-guest service records built by AppendResultData. The GuestItems.None key holds the total
	/// over all guests.
	/// </summary>
	private Dictionary<GuestItems, StageResultData> stageResultData = new Dictionary<GuestItems, StageResultData>();

	public GameInterface m_GameUI = null;
	public InfoManager m_Info = null;

	/// <summary>
	/// Instance of the ready card created in LoadOpen and destroyed in PlayGame; the two fields
	/// after it are found inside it.
	/// </summary>
	private GameObject m_OpenObj = null;
	private UI2DSprite m_GoalBg = null;
	private UITexture m_OpenTexture = null;

	public bool m_UseTrashCan = false;
	public Trash m_Trash = null;
	private SkeletonAnimation m_NotUseMarkAni = null;

	/// <summary>
	/// Lazy singleton. It first finds an existing GameManager in the scene and only creates a new
	/// GameObject with one if none exists.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType(typeof (GameManager)) as GameManager;
				if (_instance == null) 
				{
					GameObject obj = new GameObject("GameManager");
					_instance = obj.AddComponent(typeof (GameManager)) as GameManager;
				}
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Clears the static reference so the next Instance access does not return a destroyed
	/// component.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
		m_OpenObj = null;
	}

	/// <summary>
	/// Builds the trash bin from the current area's bundle and attaches a Trash component. In
	/// master stages 1 and 5 the bin is disabled and gets a mark.
	/// </summary>
	public void CreateTrash()
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Trash");
		GameObject obj = (GameObject)Instantiate(prefab);
		obj.SetActive(true);
		MyAssetBundle.ChangeShader(obj);
		
		m_Trash = obj.AddComponent<Trash>();

		if(GameExtern.Instance.IsMasterMode)
		{
			// 덜어내기 않됨
			switch(GameExtern.Instance.MasterStage)
			{
			case 1:
			case 5:
				m_Trash.SetNotUse();
				CreateNotUseMark();
				break;
			}
		}
	}

	/// <summary>
	/// Parents the mark under the trash bin and loops its "wait" Spine animation. The switch only
	/// picks a per-area local offset, with z at -1 relative to the bin.
	/// </summary>
	private void CreateNotUseMark()
	{
		GameObject prefab = Resources.Load("Prefabs/Box/NotUseMark") as GameObject;
		GameObject obj = (GameObject)Instantiate(prefab);

		obj.transform.parent = m_Trash.transform;
		obj.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);

		switch (GameExtern.Instance.AreaItem)
		{
		case AreaItems.A_0004:
			obj.transform.localPosition = new Vector3(-5, 61, -1);
			break;
		case AreaItems.A_0008:
		case AreaItems.A_0010:
			obj.transform.localPosition = new Vector3(-3, 1, -1);
			break;
		case AreaItems.A_0012:
			obj.transform.localPosition = new Vector3(0, -5, -1);
			break;
		case AreaItems.A_0013:
			obj.transform.localPosition = new Vector3(6, 12, -1);
			break;
		case AreaItems.A_0014:
			obj.transform.localPosition = new Vector3(-23, 29, -1);
			break;
		case AreaItems.A_0015:
		case AreaItems.A_0016:
		case AreaItems.A_0017:
		case AreaItems.A_0018:
			obj.transform.localPosition = new Vector3(0, 0, -1);
			break;
		default:
			obj.transform.localPosition = new Vector3(-16, 86, -1);
			break;
		}
		
		// A non-null m_NotUseMarkAni is what CheckCollisionTrash takes as the sign that the bin is
		// disabled.
		m_NotUseMarkAni = obj.GetComponent<SkeletonAnimation>();
		m_NotUseMarkAni.state.SetAnimation(0, "wait", true);
	}

	/// <summary>
	/// Called when the held dish is released over something. It acts only if the current drop
	/// target is the trash bin.
	/// </summary>
	public void CheckCollisionTrash()
	{
		// When the not-use mark exists the drop is ignored and the dish stays selected. Otherwise
		// the dish is destroyed with a "success" callback only if Trash.Collision accepts it.
		if(m_Trash.gameObject == m_CollisionObj)
		{
			// 덜어내기 않됨
			if(m_NotUseMarkAni)
			{
				return;
			}
			
			if(m_Trash.Collision(m_SelectObj))
			{
				DeleteSelectObj("success");
			}
		}
	}

	/// <summary>
	/// First step of the opening sequence: instantiate the ready card for the game mode and show
	/// the first star threshold on it. It also marks play as not yet started.
	/// </summary>
	public void LoadOpen()
	{
		m_bPlayGame = false;
		
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			m_OpenObj = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", "NormalReady"));
			break;
		case GameMode.MASTER:
			m_OpenObj = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", "MasterReady"));
			break;
		case GameMode.RANKING:
			// The ranking card prefab name carries the stage's allowed-miss count, e.g. AcceptMiss
			// 3 loads "RankingReady_3".
			int accept_miss = RankingEvent.Instance.GetCurrentRankingStage().AcceptMiss;
			m_OpenObj = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", "RankingReady_" + accept_miss));
			break;
		}
		
		// The first UI2DSprite and the first UITexture in the card become the targets that
		// OpenAnimation tweens.
		m_GoalBg = m_OpenObj.GetComponentInChildren<UI2DSprite>();
		m_OpenTexture = m_OpenObj.GetComponentInChildren<UITexture>();
		
		// Goal shown is the score for the first star, read from Stars[0] or GoalScore[0] of the
		// active mode's setting.
		int star1_score = 0;
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			star1_score = JsonParse.Instance.GetNormalStageSetting(
				GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).Stars[0];
			break;
		case GameMode.MASTER:
			star1_score = JsonParse.Instance.GetMasterStageSetting(
				GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).Stars[0];
			break;
		case GameMode.RANKING:
			star1_score = RankingEvent.Instance.GetCurrentRankingStage().GoalScore[0];
			break;
		}

		// Only the first UILabel in the card is used, e.g. 12000 is formatted by
		// Extern.GetByTheThousands before display.
		UILabel label = m_OpenObj.GetComponentInChildren<UILabel>();
		label.text = Extern.GetByTheThousands(star1_score);
	}

	/// <summary>
	/// Starts the goal card exit. The goal background moves in world y over 0.1 s, then iTween
	/// calls MoveOut on this object, while the card texture fades to transparent over 0.3 s. Master
	/// or ranking helpers are initialised here as well.
	/// </summary>
	public void OpenAnimation()
	{
		// UP
		Hashtable ht = new Hashtable();
		// iTween reads its arguments from this hashtable by key; "oncomplete" names a method that
		// iTween invokes on "oncompletetarget".
		ht.Add("y", -100);
		ht.Add("time", 0.1f);
		ht.Add("easetype", iTween.EaseType.linear);
		ht.Add("oncomplete", "MoveOut");
		ht.Add("oncompletetarget", gameObject);
		iTween.MoveTo(m_GoalBg.gameObject, ht);
		
		TweenColor tc = m_OpenTexture.gameObject.AddComponent<TweenColor>();
		tc.from = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		tc.to = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		tc.duration = 0.3f;

		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.MASTER:
			Master.Instance.Init();
			break;
		case GameMode.RANKING:
			Referee.Instance.Init();
			break;
		}

		Sound.Play(SND.GAME_START_SND);	
	}

	/// <summary>
	/// Second tween of the opening: move the goal background to world y 1000 over 0.2 s, then
	/// PlayGame runs. The full order is LoadOpen, OpenAnimation, MoveOut, PlayGame.
	/// </summary>
	public void MoveOut()
	{
		// OUT
		Hashtable ht = new Hashtable();
		ht.Add("y", 1000);
		ht.Add("time", 0.2f);
		ht.Add("easetype", iTween.EaseType.linear);
		ht.Add("oncomplete", "PlayGame");
		ht.Add("oncompletetarget", gameObject);
		iTween.MoveTo(m_GoalBg.gameObject, ht);
	}

	/// <summary>
	/// Prepares stage data before the opening card. It loads the stage setting for the mode, reads
	/// the stored star and score, resets vitamins and the gauge drain, and logs a game-start event
	/// to both loggers.
	/// </summary>
	public void InitGame()
	{
		// 100 marks the drain as finished, so UpdateReduceMasterScore does nothing until a reward
		// resets it.
		m_ReduceFrame = 100.0f;
		
		m_TotalVitamin = 0;

		m_Info = new InfoManager();
		StageStruct stage = null;
		m_Model = ModelManager.Instance;
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			stage = JsonParse.Instance.GetNormalStageSetting(
				GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
			m_OldStar = m_Model.GetStageModel().GetNormalStage(GameExtern.Instance.NormalStage).STAR;
			m_OldScore = m_Model.GetStageModel().GetNormalStage(GameExtern.Instance.NormalStage).SCORE;
			break;
		case GameMode.MASTER:
			stage = JsonParse.Instance.GetMasterStageSetting(
				GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage);
			m_OldStar = m_Model.GetStageModel().GetMasterStage(GameExtern.Instance.MasterStage).STAR;
			m_OldScore = m_Model.GetStageModel().GetMasterStage(GameExtern.Instance.MasterStage).SCORE;
			break;
		// Ranking uses the settings of the area's last normal stage, its index being the stage
		// count, and leaves m_OldStar and m_OldScore unchanged.
		case GameMode.RANKING:
			int count = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
			stage = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, count);
			break;
		}
		// stage must be non-null here and below; a mode outside the three cases leaves it null.
		m_Info.FindNormalStage(stage);

		// 게임로그 추가: 게임 시작
		// - 일반 테마(1 ~ 5단계), 마스터모드, 랭킹모드
		// - 선택한 테마, 스테이지
		// - 사용한 아이템 리스트
		JsonData jsonData_gamestart = new JsonData();

		// The item list is joined with "|" and the trailing separator removed, e.g. items A and B
		// give "A|B".
		jsonData_gamestart.Clear();
		jsonData_gamestart.Add("Current Thema", GameExtern.Instance.GetAreaString());
		jsonData_gamestart.Add("Current Mode", GameExtern.Instance.m_GameMode.ToString());
		jsonData_gamestart.Add("Current Stage", stage.Stage);
		jsonData_gamestart.Add("Current Star", m_OldStar);
		jsonData_gamestart.Add("Use Item Count", GameExtern.Instance.m_UseItemList.Count);
		if (GameExtern.Instance.m_UseItemList.Count > 0)
		{
			string useItemList = string.Empty;
			foreach (InGameItems item in GameExtern.Instance.m_UseItemList)
			{
				useItemList = useItemList + item.ToString() + "|";
			}
			if (useItemList.Length > 0)
			{
				useItemList = useItemList.Substring(0, useItemList.Length - 1);
			}
			jsonData_gamestart.Add("Use Item ID", useItemList);
		}
		GameLog.Instance.LogEvent("Game Start", jsonData_gamestart);
		
		// 코코아톡: 게임 시작
		JsonData jsonData_kochava = new JsonData();
		// Second event for the start of play. Gains are all zero at start, and both the before and
		// current score fields carry the stored score.
		jsonData_kochava.Clear();
		jsonData_kochava.Add("LogNo", "20101");
		jsonData_kochava.Add("UseCoin", KochavaManager.Instance.UseCoin);
		jsonData_kochava.Add("GainCoin", 0);
		jsonData_kochava.Add("GainGem", 0);
		jsonData_kochava.Add("UseVitamin", KochavaManager.Instance.UseVitamin);
		jsonData_kochava.Add("GainVitamin", 0);
		jsonData_kochava.Add("GainTiara", 0);
		jsonData_kochava.Add("Content", KochavaManager.Instance.GetContentName(GameExtern.Instance.AreaItem));
		jsonData_kochava.Add("Stage", stage.Stage);
		jsonData_kochava.Add("GainScore", 0);
		jsonData_kochava.Add("BeforeScore", m_OldScore);
		jsonData_kochava.Add("Score", m_OldScore);
		jsonData_kochava.Add("GainStarScore", 0);
		jsonData_kochava.Add("BeforeStarScore", m_OldStar);
		jsonData_kochava.Add("StarScore", 0);
		// Item names are joined with a trailing comma kept, e.g. two items give "x,y,".
		string itemName = string.Empty;
		if (GameExtern.Instance.m_UseItemList.Count > 0)
		{
			foreach (InGameItems item in GameExtern.Instance.m_UseItemList)
			{
				string item_id = item.ToString();
				// The ID is split on '_' and its second segment must parse as an integer, or
				// Convert.ToInt32 throws. IDs containing "ITI_" are looked up as special store
				// items, and all others as start items.
				if (item_id.Contains("ITI_"))
				{     // 스페셜 상점아이템
					string[] item_id_split = item_id.Split('_');
					string specialItemName = KochavaManager.Instance.GetSpecialStoreItemName(System.Convert.ToInt32(item_id_split[1]));
					itemName = itemName + specialItemName + ",";
				}
				else
				{     // 인게임 아이템
					string[] item_id_split = item_id.Split('_');
					string normalItemName = KochavaManager.Instance.GetStartItemName(System.Convert.ToInt32(item_id_split[1]));
					itemName = itemName + normalItemName + ",";
				}
			}
		}
		jsonData_kochava.Add("ETC", itemName);
		KochavaManager.Instance.SendEvent("Game Start", jsonData_kochava);
	}

	/// <summary>
	/// Final step of the opening, reached from the MoveOut tween. It removes the ready card,
	/// initialises customers, chairs, the game UI and the tutorial, then sets m_bPlayGame so play
	/// can begin.
	/// </summary>
	public void PlayGame()
	{
		Destroy(m_OpenObj);
		m_OpenObj = null;

		// Customers and chairs are set up before CreateGameInterface, and the tutorial receives
		// the stored star count so it can tell a first clear from a replay.
		CustomerManager.Instance.InitCustomerManager();		
		ChairManager.Instance.InitChairManager();
		CreateGameInterface();

		TutorialManager.Instance.InitTutorialManager(GameExtern.Instance.GetAreaString(), m_OldStar);
		
		// Area A_0014 shows an extra image only when the stage has no stored star.
		if (GameExtern.Instance.AreaItem == AreaItems.A_0014)
		{
			if (m_OldStar == 0)
			{
				ThemeManager.Instance.m_SeaFoodShop.ShowImageShot();
			}
		}
		
		m_bPlayGame = true;
	}

	/// <summary>
	/// Ranking mode uses its own UI prefab. The GameInterface is added at runtime and given the
	/// model, so m_Model must already be set by InitGame.
	/// </summary>
	private void CreateGameInterface()
	{
		GameObject prefab = null;
		if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			prefab = Instantiate(Resources.Load ("Prefabs/UI/RankingGameUI")) as GameObject;
		}
		else
		{
			prefab = Instantiate(Resources.Load ("Prefabs/UI/GameUI")) as GameObject;
		}

		m_GameUI = prefab.AddComponent<GameInterface>();
		m_GameUI.InitGameInterface(m_Model);
	}

	public void UpdateUI()
	{
		m_GameUI.UpdateCoin();
	}

	/// <summary>
	/// Adds seconds to the game UI timer unless the game is already over.
	/// </summary>
	public void AddPlayTime(int sec)
	{
		if(m_bGameOver)
		{
			return;
		}
		
		m_GameUI.AddPlayTime(sec);
	}

	/// <summary>
	/// Runs once per session: it removes the warning and spawns the time-over effect from the
	/// interface bundle.
	/// </summary>
	public void TimeOver()
	{
		if(!m_bTimeOver)
		{
			m_bTimeOver = true;
			m_GameUI.DeleteWarning();

			GameObject timeover = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", "TimeOver"));
			MyAssetBundle.ChangeShader(timeover);
			GameOverEffect effect = timeover.AddComponent<GameOverEffect>();
			effect.InitGameOverEffect(GAME_OVER_EFFECT.TIME_OVER);
		}
	}
	
	public void ZeroTimeBonus()
	{
		m_GameUI.ZeroTimeBonus();
	}

	/// <summary>
	/// Ends play once. The remaining time becomes the time bonus; with none left the clear request
	/// is sent at once, otherwise it is left to EndTimeBonusEffect.
	/// </summary>
	public void GameOver()
	{
		if(m_bGameOver)
		{
			return;
		}
		
		m_bGameOver = true;
		
		// This value feeds every send and receive method through tip = m_TimeBonus *
		// area.TimeBonus.
		m_TimeBonus = m_GameUI.GetRemainingTime();
		if(m_TimeBonus <= 0)
		{
			// 타이머 없는건 바로 결과창
			SendStageClearPacket();
		}
	}

	/// <summary>
	/// Sends the clear request for the current mode, still guarded by m_bSendStageClear.
	/// </summary>
	public void EndTimeBonusEffect()
	{
		SendStageClearPacket();
	}

	/// <summary>
	/// Picks up a dish. It refuses silently when a dish is already held, when the tutorial blocks
	/// this object by name, or when the first child MeshRenderer is disabled.
	/// </summary>
	public void SelectObject(GameObject obj)
	{
		if(m_SelectObj != null)
		{
			return;
		}

		if(!TutorialManager.Instance.IsButtonDown(obj.name))
		{
			return;
		}

		if(!obj.GetComponentInChildren<MeshRenderer>().enabled)
		{
			return;
		}
		
		MyCallBack callback = obj.GetComponent<MyCallBack>();
		if(callback != null)
		{
			// Each dish with a MyCallBack gets "catch" on pickup and later exactly one of "free",
			// "success" or "fail".
			callback.ActionCallBack("catch");
		}

		// The original position is saved before the lift so that RemoveSelectObj can tween back to
		// it.
		m_OrgPos = obj.transform.position;

		m_SelectObj = obj;

		// The dish is lifted 50 units and pulled to SELECT_OBJ_ZORDER; e.g. a dish at (100, 200,
		// z) moves to (100, 250, -300).
		m_SelectObj.transform.position = new Vector3(m_OrgPos.x, m_OrgPos.y + 50.0f, SELECT_OBJ_ZORDER);
		m_SelectSpr = m_SelectObj.GetComponent<tk2dSprite>();

		// A kinematic, gravity-free Rigidbody2D lets the moved dish produce 2D trigger events
		// without being pushed by physics.
		AddRigidbody(m_SelectObj);
		// The remove/add pair saves the current collider's offset and size and replaces the
		// collider with a trigger of the same shape.
		RemoveBoxCollider(m_SelectObj);
		
		// A name containing "S_" marks a Stuff item; tk2d-based ones switch to their m_On sprite
		// while held.
		if(obj.name.Contains("S_"))
		{
			Stuff stuff = obj.GetComponentInChildren<Stuff>();
			if(stuff.m_Type == STUFF_TYPE.TK2DSPRITE)
			{
				m_SelectSpr.SetSprite(stuff.m_On);
			}
		}
		
		AddBoxCollider(m_SelectObj);
	}

	/// <summary>
	/// Drags the held dish to the pointer each frame while m_bMove is set, keeping its picked-up
	/// depth.
	/// </summary>
	public void MoveSelectObj()
	{
		if(m_bMove && m_SelectObj != null)
		{
			// Input.mousePosition is turned into world space through the main camera, then raised
			// by TOUCH_GAP.
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			pos.y += TOUCH_GAP;	// touch gap
			pos.z = m_SelectObj.transform.position.z;	// Zorder
			
			m_SelectObj.transform.position = pos;
		}
	}

	/// <summary>
	/// Releases the held dish when no drop succeeded. Plain dishes tween back and are cleared later
	/// by DoneReposition, while rail dishes snap back and are cleared at once. The drop target is
	/// cleared in both cases.
	/// </summary>
	public void RemoveSelectObj()
	{
		if(m_SelectObj != null)
		{
			RemoveBoxCollider(m_SelectObj);
			RemoveRigidbody(m_SelectObj);

			// A RailDish component marks a dish that lives on a rail.
			RailDish railDish = m_SelectObj.GetComponent<RailDish>();
			if(railDish == null)
			{   // 일반 그릇
				// While this tween runs m_SelectObj stays set, which keeps SelectObject from
				// starting a new pick until DoneReposition.
				Hashtable ht = new Hashtable();
				ht.Add("x", m_OrgPos.x);
				ht.Add("y", m_OrgPos.y);
				ht.Add("z", m_OrgPos.z);
				// GetRemoveTime gives 0.03 s for most names and 0 for a few listed ones.
				ht.Add("time", GetRemoveTime(m_SelectObj.name));
				ht.Add("easetype", iTween.EaseType.linear);
				ht.Add("oncomplete", "DoneReposition");
				ht.Add("oncompletetarget", this.gameObject);
				
				iTween.MoveTo(m_SelectObj, ht);
			}
			else
			{   // 레일 그릇
				// Rail dishes sit at their rail slot's local position, 1 unit lower in z, and get
				// their trigger collider back straight away.
				AddBoxCollider(m_SelectObj);
				Vector3 pos = railDish.m_Dish.transform.localPosition;
				pos.z = pos.z - 1.0f;
				m_SelectObj.transform.localPosition = pos;

				MyCallBack callback = m_SelectObj.GetComponent<MyCallBack>();
				if(callback != null)
				{
					callback.ActionCallBack("free");
				}
				m_SelectObj = null;
			}
		}
		
		m_CollisionObj = null;
	}

	/// <summary>
	/// Tween duration for returning a dish. It is 0 for the listed names in the matching area and
	/// 0.03 s otherwise, including any name listed under a different area.
	/// </summary>
	private float GetRemoveTime(string name)
	{
		if (GameExtern.Instance.AreaItem == AreaItems.A_0009)
		{
			if (name.Equals("S_9001") || name.Equals("S_9002"))
			{
				return (0.0f);
			}
		}
		else if (GameExtern.Instance.AreaItem == AreaItems.A_0010)
		{
			if (name.Equals("S_10009") || name.Equals("S_10024") || name.Equals("S_10026"))
			{
				return (0.0f);
			}
		}
		else if (GameExtern.Instance.AreaItem == AreaItems.A_0013)
		{
			if (name.Equals("S_13014"))
			{
				return (0.0f);
			}
		}
		else if (GameExtern.Instance.AreaItem == AreaItems.A_0015)
		{
			if (name.Equals("S_15003"))
			{
				return (0.0f);
			}
		}
		return (0.03f);
	}

	/// <summary>
	/// Completion of the return tween, invoked by name by iTween. Listed Stuff names are destroyed
	/// with "fail"; any other dish gets its off sprite, its collider back and a "free" callback,
	/// and is released.
	/// </summary>
	private void DoneReposition()
	{
		if(m_SelectObj == null)
		{
			return;
		}

		int index = -1;

		if(m_SelectObj.name.Contains("S_"))
		{
			// DeleteSelectObj nulls m_SelectObj, which skips the block below.
			if(CheckDestoryObject(m_SelectObj.name))
			{
				DeleteSelectObj("fail");
			}
			else
			{
				Stuff stuff = m_SelectObj.GetComponentInChildren<Stuff>();
				index = stuff.m_Index;

				if(stuff.m_Type == STUFF_TYPE.TK2DSPRITE)
				{
					m_SelectSpr.SetSprite(stuff.m_Off);
				}
			}
		}

		// The collider re-added here uses the offset and size saved at release in RemoveSelectObj.
		if(m_SelectObj != null)
		{
			AddBoxCollider(m_SelectObj);
			MyCallBack callback = m_SelectObj.GetComponent<MyCallBack>();
			if(callback != null)
			{
				callback.ActionCallBack("free");
			}
			m_SelectObj = null;
		}
	}

	/// <summary>
	/// Sends str to the dish's callback, destroys the dish and clears the selection. m_SelectObj
	/// must be non-null.
	/// </summary>
	public void DeleteSelectObj(string str)
	{
		MyCallBack callback = m_SelectObj.GetComponent<MyCallBack>();
		if(callback != null)
		{
			callback.ActionCallBack(str);
		}
		
		Destroy(m_SelectObj);
		m_SelectObj = null;
	}

	/// <summary>
	/// Decides whether a returned Stuff dish is destroyed in DoneReposition. The name is compared
	/// exactly against the current area's list; an area without a case leaves list null.
	/// </summary>
	private bool CheckDestoryObject(string name)
	{
		List<string> list = null;

		switch(GameExtern.Instance.AreaItem)
		{
		case AreaItems.A_0001:
			list = new List<string>(new string[]{
				"S_1006", "S_1009", "S_1012" });
			break;
		case AreaItems.A_0002:
			list = new List<string>(new string[]{
				"S_2002", "S_2003", "S_2004", "S_2005", "S_2006", "S_2007", "S_2008" });
			break;
		case AreaItems.A_0003:
			list = new List<string>(new string[]{
				"S_3001", "S_3008", "S_3009", "S_3010"});
			break;
		case AreaItems.A_0004:
			list = new List<string>(new string[]{
				"S_4003", "S_4004", "S_4005", "S_4006", "S_4007", "S_4008", "S_4009", "S_4010" });
			break;
		case AreaItems.A_0005:
			list = new List<string>(new string[]{
				"S_5001", "S_5002", "S_5007", "S_5008", "S_5009", "S_5010","S_5013", "S_5014", "S_5015" });
			break;
		case AreaItems.A_0006:
			list = new List<string>(new string[]{
				"S_6001", "S_6004", "S_6007", "S_6010", "S_6011", "S_6012", "S_6013", "S_6015", "S_6021" });
			break;
		case AreaItems.A_0007:
			list = new List<string>(new string[]{
				"S_7001", "S_7004", "S_7013", "S_7014", "S_7015", "S_7016", "S_7017", "S_7018" });
			break;
		case AreaItems.A_0008:
			list = new List<string>(new string[]{
				"S_8009", "S_8010", "S_8011", "S_8012", "S_8013", "S_8016", "S_8017", "S_8020", "S_8021" });
			break;
		case AreaItems.A_0009:
			list = new List<string>(new string[]{
				"S_9001", "S_9002", "S_9003", "S_9005", "S_9006", "S_9007", "S_9008", "S_9011", "S_9014","S_9017" });
			break;
		case AreaItems.A_0010:
			list = new List<string>(new string[]{
				"S_10003", "S_10004", "S_10005", "S_10006", "S_10007","S_10008", "S_10009", "S_10010", "S_10013", "S_10016",
				"S_10019", "S_10022", "S_10023", "S_10024", "S_10026" });
			break;
		case AreaItems.A_0011:
			list = new List<string>(new string[]{
				"S_11007", "S_11008", "S_11009", "S_11010", "S_11017", "S_11027", "S_11029" });
			break;
		case AreaItems.A_0012:
			list = new List<string>(new string[]{
				"S_12001", "S_12004", "S_12005", "S_12006", "S_12007", "S_12008", "S_12011", "S_12018" });
			break;
		case AreaItems.A_0013:
			list = new List<string>(new string[]{
				"S_13001", "S_13002", "S_13003", "S_13004", "S_13005", "S_13006", "S_13007", "S_13011", "S_13014", "S_13064" });
			break;
		case AreaItems.A_0014:
			list = new List<string>(new string[]{
				"S_14001", "S_14004", "S_14009", "S_14012", "S_14017", "S_14018", "S_14019", "S_14020", "S_14021", "S_14022", "S_14025", "S_14027" });
			break;
		case AreaItems.A_0015:
			list = new List<string>(new string[]{
				"S_15003", "S_15004", "S_15005", "S_15006", "S_15007", "S_15008", "S_15009", "S_15012", "S_15015", "S_15020" });
			break;
		case AreaItems.A_0016:
			list = new List<string>(new string[]{
				"S_16022", "S_16004", "S_16005", "S_16006", "S_16007", "S_16008", "S_16009", "S_16010", "S_16011", "S_16012", "S_16013" });
			break;
		case AreaItems.A_0017:
			list = new List<string>(new string[]{
				"S_17002", "S_17003", "S_17004", "S_17005", "S_17006", "S_17007", "S_17008", "S_17009", "S_17010", "S_17011", "S_17014", "S_17058" });
			break;
		case AreaItems.A_0018:
			list = new List<string>(new string[]{
				"S_18001", "S_18004", "S_18007", "S_18008", "S_18009", "S_18011", "S_18012", "S_18013", "S_18014", "S_18015", "S_18018", "S_18023", "S_18024" });
			break;
		}

		foreach(string str in list)
		{
			if(name.Equals(str))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Decides whether a Stuff dish is consumed after a bowl accepts it. Same exact-name lookup per
	/// area as CheckDestoryObject, but with its own lists.
	/// </summary>
	private bool DestoryStuffFromCollisionBowl(string name)
	{
		List<string> list = null;
		
		switch(GameExtern.Instance.AreaItem)
		{
		case AreaItems.A_0001:
			list = new List<string>(new string[]{
				"S_1002", "S_1005", "S_1006" });
			break;
		case AreaItems.A_0002:
			list = new List<string>(new string[]{
				"S_2005", "S_2006", "S_2007", "S_2008" });
			break;
		case AreaItems.A_0003:
			list = new List<string>(new string[]{
				"S_3002", "S_3003", "S_3004", "S_3008", "S_3009", "S_3010"});
			break;
		case AreaItems.A_0004:
			list = new List<string>(new string[]{
				"S_4002", "S_4003", "S_4004", "S_4005", "S_4006", "S_4007", "S_4008", "S_4009", "S_4010", "S_4011" });
			break;
		case AreaItems.A_0005:
			list = new List<string>(new string[]{
				"S_5003", "S_5005", "S_5007", "S_5008", "S_5009", "S_5010", "S_5013", "S_5014", "S_5015" });
			break;
		case AreaItems.A_0006:
			list = new List<string>(new string[]{
				"S_6010", "S_6011", "S_6012" });
			break;
		case AreaItems.A_0007:
			list = new List<string>(new string[]{
				"S_7002", "S_7005", "S_7008", "S_7013", "S_7014", "S_7015", "S_7016", "S_7017", "S_7018" });
			break;
		case AreaItems.A_0008:
			list = new List<string>(new string[]{
				"S_8008", "S_8009", "S_8010", "S_8011", "S_8012", "S_8013", "S_8015", "S_8016", "S_8017", "S_8020", "S_8021" });
			break;
		case AreaItems.A_0009:
			list = new List<string>(new string[]{
				"S_9001", "S_9002", "S_9003", "S_9004", "S_9005", "S_9006", "S_9007", "S_9008", "S_9011", "S_9014", "S_9017" });
			break;
		case AreaItems.A_0010:
			list = new List<string>(new string[]{
				"S_10003", "S_10004", "S_10005", "S_10006", "S_10007", "S_10008", "S_10009","S_10010", "S_10013", "S_10016",
				"S_10019", "S_10020", "S_10022", "S_10023", "S_10024", "S_10026" });
			break;
		case AreaItems.A_0011:
			list = new List<string>(new string[]{
				"S_11007", "S_11008", "S_11009", "S_11010", "S_11011", "S_11012", "S_11013", "S_11014", "S_11015", "S_11016", "S_11017", "S_11026", "S_11028", "S_11029" });
			break;
		case AreaItems.A_0012:
			list = new List<string>(new string[]{
				"S_12001", "S_12002", "S_12004", "S_12005", "S_12006", "S_12007", "S_12008", "S_12011", "S_12018" });
			break;
		case AreaItems.A_0013:
			list = new List<string>(new string[]{
				"S_13001", "S_13002", "S_13003", "S_13004", "S_13005", "S_13006", "S_13007", "S_13010", "S_13011", "S_13014", "S_13064" });
			break;
		case AreaItems.A_0014:
			list = new List<string>(new string[]{
				"S_14002", "S_14005", "S_14010", "S_14013", "S_14016", "S_14017", "S_14018", "S_14019", "S_14020", "S_14021", "S_14022" });
			break;
		case AreaItems.A_0015:
			list = new List<string>(new string[]{
				"S_15002", "S_15004", "S_15005", "S_15006", "S_15007", "S_15008", "S_15010", "S_15013", "S_15015", "S_15020" });
			break;
		case AreaItems.A_0016:
			list = new List<string>(new string[]{
				"S_16002", "S_16009", "S_16010", "S_16011", "S_16012", "S_16013" });
			break;
		case AreaItems.A_0017:
			list = new List<string>(new string[]{
				"S_17002", "S_17003", "S_17004", "S_17005", "S_17006", "S_17007", "S_17008", "S_17009", "S_17010", "S_17011", "S_17014" });
			break;
		case AreaItems.A_0018:
			list = new List<string>(new string[]{
			    "S_18007", "S_18008", "S_18009", "S_18011", "S_18012", "S_18013", "S_18014", "S_18015", "S_18016", "S_18018", "S_18019", "S_18022", "S_18023", "S_18024" });
			break;
		}
		
		foreach(string str in list)
		{
			if(name.Equals(str))
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Drop handling for dough tables. It acts only on the table that is the current drop target
	/// and only for held objects that carry a DoughBowl.
	/// </summary>
	public bool CollisionDoughTable(List<DoughTable> list)
	{
		for(int i = 0; i < list.Count; ++i)
		{
			if(list[i].gameObject == m_CollisionObj)
			{
				DoughBowl doughbowl = m_SelectObj.GetComponent<DoughBowl>();
				if(doughbowl == null)
				{
					continue;
				}
				
				// On success the bowl is handed over rather than destroyed, so the callback
				// component is removed after "success" and later callbacks cannot fire.
				bool collision = list[i].Collision(doughbowl, list[i].m_TableID);
				if(collision)
				{
					MyCallBack callback = doughbowl.gameObject.GetComponent<MyCallBack>();
					if(callback != null)
					{
						callback.ActionCallBack("success");
						Destroy(callback);
					}
					
					doughbowl.SetDoughBowlMotion(DOUGH_BOWL_MOTION.END);
					doughbowl.ClearDoughTable();

					// The pizza shop takes ownership of the bowl for this table ID. The selection
					// is cleared without destroying the object.
					ThemeManager.Instance.m_PizzaShop.SetFullDoughTable(list[i].m_TableID, doughbowl);
					m_SelectObj = null;
					Sound.Play(SND.PIZZA_MOVE_1_SND);
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Drop handling for bowls. Only the bowl that is the current drop target is tried; a non-None
	/// result is returned as the item the bowl accepted.
	/// </summary>
	public StuffItems CheckCollisionBowl(List<Bowl> list)
	{
		for(int i = 0; i < list.Count; ++i)
		{
			if(list[i].gameObject == m_CollisionObj)
			{
				StuffItems collision = list[i].Collision(m_SelectObj);
				if(collision != StuffItems.None)
				{
					// "S_" names are consumed only if listed for the area, while "M_" names are
					// always consumed. An accepted dish that is not consumed stays selected.
					if(m_SelectObj.name.Contains("S_"))
					{
						if(DestoryStuffFromCollisionBowl(m_SelectObj.name))
						{
							DeleteSelectObj("success");
						}
					}
					else if(m_SelectObj.name.Contains("M_"))
					{
						DeleteSelectObj("success");
					}

					return collision;
				}
			}
		}

		return StuffItems.None;
	}

	/// <summary>
	/// Like CheckCollisionBowl for dough bowls, but only listed "S_" items are consumed.
	/// </summary>
	public StuffItems CheckCollisionDoughBowl(List<DoughBowl> list)
	{
		for(int i = 0; i < list.Count; ++i)
		{
			if(list[i].gameObject == m_CollisionObj)
			{
				StuffItems collision = list[i].Collision(m_SelectObj);
				if(collision != StuffItems.None)
				{
					if(m_SelectObj.name.Contains("S_"))
					{
						if(DestoryStuffFromCollisionBowl(m_SelectObj.name))
						{
							DeleteSelectObj("success");
						}
					}

					return collision;
				}
			}
		}
		
		return StuffItems.None;
	}

	/// <summary>
	/// Reuses an existing Rigidbody2D or adds one, then sets it kinematic with zero gravity.
	/// </summary>
	private void AddRigidbody(GameObject obj)
	{
		Rigidbody2D rigidbody = obj.GetComponent<Rigidbody2D>();
		if(rigidbody == null)
		{
			rigidbody = obj.AddComponent<Rigidbody2D>();
		}

		if(rigidbody)
		{
			rigidbody.isKinematic = true;
			rigidbody.gravityScale = 0.0f;
		}
	}

	/// <summary>
	/// Destroy is deferred by Unity until the end of the frame, so the body still exists for the
	/// rest of this one.
	/// </summary>
	private void RemoveRigidbody(GameObject obj)
	{
		Rigidbody2D rigidbody = obj.GetComponent<Rigidbody2D>();
		if(rigidbody)
		{
			Destroy(rigidbody);
		}
	}

	/// <summary>
	/// Adds a fresh trigger BoxCollider2D with the offset and size last saved by RemoveBoxCollider.
	/// </summary>
	private void AddBoxCollider(GameObject obj)
	{
		BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
		if(box)
		{
			box.offset = m_OffSet;
			box.size = m_Size;
			box.isTrigger = true;
		}
	}

	/// <summary>
	/// Saves the collider's offset and size into the shared fields before destroying it, so a later
	/// AddBoxCollider can recreate the same shape.
	/// </summary>
	private void RemoveBoxCollider(GameObject obj)
	{
		BoxCollider2D box = obj.GetComponent<BoxCollider2D>();
		if(box)
		{
			m_OffSet = box.offset;
			m_Size = box.size;
			
			Destroy(box);
		}
	}

	/// <summary>
	/// Instantiates the area prefab named by the stuff ID and attaches a Stuff component
	/// initialised with info. The object is returned to the caller.
	/// </summary>
	public GameObject CreateSauce(StuffInfo info)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());
		GameObject obj = (GameObject)Instantiate(prefab);
		MyAssetBundle.ChangeShader(obj);

		Stuff stuff = obj.AddComponent<Stuff>();
		stuff.InitStuff(info);
		
		return obj;
	}

	/// <summary>
	/// Spawns the UI marker of an enabled stuff item as a Spine object. It loops "wait" and picks
	/// the skin named by the item's level, e.g. level 2 uses skin "2".
	/// </summary>
	protected void LoadSauceUIFromSpine(AreaItems area, int stage, StuffItems item)
	{
		if(!JsonParse.Instance.IsEnableItem(area, stage, item))
		{
			return;
		}

		string name = "UI_" + item.ToString();
		
		GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), name);
		GameObject obj = (GameObject)Instantiate(prefab);
		MyAssetBundle.ChangeShader(obj);
		obj.name = name;

		StuffInfo info = m_Info.GetInfo(item);

		SkeletonAnimation animation = obj.GetComponent<SkeletonAnimation>();
		animation.state.SetAnimation(0, "wait", true);
		animation.skeleton.SetSkin(info.Lv.ToString());
	}

	/// <summary>
	/// Spawns the tk2d UI marker of a stuff item. Enabled items show
	/// "UI_&lt;item&gt;_&lt;level&gt;"; disabled ones appear only with show_not_open, named
	/// "NotOpenStuff" and showing the "_0" sprite. The instance is not stored.
	/// </summary>
	protected void LoadSauceUI(AreaItems area, int stage, StuffItems item, bool show_not_open = false)
	{
		GameObject prefab = null;
		GameObject obj = null;
		
		if(JsonParse.Instance.IsEnableItem(area, stage, item))
		{
			string name = "UI_" + item.ToString();
			
			prefab = MyAssetBundle.LoadPrefab(area.ToString(), name);
			obj = (GameObject)Instantiate(prefab);
			MyAssetBundle.ChangeShader(obj);
			tk2dSprite temp = obj.GetComponent<tk2dSprite>();
			obj.name = name;
			
			StuffInfo info = m_Info.GetInfo(item);

			// e.g. an item at level 3 shows the sprite "UI_<item>_3".
			string sprite = name + "_" + info.Lv;
			temp.SetSprite(sprite);
		}
		else if(show_not_open)
		{
			prefab = MyAssetBundle.LoadPrefab(area.ToString(), "UI_" + item.ToString());
			obj = (GameObject)Instantiate(prefab);
			MyAssetBundle.ChangeShader(obj);
			tk2dSprite temp = obj.GetComponent<tk2dSprite>();
			obj.name = "NotOpenStuff";

			string sprite = "UI_" + item.ToString() + "_0";
			temp.SetSprite(sprite);
		}
	}

	/// <summary>
	/// Bowl version of LoadSauceUI. It returns true only when the bowl is enabled; the not-open
	/// placeholder returns false.
	/// </summary>
	protected bool LoadSauceUI(AreaItems area, int stage, BowlItems item, bool show_not_open = false)
	{
		bool ret = false;
		GameObject prefab = null;
		GameObject obj = null;

		if(JsonParse.Instance.IsEnableItem(area, stage, item))
		{
			string name = "UI_" + item.ToString();

			prefab = MyAssetBundle.LoadPrefab(area.ToString(), name);
			obj = (GameObject)Instantiate(prefab);
			MyAssetBundle.ChangeShader(obj);
			tk2dSprite temp = obj.GetComponent<tk2dSprite>();
			obj.name = name;

			int lv = 0;

			// 스페셜 비밤접시 컨베이어는 연결된 기계의 운영 레벨을 사용
			if(item == BowlItems.B_13001)
			{
				// This bowl takes its sprite level from machine M_13001's operation level instead
				// of its own info.
				lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_13001.ToString());
			}
			else
			{
				BowlInfo info = m_Info.GetInfo(item);
				lv = info.Lv;
			}
			temp.SetSprite(name + "_" + lv);

			ret = true;
		}
		else if(show_not_open)
		{
			prefab = MyAssetBundle.LoadPrefab(area.ToString(), "UI_" + item.ToString());
			obj = (GameObject)Instantiate(prefab);
			MyAssetBundle.ChangeShader(obj);
			tk2dSprite temp = obj.GetComponent<tk2dSprite>();
			obj.name = "NotOpenBowl";

			string name = "UI_" + item.ToString() + "_0";
			temp.SetSprite(name);
		}

		return ret;
	}

	/// <summary>
	/// Called when the dragged object enters a trigger. It keeps one drop target, preferring
	/// whichever candidate is nearer to the dragged object.
	/// </summary>
	public void TriggerEnter(GameObject moveObj, GameObject triggerObj)
	{
		// The dragged object itself can never be its own drop target.
		if(moveObj == m_CollisionObj)
		{
			// 이동시키는 그릇이 삼각지대에 걸리는 경우
			m_CollisionObj = null;
		}
		
		// 삼각지대안에 한개의 그릇이 들어있는 경우
		if(m_CollisionObj == null)
		{
			// The target is notified by SendMessage, so it needs a "Selected" receiver.
			m_CollisionObj = triggerObj;
			triggerObj.SendMessage("Selected");
		}
		else
		{   // 두개의 그릇이 들어 온 경우
			// Ties go to the newcomer; e.g. a current target 40 away and a new one 30 away
			// switches to the new one. The old target is notified through TriggerExit.
			float beforeDistance = Vector2.Distance(m_CollisionObj.transform.position, moveObj.transform.position);
			float currentDistance = Vector2.Distance(triggerObj.transform.position, moveObj.transform.position);
			if(Mathf.Abs(currentDistance) <= Mathf.Abs(beforeDistance))
			{   // 거리가 더 가까운 그릇을 충돌 그릇으로 선정
				TriggerExit(m_CollisionObj);
				m_CollisionObj = triggerObj;
				triggerObj.SendMessage("Selected");
			}
		}
	}
	
	/// <summary>
	/// Sends "UnSelected" to any non-null object, even one that is not the current target, but
	/// clears m_CollisionObj only when it matches.
	/// </summary>
	public void TriggerExit(GameObject obj)
	{
		if(obj != null)
		{
			obj.SendMessage("UnSelected");
		}
		
		if(m_CollisionObj == obj)
		{
			m_CollisionObj = null;
		}
	}

	/// <summary>
	/// Picks up the first bowl in list order whose truncated distance from the pointer is below 100
	/// units and whose name is not exception. It returns true when one is found, even if
	/// SelectObject then refuses it.
	/// </summary>
	protected bool FindNearObject(List<Bowl> list, string exception = "")
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		int index = -1;
		// Both limits are 100, and the loop breaks at the first match, so the earliest bowl in
		// range wins rather than the closest.
		int nearDistance = 100;
		int maxDistance = 100;

		for(int i = 0; i < list.Count; ++i)
		{
			if(list[i].gameObject.name.Equals(exception))
			{
				continue;
			}

			if (list[i].gameObject)
			{
				int distance = (int)Vector2.Distance(pos, list[i].gameObject.transform.position);
				if (distance >= maxDistance)
				{
					continue;
				}

				if (distance < nearDistance)
				{
					nearDistance = distance;
					index = i;
					break;
				}
			}
		}

		if(index == -1)
		{
			return false;
		}

		SelectObject(list[index].gameObject);

		return true;
	}

	/// <summary>
	/// Builds the normal-mode clear request and queues it on VirtualServer. The reply goes to
	/// RecvNormalStageClearPacket.
	/// </summary>
	private void SendNormalStageClearPacket()
	{
		if(m_bSendStageClear)
		{
			return;
		}
		
		m_GameUI.DeleteWarning();
		m_bSendStageClear = true;
		AreaStruct item = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
		// The time-bonus payout is subtracted from coins; e.g. 1500 coins, 10 s left and 20 per
		// second send 1500 - 200 = 1300.
		int tiptime = m_TimeBonus * item.TimeBonus;
		int score = m_TotalCoin - tiptime;
		
		// Each request is a new GameObject carrying a Request component; DoneFun receives the
		// parsed reply and error.
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertInt(GameExtern.Instance.NormalStage , "stage");
		request.JsonInsertInt(score , "score");
		request.JsonInsertInt(m_TimeBonus, "remaining");			// 남은시간(TIP)
		request.JsonInsertString(GameExtern.Instance.m_szUseOnceItem, "item_id");
		request.JsonInsertString(GameExtern.Instance.m_szUseFreeItem, "spcial_id");
		request.JsonInsertInt(m_TotalVitamin, "add_energy");				// 얻은 비타민 개수
        request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
        request.JsonInsertString(GetResultData(), "result");
		request.DoneFun = (RecvNormalStageClearPacket);
		request.m_nCmd = Cmds.NORMAL_STAGE_CLEAR;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Handles the normal clear reply. On success it updates friend data, sends tracking events and
	/// opens the result popup with local mail; a network error offers a retry, and other errors
	/// return to the title.
	/// </summary>
	private void RecvNormalStageClearPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
		case Errors.NO_ERROR:
			{
				// Reads the first entry of the response's stage array for the stored score and the
				// stage number.
				int oldscore 	= response["stage"][0]["score"].AsInt;
				int stage 		= response["stage"][0]["stage"].AsInt;
				int event_gem 	= response["user"]["event_gem"].AsInt;
				int event_coin 	= response["user"]["event_coin"].AsInt;
				int add_energy	= response["user"]["add_energy"].AsInt;
				
				// ObnenixFriend
				if(ObnenixSDKManager.Instance.Login)
				{
					// Friend data is updated only when the SDK login is active and it returns the
					// player's own record.
					ObnenixFriend user = ObnenixSDKManager.Instance.GetObnenixMyInfo();
					if(user != null)
					{
						user.SetScore(GameExtern.Instance.AreaItem, stage, oldscore);
						user.SetMap(GameExtern.Instance.AreaItem, m_Model.GetStageModel().GetClearStage());
						user.UpdateStages(GameExtern.Instance.AreaItem);
					}
				}

				// Area A_0003 stages 1 to 5 each send one tutorial progress event; other stages
				// send none.
				if (GameExtern.Instance.AreaItem == AreaItems.A_0003)
				{
					switch(GameExtern.Instance.NormalStage)
					{
					case 1:
						TnkAdsManager.Instance.ActionCompleted("lv1");
						JsonData jsonData1 = new JsonData();
						jsonData1.Clear();
						jsonData1.Add("Log", "tutorial_4");
						KochavaManager.Instance.SendRetention("firstTimeExperience", jsonData1);
						break;
					case 2:
						TnkAdsManager.Instance.ActionCompleted("lv2");
						JsonData jsonData2 = new JsonData();
						jsonData2.Clear();
						jsonData2.Add("Log", "tutorial_8");
						KochavaManager.Instance.SendRetention("firstTimeExperience", jsonData2);
						break;
					case 3:
						TnkAdsManager.Instance.ActionCompleted("lv3");
						JsonData jsonData3 = new JsonData();
						jsonData3.Clear();
						jsonData3.Add("Log", "tutorial_10");
						KochavaManager.Instance.SendRetention("firstTimeExperience", jsonData3);
						break;
					case 4:
						TnkAdsManager.Instance.ActionCompleted("lv4");
						JsonData jsonData4 = new JsonData();
						jsonData4.Clear();
						jsonData4.Add("Log", "tutorial_12");
						KochavaManager.Instance.SendRetention("firstTimeExperience", jsonData4);
						break;
					case 5:
						TnkAdsManager.Instance.ActionCompleted("lv5");
						JsonData jsonData5 = new JsonData();
						jsonData5.Clear();
						jsonData5.Add("Log", "tutorial_13");
						KochavaManager.Instance.SendRetention("firstTimeExperience", jsonData5);
						break;
					}
				}
				
				// 고코아톡: 일반모드 스테이지 클리어 리텐션지표 전송
				string log = string.Format("theme_{0}-{1}", GameExtern.Instance.GetThemaIndex(GameExtern.Instance.AreaItem), GameExtern.Instance.NormalStage);
				// The retention label combines theme index and stage; e.g. theme 2, stage 3 gives
				// "theme_2-3".
				JsonData jsonData6 = new JsonData();
				jsonData6.Clear();
				jsonData6.Add("Log", log);
				KochavaManager.Instance.SendRetention("retention", jsonData6);
				
				AreaStruct area = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
				int tip = m_TimeBonus * area.TimeBonus;
				// The popup score also removes the tip total; e.g. 1500 coins, 100 tips and a 200
				// time payout show 1200.
				int score = m_TotalCoin - m_TotalTip - tip;

				// Shop BGM and effects are paused before the popup opens.
				ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.BGM);
				ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.EFFECT);

				ResultPopup.Instance.Init(score, m_TotalTip, tip, 0, m_OldStar, m_OldScore,
					event_gem, event_coin, 0, CustomerManager.Instance.IsNotService(), add_energy);
				// Queues every local mail configured for this area and the stage the server
				// returned.
				SendLocalMail(GameExtern.Instance.AreaItem, stage);
			}
			break;
		// The retry path clears m_bSendStageClear and sends again for the current mode; declining
		// goes to the stage scene.
		case Errors.UNSTABLE_NETWORK:
			GameExtern.ConfirmBox(Extern.GetMsg("RETRY_RESULT_PACKET"), ReSendStageClearPacket, GoStageScene);
			break;
		default:
			string strLog = string.Format("Error: {0},{1},{2}", ModelManager.Instance.GetUserData().UserID, GameSetting.VERSION, error);
			GameExtern.OkBox(strLog, GoTitleScene);
			break;
		}
	}

	/// <summary>
	/// Master-mode version of the clear request. It differs from the normal one only in the stage
	/// field and the command.
	/// </summary>
	private void SendMasterStageClearPacket()
	{
		if(m_bSendStageClear)
		{
			return;
		}

		m_GameUI.DeleteWarning();
		m_bSendStageClear = true;
		AreaStruct item = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
		int tiptime = m_TimeBonus * item.TimeBonus;
		int score = m_TotalCoin - tiptime;
		
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertInt(GameExtern.Instance.MasterStage, "stage");
		request.JsonInsertInt(score, "score");
		request.JsonInsertInt(m_TimeBonus, "remaining");			// 남은시간(TIP)
		request.JsonInsertString(GameExtern.Instance.m_szUseOnceItem, "item_id");
		request.JsonInsertString(GameExtern.Instance.m_szUseFreeItem, "spcial_id");
		request.JsonInsertInt(m_TotalVitamin, "add_energy");				// 얻은 비타민 개수
        request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
        request.JsonInsertString(GetResultData(), "result");
		request.DoneFun = (RecvMasterStageClearPacket);
		request.m_nCmd = Cmds.MASTER_STAGE_CLEAR;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Handles the master clear reply. Besides the popup and mail, it marks the challenge stage
	/// clear locally and sends analytics.
	/// </summary>
	private void RecvMasterStageClearPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
		case Errors.NO_ERROR:
			// The stage index comes from the reply; the retention label below uses the local
			// MasterStage.
			int oldscore 			= response["stage"][0]["score"].AsInt;
			int stage 				= response["stage"][0]["stage"].AsInt;
			int event_gem 			= response["user"]["event_gem"].AsInt;
			int event_coin 			= response["user"]["event_coin"].AsInt;
			int event_tiara 		= response["user"]["event_tiara"].AsInt;
			int	add_tiara			= response["user"]["add_tiara"].AsInt;
			int add_energy			= response["user"]["add_energy"].AsInt;
			
			{
				AreaStruct area = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
				int tip = m_TimeBonus * area.TimeBonus;
				int score = m_TotalCoin - m_TotalTip - tip;

				ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.BGM);
				ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.EFFECT);

				ResultPopup.Instance.Init(score, m_TotalTip, tip, add_tiara, m_OldStar, m_OldScore,
					event_gem, event_coin, event_tiara, CustomerManager.Instance.IsNotService(), add_energy);
				SendLocalMail(GameExtern.Instance.AreaItem, stage);
			}

			// LocalModel
			ModelManager.Instance.GetStageModel().SetClearMasterChallengeStage(stage);
			
			// GameAnalytics
			int add_gem = response["user"]["add_gem"].AsInt;
			// The clear counts as passed when the returned score reaches the first star threshold
			// of that master stage.
			bool pass = true;
			if (oldscore < JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, stage).Stars[0])
			{
				pass = false;
			}
			int addConys = response["user"]["add_coin"].AsInt;
			GameAnalyticsManager.Instance.GAMoenyGetLog("level ending page", "MasterGame", "Conys", addConys);
			// Reward logs are sent only for positive amounts, while the base coin gain is logged
			// every time.
			if (event_gem > 0) GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "MasterGame", "Gems", event_gem);
			if (event_coin > 0) GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "MasterGame", "Conys", event_coin);
			if (event_tiara > 0) GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "MasterGame", "Tiara", event_tiara);
			GameAnalyticsManager.Instance.GAStageFinishLog("master", GameExtern.Instance.AreaItem, stage, add_gem, oldscore, pass);
			
			// 고코아톡: 마스터모드 스테이지 클리어 리텐션지표 전송
			string log = string.Format("themeM_{0}-{1}", GameExtern.Instance.GetThemaIndex(GameExtern.Instance.AreaItem), GameExtern.Instance.MasterStage);
			JsonData jsonData = new JsonData();
			jsonData.Clear();
			jsonData.Add("Log", log);
			KochavaManager.Instance.SendRetention("retention", jsonData);
			break;
		case Errors.UNSTABLE_NETWORK:
			GameExtern.ConfirmBox(Extern.GetMsg("RETRY_RESULT_PACKET"), ReSendStageClearPacket, GoStageScene);
			break;
		default:
			string strLog = string.Format("Error: {0},{1},{2}", ModelManager.Instance.GetUserData().UserID, GameSetting.VERSION, error);
			GameExtern.OkBox(strLog, GoTitleScene);
			break;
		}
	}

	/// <summary>
	/// Ranking version of the clear request. It adds the event code and sends neither the in-game
	/// event codes nor the result data.
	/// </summary>
	private void SendRankingStageClearPacket()
	{
		if(m_bSendStageClear)
        {
            return;
        }

		m_GameUI.DeleteWarning();
		m_bSendStageClear = true;
		AreaStruct item = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
		int tiptime = m_TimeBonus * item.TimeBonus;
		int score = m_TotalCoin - tiptime;
		
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertInt(GameExtern.Instance.RankingStage, "stage");
		request.JsonInsertInt(score, "score");
		request.JsonInsertInt(m_TimeBonus, "remaining");			// 남은시간(TIP)
		request.JsonInsertString(GameExtern.Instance.m_szUseOnceItem, "item_id");
		request.JsonInsertString(GameExtern.Instance.m_szUseFreeItem, "spcial_id");
		request.JsonInsertInt(m_TotalVitamin, "add_energy");				// 얻은 비타민 개수
		request.DoneFun = (RecvRankingStageClearPacket);
		request.m_nCmd = Cmds.RANKING_STAGE_END;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Handles the ranking reply. A non-zero star count counts as success, and each ranking error
	/// code maps to its own message and destination scene.
	/// </summary>
	private void RecvRankingStageClearPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
		case Errors.NO_ERROR:
			{
				int score 			= response["score"]["score"].AsInt;
				int star 			= response["score"]["star"].AsInt;
				
				// Passed values are the server score, that score minus m_TotalTip, and the tip
				// total.
				RankingResultPopup.GetClass().InitData(response, star != 0, score, (score - m_TotalTip), m_TotalTip, star);
				
				// GameAnalytics
				bool pass = true;
				if (star <= 0)
				{
					pass = false;
				}
				
				GameAnalyticsManager.Instance.GAStageFinishLog("ranking",
					GameExtern.Instance.AreaItem, GameExtern.Instance.RankingStage, 0, score, pass);
				GameAnalyticsManager.Instance.GAMoenyGetLog("world chef",
					"WorldChef", "Medal", star);
			}
			break;
		case Errors.UNSTABLE_NETWORK:
			GameExtern.ConfirmBox(Extern.GetMsg("RETRY_RESULT_PACKET"), ReSendStageClearPacket, GoToRankingScene);
			break;
		case Errors.RANKING_CLOSE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoTitleScene);
			break;
		case Errors.RANKING_FINSHED:
			GameExtern.OkBox(Extern.GetMsg("RANKING_ETCPOPUP_MENT8"), GoToRankingScene);
			break;
		case Errors.RANKING_NOT_OPEN_AREA:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_OPEN_AREA"), GoTitleScene);
			break;
		case Errors.NOT_TRY_PRE_STAGE:
			GameExtern.OkBox(Extern.GetMsg("NOT_TRY_PRE_STAGE"), GoTitleScene);
			break;
		case Errors.RANKING_NOT_REGIST:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_REGIST"), GoTitleScene);
			break;
		case Errors.RANKING_NOT_TRYING_MODE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_TRYING_MODE"), GoTitleScene);
			break;
		case Errors.MISMATCH_TRY_STAGE:
			GameExtern.OkBox(Extern.GetMsg("MISMATCH_TRY_STAGE"), GoTitleScene);
			break;
		default:
			string strLog = string.Format("Error: {0},{1},{2}", ModelManager.Instance.GetUserData().UserID, GameSetting.VERSION, error);
			GameExtern.OkBox(strLog, GoTitleScene);
			break;
		}
	}

	/// <summary>
	/// Named wrapper so it can be passed as a box callback.
	/// </summary>
	private void GoTitleScene()
	{
		Extern.GoTitleScene();
	}

	private void GoToRankingScene()
	{
		Extern.GoScene(SCENE.RANKING_LOBBY, SCENE.GAME);
	}

	/// <summary>
	/// The area argument is not used; the lookup takes the current area instead.
	/// </summary>
	private void SendLocalMail(AreaItems area, int stage)
	{
		List<LocalMailID> list = JsonParse.Instance.FindLocalMail(GameExtern.Instance.AreaItem, stage);
		for(int i = 0; i < list.Count; ++i)
		{
			ModelManager.Instance.GetMailManager().NewLocalMail(list[i]);
		}
	}

	/// <summary>
	/// Lifts the one-send guard so the retry can go through.
	/// </summary>
	private void ReSendStageClearPacket()
	{
		m_bSendStageClear = false;
		SendStageClearPacket();
	}

	/// <summary>
	/// Sends the clear request for the active mode; a mode outside the three cases sends nothing.
	/// </summary>
	private void SendStageClearPacket()
	{
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			SendNormalStageClearPacket();
			break;
		case GameMode.MASTER:
			SendMasterStageClearPacket();
			break;
		case GameMode.RANKING:
			SendRankingStageClearPacket();
			break;
		}
	}
	
	private void GoStageScene()
	{
		Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
	}

	/// <summary>
	/// Sums one upgrade attribute over the area's interior items, i.e. the list with tag "I". Items
	/// at level 0 add nothing; e.g. two items at play-time levels 2 and 0 add only the first item's
	/// level-2 value.
	/// </summary>
	public int GetInteirorValue(UpgradeAttribute attr)
	{
		int ret = 0;

		List<ItemStruct> list = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "I");
		foreach (ItemStruct item in list)
		{
			int lv = 0;
			switch(attr)
			{
			case UpgradeAttribute.PlayTime:
				lv = m_Model.GetItemData().GetPlaytimeLv(item.ID);
				if (lv > 0)
				{
					ret += JsonParse.Instance.GetUpgradePlaytime(item.ID, lv).Value;
				}
				break;
			case UpgradeAttribute.WaitTime:
				lv = m_Model.GetItemData().GetWaittimeLv(item.ID);
				if (lv > 0)
				{
					ret += JsonParse.Instance.GetUpgradeWaittime(item.ID, lv).Value;
				}
				break;
			case UpgradeAttribute.Bonus:
				lv = m_Model.GetItemData().GetBonusLv(item.ID);
				if (lv > 0)
				{
					ret += JsonParse.Instance.GetUpgradeBonus(item.ID, lv).Value;
				}
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Scans all child SpriteRenderers for exact names; if a name repeats, the last one found is
	/// kept.
	/// </summary>
	protected void SetBgEffectObj(GameObject obj)
	{
		SpriteRenderer[] renderers = obj.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer renderer in renderers)
		{
			if(renderer.name.Equals("Hall_Back"))
			{
				m_BgBack = renderer;
			}
			if(renderer.name.Equals("Hall_Back_Front"))
			{
				m_BgFront = renderer;
			}
		}
	}
	
	/// <summary>
	/// Two-stage background change driven by play time. With a max of 100: below 50 the front is
	/// hidden; from 50 to 70 hall_back_1 fades in; from 70 to 90 hall_back_1 becomes the back and
	/// hall_back_2 fades in; from 90 on the front is opaque.
	/// </summary>
	protected void CheckBgEffect()
	{
		if(m_GameUI == null)
		{
			return;
		}
		
		float first = m_GameUI.m_MaxPlayTime * 0.5f;
		float second = m_GameUI.m_MaxPlayTime * 0.7f;
		float third = m_GameUI.m_MaxPlayTime * 0.9f;
		// Both fades last 20% of max play time, so each one finishes exactly at its band's end.
		float fTime = m_GameUI.m_MaxPlayTime * 0.2f;
		float sTime = m_GameUI.m_MaxPlayTime * 0.2f;
		
		if(m_GameUI.m_PlayTime >= first && m_GameUI.m_PlayTime < second)
		{
			// Once the second stage has run, the first band shows no front, because the back
			// already holds hall_back_1.
			if(!m_bSecondChange)
			{
				if(!m_bFirstChange)
				{
					m_bFirstChange = true;
					
					m_Alpha = 0.0f;
					m_BgFront.sprite = MyAssetBundle.LoadSprite(GameExtern.Instance.GetAreaString(), "hall_back_1");
					m_BgFront.color = new Color(1.0f, 1.0f, 1.0f, m_Alpha);
				}
				
				// e.g. max 100 and play time 60 give alpha (60 - 50) / 20 = 0.5.
				float now = m_GameUI.m_PlayTime - first;
				float alpha = now / fTime;
				if(alpha >= 1.0f)
				{
					alpha = 1.0f;
				}
				
				// 점점 Font를 보여줌
				m_BgFront.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			}
			else
			{
				m_BgFront.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			}
		}
		else if(m_GameUI.m_PlayTime >= second && m_GameUI.m_PlayTime < third)
		{
			// The swap happens once, on the first frame in this band, and the front restarts
			// transparent.
			if(!m_bSecondChange)
			{
				m_bSecondChange = true;
				
				m_Alpha = 0.0f;
				m_BgBack.sprite = MyAssetBundle.LoadSprite(GameExtern.Instance.GetAreaString(), "hall_back_1");
				m_BgFront.sprite = MyAssetBundle.LoadSprite(GameExtern.Instance.GetAreaString(), "hall_back_2");
				m_BgFront.color = new Color(1.0f, 1.0f, 1.0f, m_Alpha);
			}
			
			float now = m_GameUI.m_PlayTime - second;
			float alpha = now / sTime;
			if(alpha >= 1.0f)
			{
				alpha = 1.0f;
			}
			
			// 점점 Font를 보여줌
			m_BgFront.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		}
		else if(m_GameUI.m_PlayTime >= third)
		{
			m_BgFront.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else
		{
			m_BgFront.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
	}

	/// <summary>
	/// Sends a clear request for normal or master mode with the given score. Remaining time is 0
	/// and the reply goes to RecvStageClearCheatPacket.
	/// </summary>
	public void SendStageClearCheatPacket(int score)
	{
		if(m_bSendStageClear)
		{
			return;
		}
		
		m_GameUI.DeleteWarning();
		m_bSendStageClear = true;
		AreaStruct item = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
		int tiptime = m_TimeBonus * item.TimeBonus;
		int out_score = m_TotalCoin - tiptime;
		
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		// Only normal and master modes set a stage and command here.
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			request.JsonInsertInt(GameExtern.Instance.NormalStage , "stage");
			break;
		case GameMode.MASTER:
			request.JsonInsertInt(GameExtern.Instance.MasterStage , "stage");
			break;
		}
		request.JsonInsertInt(score , "score"); 
		request.JsonInsertInt(0, "remaining");
		request.JsonInsertString(GameExtern.Instance.m_szUseOnceItem, "item_id");
		request.JsonInsertString(GameExtern.Instance.m_szUseFreeItem, "spcial_id");
		request.JsonInsertInt(m_TotalVitamin, "add_energy");				// 얻은 비타민 개수
        request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
        request.JsonInsertString(GetResultData(), "result");
		request.DoneFun = (RecvStageClearCheatPacket);
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			request.m_nCmd = Cmds.NORMAL_STAGE_CLEAR;
			break;
		case GameMode.MASTER:
			request.m_nCmd = Cmds.MASTER_STAGE_CLEAR;
			break;
		}
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Reply handler for SendStageClearCheatPacket. Local master clear and friend updates depend on
	/// the mode, and the popup shows the server score with zero tips and no stored record.
	/// </summary>
	private void RecvStageClearCheatPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
		case Errors.NO_ERROR:
			int oldscore 		= response["stage"][0]["score"].AsInt;
			int stage 			= response["stage"][0]["stage"].AsInt;
			int event_gem 		= response["user"]["event_gem"].AsInt;
			int event_coin 		= response["user"]["event_coin"].AsInt;
			int event_tiara 	= response["user"]["event_tiara"].AsInt;
			int	add_tiara		= response["user"]["add_tiara"].AsInt;
			int add_energy		= response["user"]["add_energy"].AsInt;
			
			// LocalModel
			if(GameExtern.Instance.IsMasterMode)
			{
				ModelManager.Instance.GetStageModel().SetClearMasterChallengeStage(stage);
			}
			
			// ObnenixFriend
			if(GameExtern.Instance.IsNormalMode && ObnenixSDKManager.Instance.Login)
			{
				ObnenixFriend user = ObnenixSDKManager.Instance.GetObnenixMyInfo();
				if(user != null)
				{
					user.SetScore(GameExtern.Instance.AreaItem, stage, oldscore);
					user.SetMap(GameExtern.Instance.AreaItem, m_Model.GetStageModel().GetClearStage());
					user.UpdateStages(GameExtern.Instance.AreaItem);
				}
			}
			
			{
				AreaStruct area = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
				int tip = m_TimeBonus * area.TimeBonus;
				int score = m_TotalCoin - m_TotalTip - tip;
				
				ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.BGM);
				ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.EFFECT);

				ResultPopup.Instance.Init(oldscore, 0, 0, add_tiara, 0, 0,
					event_gem, event_coin, event_tiara, false, add_energy);
				SendLocalMail(GameExtern.Instance.AreaItem, stage);
			}
			break;
		case Errors.UNSTABLE_NETWORK:
			GameExtern.ConfirmBox(Extern.GetMsg("RETRY_RESULT_PACKET"), ReSendStageClearPacket, GoStageScene);
			break;
		default:
			string strLog = string.Format("Error: {0},{1},{2}", ModelManager.Instance.GetUserData().UserID, GameSetting.VERSION, error);
			// Unlike the other handlers, this error box has no follow-up scene.
			GameExtern.OkBox(strLog);
			break;
		}
	}

	/// <summary>
	/// Ranking version that sends the given score with zero remaining time; the reply goes to
	/// RecvRankingStageClearCheatPacket.
	/// </summary>
	public void SendRankingStageClearCheatPacket(int score)
	{
		if(m_bSendStageClear)
		{
			return;
		}
		
		m_GameUI.DeleteWarning();
		m_bSendStageClear = true;

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(m_Model.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertInt(GameExtern.Instance.RankingStage , "stage");
		request.JsonInsertInt(score , "score"); 
		request.JsonInsertInt(0, "remaining");
		request.JsonInsertString(GameExtern.Instance.m_szUseOnceItem, "item_id");
		request.JsonInsertString(GameExtern.Instance.m_szUseFreeItem, "spcial_id");
		request.JsonInsertInt(m_TotalVitamin, "add_energy");				// 얻은 비타민 개수
		request.DoneFun = (RecvRankingStageClearCheatPacket);
		request.m_nCmd = Cmds.RANKING_STAGE_END;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Opens the ranking result with the server score both as total and base, and zero tips. Only
	/// the listed ranking errors show a box.
	/// </summary>
	private void RecvRankingStageClearCheatPacket(JSONNode response, Errors error)
	{
		switch (error)
		{
		case Errors.NO_ERROR:
			{
				int score 			= response["score"]["score"].AsInt;
				int star 			= response["score"]["star"].AsInt;
				
				RankingResultPopup.GetClass().InitData(response, star != 0, score, score, 0, star);
			}
			break;
		case Errors.RANKING_CLOSE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoTitleScene);
			break;
		case Errors.RANKING_FINSHED:
			GameExtern.OkBox(Extern.GetMsg("RANKING_ETCPOPUP_MENT8"), GoToRankingScene);
			break;
		case Errors.RANKING_NOT_OPEN_AREA:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_OPEN_AREA"), GoTitleScene);
			break;
		case Errors.NOT_TRY_PRE_STAGE:
			GameExtern.OkBox(Extern.GetMsg("NOT_TRY_PRE_STAGE"), GoTitleScene);
			break;
		case Errors.RANKING_NOT_REGIST:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_REGIST"), GoTitleScene);
			break;
		case Errors.RANKING_NOT_TRYING_MODE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_TRYING_MODE"), GoTitleScene);
			break;
		case Errors.MISMATCH_TRY_STAGE:
			GameExtern.OkBox(Extern.GetMsg("MISMATCH_TRY_STAGE"), GoTitleScene);
			break;
		}
	}
	
	/// <summary>
	/// Master mode only. It adds val to the gauge, clamps it at 0, and on reaching 100 grants one
	/// random reward and starts the drain.
	/// </summary>
	public void SetCheckScore(int val, int chair_id)
	{
		if(GameExtern.Instance.IsMasterMode)
		{
			m_CheckScore = m_CheckScore + val;
			if(m_CheckScore <= 0.0f)
			{
				m_CheckScore = 0.0f;
			}

			if(m_CheckScore >= 100.0f)
			{
				MASTER_MOTION mm = MASTER_MOTION.GOOD;
				m_CheckScore = 100.0f;
				// Random.Range with ints gives 0 to 99: 0 to 32 fills wait time, 33 to 65 spawns a
				// time effect, and 66 to 99 spawns an appetizer.
				int range = UnityEngine.Random.Range(0, 100);
				if(range < 33)
				{
					// time add bonus
					mm = MASTER_MOTION.TIME;
					Master.Instance.FullWaitTime();
				}
				else if(range >= 33 && range < 66)
				{
					Master.Instance.CreateTimeEffect();
				}
				else
				{
					// appetizer
					if(ThemeManager.Instance.GetAppetizerCount() < MAX_APPETIZER)
					{
						// When MAX_APPETIZER appetizers already exist, the appetizer roll spawns a
						// time effect instead.
						Master.Instance.CreateAppetizer();
					}
					else
					{
						Master.Instance.CreateTimeEffect();
					}
				}

				// The gauge is left at 100 here; zeroing the drained amount makes
				// UpdateReduceMasterScore bring it down.
				ResetCheckScore();
				Master.Instance.SetMasterMotion(mm, chair_id);
			}
		}
	}

	/// <summary>
	/// Starts the gauge drain in master mode; the score itself is not changed here.
	/// </summary>
	public void ResetCheckScore()
	{
		if (GameExtern.Instance.IsMasterMode)
		{
			m_ReduceFrame = 0.0f;
		}
	}

	/// <summary>
	/// Gauge as a fraction; e.g. 75 gives 0.75.
	/// </summary>
	public float GetCheckScorePercent()
	{
		float percent = 0.0f;

		percent = (m_CheckScore / 100.0f);
		
		return percent;
	}

	/// <summary>
	/// Drains 1.25 from the gauge per call until 100 in total has been removed since the last
	/// reset, which takes 80 calls. The score is not clamped here; SetCheckScore clamps it on its
	/// next call.
	/// </summary>
	protected void UpdateReduceMasterScore()
	{
		if(GameExtern.Instance.IsMasterMode)
		{
			if(m_ReduceFrame >= 100.0f)
			{
				m_ReduceFrame = 100.0f;
				return;
			}
			
			m_ReduceFrame = m_ReduceFrame + 1.25f;
			m_CheckScore = m_CheckScore - 1.25f;
		}
	}

	/// <summary>
	/// Plays the named Spine animation once under the "UI Root" object and destroys it after the
	/// animation's length. It returns half that length, e.g. 1.2 s gives 0.6.
	/// </summary>
	public float ShowItemEffect(Vector3 pos, string name)
	{
		GameObject obj_ui_root = GameObject.Find ("UI Root");
		GameObject prefab = Instantiate(Resources.Load ("Prefabs/Effect/ShowItemEffect")) as GameObject;
		prefab.transform.parent = obj_ui_root.transform;
		prefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		prefab.transform.localPosition = pos;
		
		SkeletonAnimation anim = prefab.GetComponent<SkeletonAnimation>();
		anim.state.SetAnimation(0, name, false);
		
		Spine.Animation animation = anim.Skeleton.Data.FindAnimation(name);
		Destroy(prefab, animation.duration);

		return (animation.duration / 2.0f);
	}

	/// <summary>
	/// Records one guest result twice, under the guest's own key and under GuestItems.None as the
	/// running total. Passing GuestItems.None records into the same entry twice.
	/// </summary>
	public void AppendResultData(GuestItems guest, bool service, int cony)
	{
		if (!stageResultData.ContainsKey(GuestItems.None))
		{
			stageResultData.Add(GuestItems.None, new StageResultData(GuestItems.None));
		}
		
		if (!stageResultData.ContainsKey(guest))
		{
			stageResultData.Add(guest, new StageResultData(guest));
		}
		
		stageResultData[GuestItems.None].SetData(service, cony);
		stageResultData[guest].SetData(service, cony);
	}

	/// <summary>
	/// Serialises every guest entry, keyed by the enum name, into one JSON object string for the
	/// clear request's "result" field.
	/// </summary>
	public string GetResultData()
	{
        JSONClass jsonClass = new JSONClass();

		List<GuestItems> resultGuestList = stageResultData.Keys.ToList();
		for (int i = 0; i < resultGuestList.Count; i++)
		{
			jsonClass.Add(resultGuestList[i].ToString(), stageResultData[resultGuestList[i]].GetData());
		}
		
		return jsonClass.ToString();
	}

	/// <summary>
	/// Updates the three input flags for this frame. Touch from finger 0 comes first, and the left
	/// mouse button is used only when no touch flag was set.
	/// </summary>
	protected void CheckTouch()
	{
		m_bDown = false;
		m_bUp = false;
		m_bMove = false;
		
		Touch[] touches = Input.touches;
		foreach(Touch touch in touches)
		{
			// Only the first finger counts. A stationary touch sets no flag, so the mouse checks
			// below still run.
			if (touch.fingerId == 0)
			{
				if(touch.phase == TouchPhase.Began)
				{
					m_bDown = true;
				}
				else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					m_bUp = true;
				}
				else if(touch.phase == TouchPhase.Moved)
				{   // 터치 하고 움직임
					m_bMove = true;
				}
			}
		}
		
		if(!m_bDown && !m_bUp && !m_bMove)
		{
			if (Input.GetMouseButtonDown(0))
			{
				m_bDown = true;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				m_bUp = true;
			}
			else if (Input.GetMouseButton(0))
			{
				// Holding the button counts as a move even when the pointer is still.
				m_bMove = true;
			}
		}
	}
}
