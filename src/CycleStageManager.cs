/*
 * Runs the circular stage-select screen for the current area. It builds the background, shop and
 * character, then fetches item and stage data and hands the current and focus stages to
 * CircleManager. Start loads the visuals first, then begins a chain: SendItemInfoPacket,
 * SendStageInfoPacket and SendStageChallengePacket each either send a request whose callback
 * continues the chain, or skip ahead when local hashes match, and on success the chain ends in
 * SetStageDefaultInfo and LoadStage. Switching between normal and master mode fades the blue
 * background and hides both stage rings; the tween's finish callback then flips GameExtern's mode
 * and shows the matching ring.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using Spine.Unity.Examples;

public class CycleStageManager : MonoBehaviour {
	/// <summary>
	/// Cached instance. The getter finds one in the scene or creates a new GameObject carrying the
	/// component, so Instance never returns null.
	/// </summary>
	private static CycleStageManager _instance = null;
	public static CycleStageManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(CycleStageManager)) as CycleStageManager;
				if(_instance == null)
				{
					GameObject go = new GameObject("CycleStageManager");
					_instance = go.AddComponent(typeof(CycleStageManager)) as CycleStageManager;
				}
			}
			return _instance;
		}
	}
	void OnDestroy()
	{
		// Clearing the cache makes the next Instance access search or create again instead of
		// holding a destroyed object.
		_instance = null;
	}

	/// <summary>
	/// Looping stage music started in Start; ResumeSound starts it again if this handle tests
	/// false.
	/// </summary>
	private Sound m_StageBgm;
	/// <summary>
	/// Sprite named BlueBg inside the area background; it is opaque in normal mode and transparent
	/// in master mode.
	/// </summary>
	private SpriteRenderer m_BlueBg;
	private NormaSkinManager m_StageNorma;

	/// <summary>
	/// Current stage per mode: index 0 is normal and index 1 is master, as LoadStage passes them;
	/// SetStageDefaultInfo fills them.
	/// </summary>
	private int[] m_CurStage = new int[2];
	/// <summary>
	/// Stage each ring should turn to, indexed like m_CurStage. A 0 from Config means unset and
	/// falls back to the current stage.
	/// </summary>
	private int[] m_FocusStage = new int[2];
	/// <summary>
	/// Set false when LoadStage begins and true in CurrentGameMode.
	/// </summary>
	public bool isLoadCompleted;
	/// <summary>
	/// True from the mode button press until DoneUpdateBlueBg finishes the switch.
	/// </summary>
	public bool m_ModeChanging;
	Dictionary<int, StageOpen> m_StageOpenDic = new Dictionary<int, StageOpen>();
	Dictionary<int, string> m_PictureDic = new Dictionary<int, string>();
	void Awake () 
	{
		Extern.UIRootChange_WebGl();
	}
	
	void Start () 
	{
		// LoadStageBg must run before CurrentGameMode or a mode switch, because both read
		// m_BlueBg, which it assigns.
		this.LoadStageBg();
		this.SendItemInfoPacket();
		m_StageBgm = Sound.Play(SND.INTOR_STAGE_SND, true, false);
	}

	public void PauseSound()
	{
		if(m_StageBgm)
		{
			m_StageBgm.Pause();
		}
	}

	/// <summary>
	/// A live handle resumes only when the music setting equals 1; a handle that tests false is
	/// replaced by starting the track anew.
	/// </summary>
	public void ResumeSound()
	{
		if(m_StageBgm)
		{
			if(GameSetting.Instance.Music == 1)
				m_StageBgm.Resume();
		}
		else
		{
			m_StageBgm = Sound.Play(SND.INTOR_STAGE_SND, true, false);
		}
	}
	
	/// <summary>
	/// Acts only in area A_0003, using the current stage of the given mode. Stage 1 with no star on
	/// normal stage 1, stage 2 with slot level 1 of T_3001, or stage 4 with price level 1 of S_3007
	/// starts the matching tutorial and forces the focus stage. Example: current stage 2 with
	/// T_3001 at level 1 starts Stage_1 and focuses stage 2; other stages do nothing.
	/// </summary>
	void CheckTutorial(GameMode mode)
	{
		if(GameExtern.Instance.AreaItem == AreaItems.A_0003)
		{
			switch(m_CurStage[(int)mode])
			{
			case 1:
				if(ModelManager.Instance.GetStageModel().GetNoramlStage(1,AreaItems.A_0003).STAR <= 0)
				{
					UITutorialManager.Instance.InitUITutorialManager("Stage_0", false);
					m_FocusStage[(int)mode] = 1;
				}
				break;
			case 2:
				int lv = ModelManager.Instance.GetItemData().GetSlotLv("T_3001");
				if(lv == 1)
				{
					UITutorialManager.Instance.InitUITutorialManager("Stage_1", false);
					m_FocusStage[(int)mode] = 2;
				}
				break;
			case 4:
				int lv2 = ModelManager.Instance.GetItemData().GetPriceLv("S_3007");
				if(lv2 == 1)
				{
					UITutorialManager.Instance.InitUITutorialManager("Stage_3",false);
					m_FocusStage[(int)mode] = 4;
				}
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Builds the area background from the asset bundle and keeps its BlueBg sprite. It then places
	/// the area's shop prefab from Resources, starts its idle Spine loop and adds the character.
	/// </summary>
	void LoadStageBg()
	{
		GameObject tempPrefab = MyAssetBundle.LoadPrefab("interface", "CircleStageBg_"+(int)GameSetting.Instance.CurWorld);
		GameObject pref = Instantiate(tempPrefab) as GameObject;
		MyAssetBundle.ChangeShader(pref);
		pref.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		SpriteRenderer[] sprite = pref.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer sr in sprite)
		{
			// If several children are named BlueBg, the last one found is kept.
			if(sr.name.Equals("BlueBg"))
				m_BlueBg = sr;
		}

		GameObject worldPrefab = Resources.Load("World/Shop_"+GameExtern.Instance.GetAreaString()) as GameObject;
		GameObject shop = Instantiate(worldPrefab) as GameObject;
		// Areas A_0003 and A_0013 draw the shop at 0.9 scale; every other area draws it at full
		// scale.
		switch(GameExtern.Instance.AreaItem)
		{
			case AreaItems.A_0003:
			case AreaItems.A_0013:
				shop.transform.localScale = new Vector3(0.9f,0.9f,1f);
				break;
			default:
				shop.transform.localScale = new Vector3(1f,1f,1f);
				break;
		}


		 // Per-area shop position. z is -300 in every case, and unlisted areas share A_0004's spot
		 // at (0, 20).
		 switch(GameExtern.Instance.AreaItem)
		{ 
			case AreaItems.A_0001:
				shop.transform.position = new Vector3(6f,66f,-300f);
				break;
			case AreaItems.A_0002:
				shop.transform.position = new Vector3(-1f,33f,-300f);
				break;
			case AreaItems.A_0003:
				shop.transform.position = new Vector3(-19f,35f,-300f);
				break;
			case AreaItems.A_0004:
				shop.transform.position = new Vector3(0f,20f,-300f);
				break;
			case AreaItems.A_0005:
				shop.transform.position = new Vector3(-53f,0f,-300f);
				break;
			case AreaItems.A_0006:
				shop.transform.position = new Vector3(40f,-2f,-300f);
				break;
			case AreaItems.A_0007:
				shop.transform.position = new Vector3(35f,-70f,-300f);
				break;
			case AreaItems.A_0008:
				shop.transform.position = new Vector3(-41f,-106f,-300f);
				break;
			case AreaItems.A_0009:
				shop.transform.position = new Vector3(9f,-56f,-300f);
				break;
			case AreaItems.A_0010:
				shop.transform.position = new Vector3(15f,-70f,-300f);
				break;
			case AreaItems.A_0011:
				shop.transform.position = new Vector3(-10f,-66f,-300f);
				break;
			case AreaItems.A_0012:
				shop.transform.position = new Vector3(-20f,17f,-300f);
				break;
			case AreaItems.A_0013:
				shop.transform.position = new Vector3(-48f,-66f,-300f);
				break;
			case AreaItems.A_0014:
				shop.transform.position = new Vector3(-49f,-51f,-300f);
				break;
			case AreaItems.A_0015:
				shop.transform.position = new Vector3(5f,-43f,-300f);
				break;
			case AreaItems.A_0016:
				shop.transform.position = new Vector3(61f,-17f,-300f);
				break;
			case AreaItems.A_0017:
				shop.transform.position = new Vector3(-57f,-45f,-300f);
				break;
			case AreaItems.A_0018:
				shop.transform.position = new Vector3(-50f,-34f,-300f);
				break;
			default:
				shop.transform.position = new Vector3(0f,20f,-300f);
				 break;
		 } 
		 

		 // Requires the shop prefab to contain a SkeletonAnimation; the wait animation loops on
		 // track 0.
		 SkeletonAnimation ani = shop.GetComponentInChildren<SkeletonAnimation>();
		 ani.state.SetAnimation(0,"2_wait_0",true);

		CreateCircleStageNorma();
	}
	
	/// <summary>
	/// Creates a NormaSkinManager on a new GameObject and builds skin code 3 facing the area's
	/// direction. It shows that skin at the area's position at 0.23 scale and plays the looping
	/// HELLO motion.
	/// </summary>
	private void CreateCircleStageNorma()
	{
		DIR dir = DIR.NONE;
		// The nine listed areas face right; all others face left.
		switch(GameExtern.Instance.AreaItem)
		{			
		case AreaItems.A_0002:
		case AreaItems.A_0003:
		case AreaItems.A_0005:
		case AreaItems.A_0008:
		case AreaItems.A_0011:
		case AreaItems.A_0013:
		case AreaItems.A_0014:
		case AreaItems.A_0017:
		case AreaItems.A_0018:
			dir = DIR.RIGHT;
			break;
		default:
			dir = DIR.LEFT;
			break;
		}
		
		Vector3 posNoraml = GetStageNormaPos(GameExtern.Instance.AreaItem);
		const int currentSkinCode = 3;
		
		GameObject tempSkin1 = new GameObject("StageNormaSkinManager");
		m_StageNorma = tempSkin1.AddComponent(typeof(NormaSkinManager)) as NormaSkinManager;
		m_StageNorma.CreateSkin(new Vector3(0, 0, 0), dir, currentSkinCode, tempSkin1.transform);
		m_StageNorma.ShowWorldNorma(posNoraml, new Vector3(0.23f, 0.23f, 1f), dir, currentSkinCode, null);
		m_StageNorma.SetNormaMotion(NORMA_MOTION.HELLO, true);
	}
	
	/// <summary>
	/// Returns the character position for an area. A_0013/A_0014 and A_0017/A_0018 share spots, and
	/// an unlisted area gets (-3000, 0, 0).
	/// </summary>
	private Vector3 GetStageNormaPos(AreaItems area)
	{
		Vector3 norma_pos = Vector3.zero;
		
		switch(area)
		{
			case AreaItems.A_0001:
				norma_pos = new Vector3(-334, -42, -1);
				break;
		case AreaItems.A_0002:
				norma_pos = new Vector3(57, -140, 0);
				break;
		case AreaItems.A_0003:
				norma_pos = new Vector3(303, -61, -1);
				break;
		case AreaItems.A_0004:
				norma_pos = new Vector3(-275, -65, -1);
				break;
		case AreaItems.A_0005:
				norma_pos = new Vector3(308, -48, 0);
				break;
		case AreaItems.A_0006:
				norma_pos = new Vector3(-280, -58, 0);
				break;
		case AreaItems.A_0007:
				norma_pos = new Vector3(-279, -53, 0);		
				break;
		case AreaItems.A_0008:
				norma_pos = new Vector3(297, -38, 0);
				break;
		case AreaItems.A_0009:
				norma_pos = new Vector3(-273, -79, 0);
				break;
		case AreaItems.A_0010:
				norma_pos = new Vector3(-288, -56, 0);
				break;
		case AreaItems.A_0011:
				norma_pos = new Vector3(206, -44, 0);
				break;
		case AreaItems.A_0012:
				norma_pos = new Vector3(-268, -56, 0);
				break;
		case AreaItems.A_0013:
				norma_pos = new Vector3(270, -56, 0);
				break;
		case AreaItems.A_0014:
				norma_pos = new Vector3(270, -56, 0);
				break;
		case AreaItems.A_0015:
				norma_pos = new Vector3(-247, -71, 0);
				break;
		case AreaItems.A_0016:
				norma_pos = new Vector3(-263, -43, 0);
				break;
		case AreaItems.A_0017:
				norma_pos = new Vector3(264, -75, 0);
				break;
		case AreaItems.A_0018:
				norma_pos = new Vector3(264, -75, 0);
				break;
		default:
			norma_pos = new Vector3(-3000, 0, 0);
			break;
		}
		
		return norma_pos;
	}

	/// <summary>
	/// Reads the area's normal and master stage counts and resets the mode to NORMAL unless the
	/// previous scene was the game. It then runs the tutorial check and builds both rings from the
	/// current and focus stages.
	/// </summary>
	void LoadStage()
	{
		isLoadCompleted = false;
		int normalCount = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
		int masterCount = JsonParse.Instance.GetMasterStageCount(GameExtern.Instance.AreaItem);

		if(Extern.m_OldScene != SCENE.GAME)
		{
			GameExtern.Instance.m_GameMode = GameMode.NORMAL;
		}

		// Must come before InitCircleManager, because it can overwrite m_FocusStage[0], which is
		// passed there.
		CheckTutorial(GameMode.NORMAL);
		
		CircleManager.Instance.InitCircleManager(normalCount, m_CurStage[0], m_FocusStage[0], masterCount, m_CurStage[1], m_FocusStage[1]);
	}

	
	/// <summary>
	/// Places the active mode's ring at the origin and parks the other at y 2000. It also sets
	/// BlueBg opaque for normal or transparent for master, and marks loading complete.
	/// </summary>
	public void CurrentGameMode()
	{
		isLoadCompleted = true;
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			{
				CircleManager.Instance.m_NormalStage.transform.localPosition = new Vector3(0,0,0);
				CircleManager.Instance.m_MasterStage.transform.localPosition = new Vector3(0,2000,0);
				m_BlueBg.GetComponent<SpriteRenderer>().color = new Color(255,255,255,255);
			}
			break;
		case GameMode.MASTER:
			{
				CircleManager.Instance.m_NormalStage.transform.localPosition = new Vector3(0,2000,0);
				CircleManager.Instance.m_MasterStage.transform.localPosition = new Vector3(0,0,0);
				m_BlueBg.GetComponent<SpriteRenderer>().color = new Color(255,255,255,0);
			}
			break;
		}
	}
	
	
	/// <summary>
	/// Adds a 0.5 second alpha tween on BlueBg: a fade out when leaving normal, a fade in when
	/// leaving master. Both rings are hidden 0.1 seconds later, so neither shows during the fade,
	/// and the tween's finish calls DoneUpdateBlueBg on this object.
	/// </summary>
	private void SetBlueBgAlpha(bool show)
	{
		TweenAlpha tween = m_BlueBg.gameObject.AddComponent<TweenAlpha>();
		tween.duration = 0.5f;
		if(show)
		{
			tween.@from = 0f;
			tween.to = 1f;
		}
		else
		{
			tween.@from = 1f;
			tween.to = 0f;
		}
		// Both callbacks are called by string name, so renaming DoneUpdateBlueBg or
		// HideAllStageInfo breaks them with no compile error.
		tween.callWhenFinished = "DoneUpdateBlueBg";
		tween.eventReceiver = this.gameObject;
		Invoke("HideAllStageInfo", 0.1f);
	}
	
	void HideAllStageInfo()
	{
		CircleManager.Instance.m_MasterStage.transform.localPosition = new Vector3(0,2000,0);
		CircleManager.Instance.m_NormalStage.transform.localPosition = new Vector3(0,2000,0);
	}
	
	/// <summary>
	/// Flips GameExtern's mode after the fade, shows only the new mode's ring and resets item data.
	/// Entering master passes the area's normal stage count; entering normal passes the cleared
	/// stage. It then clears m_ModeChanging and lets StageMenuUI refresh.
	/// </summary>
	void DoneUpdateBlueBg()
	{
		
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			{
				GameExtern.Instance.m_GameMode = GameMode.MASTER;
				
				CircleManager.Instance.m_MasterStage.transform.localPosition = new Vector3(0,0,0);
				CircleManager.Instance.m_NormalStage.transform.localPosition = new Vector3(0,2000,0);

				int count = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
				ModelManager.Instance.GetItemData().SetDefault(GameExtern.Instance.AreaItem,count);
			}
			break;
		case GameMode.MASTER:
			{
				GameExtern.Instance.m_GameMode = GameMode.NORMAL;

				CircleManager.Instance.m_MasterStage.transform.localPosition = new Vector3(0,2000,0);
				CircleManager.Instance.m_NormalStage.transform.localPosition = new Vector3(0,0,0);
				
				ModelManager.Instance.GetItemData().SetDefault(GameExtern.Instance.AreaItem,ModelManager.Instance.GetStageModel().GetClearStage());
			}
			break;
		}
		
		m_ModeChanging = false;
		StageMenuUI.Instance.UpdateChangeMode();
	}
	
	public void ClickChangeModeButton()
	{
		// Starts a mode switch; the mode itself changes later, in DoneUpdateBlueBg.
		m_ModeChanging = true;
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			SetBlueBgAlpha(false);
			break;
		case GameMode.MASTER:
			SetBlueBgAlpha(true);
			break;
		}
	}
	

	
	void SendItemInfoPacket()
	{
		// First step of the data chain. When the stored item hash for the area does not match, it
		// requests ITEM_INFO and continues in RecvItemInfoPacket. Otherwise it tries the stage
		// step, and moves on to the challenge step when that step sends nothing.
		if(!LocalData.Instance.CompareHash(GameExtern.Instance.AreaItem, HashItems.ITEMS))
		{
			ModelManager model = ModelManager.Instance;
			Request request = new GameObject("Request").AddComponent<Request>();
			request.JsonInsertString(model.GetSessionKey(), "session_key");
			request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
			request.DoneFun = new DoneFunc(RecvItemInfoPacket);
			request.m_nCmd = Cmds.ITEM_INFO;
			VirtualServer.Instance.PushPacket(request);
		}
		else if(!SendStageInfoPacket())
		{
			SendStageChallengePacket();
		}
	}
	
	void RecvItemInfoPacket(JSONNode response, Errors error)
	{
		// On an error the chain stops here and no stage load follows.
		if (error != Errors.None) return;

		if(!SendStageInfoPacket())
		{
			SendStageChallengePacket();
		}
	}

	// 선택한 지역 스테이지 정보 요청
	bool SendStageInfoPacket()
	{
		// Date string used to check whether the cached master data belongs to the current day.
		string today = Extern.GetCurTime().Date.ToString("yyyy-MM-dd");

		bool a = LocalData.Instance.CompareHash(GameExtern.Instance.AreaItem, HashItems.STAGES);
		bool b = LocalData.Instance.CompareHash(GameExtern.Instance.AreaItem, HashItems.MSTAGES);
		bool c = LocalData.Instance.CompareMasterModeDate(GameExtern.Instance.AreaItem, today);

		// When all three cache checks pass, no STAGE_INFO request is sent, and if the cached
		// master list has as many entries as the area has master stages, SetMasterClear(1) is
		// called. Returning false tells callers to continue with the challenge step; returning
		// true means a request was sent and its callback continues.
		if(a && b && c)
		{
			JSONNode node = LocalData.Instance.GetData(GameExtern.Instance.AreaItem, HashItems.MSTAGES);
			int count = JsonParse.Instance.GetMasterStageCount(GameExtern.Instance.AreaItem);
			if(count == node.Count)
			{
				ModelManager.Instance.GetStageModel().SelectArea(GameExtern.Instance.AreaItem);
				ModelManager.Instance.GetStageModel().SetMasterClear(1);
			}
			return false;
		}
		else
		{
			Request request = new GameObject("Request").AddComponent<Request>();
			request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			request.JsonInsertString(GameExtern.Instance.GetAreaString(), "area_id");
			request.DoneFun = new DoneFunc(RecvStageInfoPacket);
			request.m_nCmd = Cmds.STAGE_INFO;
			VirtualServer.Instance.PushPacket(request);
			return true;
		}
	}
	
	/// <summary>
	/// Final step of the data chain; with local true, it first selects the area and resets item
	/// data to the cleared stage. It takes the normal try stage and the first master stage flagged
	/// true, keeping the previous index 1 value if none is flagged. Focus stages come from Config:
	/// 0 falls back to the current stage, and a master-cleared area focuses master stage 3. Values
	/// are saved to GameExtern and Config before LoadStage builds the rings.
	/// </summary>
	void SetStageDefaultInfo(bool local)
	{
		ModelManager model = ModelManager.Instance;
		if(local)
		{
			model.GetStageModel().SelectArea(GameExtern.Instance.AreaItem);
			model.GetItemData().SetArea(GameExtern.Instance.AreaItem);
			model.GetItemData().SetDefault(GameExtern.Instance.AreaItem, model.GetStageModel().GetClearStage());
		}
		// 현재 진행중인 스테이지
		m_CurStage[0] = model.GetStageModel().GetNormalTryStage();
		Dictionary<int, bool> data = model.GetStageModel().GetMasterTryStage();
		// If several master stages are flagged, the first one enumerated is taken.
		foreach(KeyValuePair<int, bool> stage in data)
		{
			if(stage.Value == true)
			{
				m_CurStage[1] = stage.Key;
				break;
			}
		}

		m_FocusStage = Config.Instance.GetFocusStage(GameExtern.Instance.AreaItem);
		if(m_FocusStage[0] == 0)
		{
			m_FocusStage[0] = m_CurStage[0];
		}
		if(m_FocusStage[1] == 0)
		{
			m_FocusStage[1] = m_CurStage[1];
		}

		if(ModelManager.Instance.GetStageModel().GetMasterClear(GameExtern.Instance.AreaItem))
		{
			m_FocusStage[1] = 3;
		}

		GameExtern.Instance.SetAreaInfo(GameExtern.Instance.GetAreaString(), m_CurStage[0], m_CurStage[1]);
		
		Config.Instance.SaveConfig();
		LoadStage();
	}
	
	void RecvStageInfoPacket(JSONNode response, Errors error)
	{		
		if (error != Errors.None) return;
		
		// Updates the signed-in player's friend info with each stage score and the cleared map
		// when that info exists.
		if(ObnenixSDKManager.Instance.Login)
		{
			ObnenixFriend myInfo = ObnenixSDKManager.Instance.GetObnenixMyInfo();
			if(myInfo != null)
			{	
				// Only the score is pushed to the Obnenix friend info. The stage star value is read
				// but not stored.
				for(int ii=0; ii<response["stage"].Count; ii++)
				{
					int stage = response["stage"][ii]["stage"].AsInt;
					int score = response["stage"][ii]["score"].AsInt;
					int star = response["stage"][ii]["star"].AsInt;
					myInfo.SetScore(GameExtern.Instance.AreaItem, stage, score, false);
				}
				myInfo.SetMap(GameExtern.Instance.AreaItem, ModelManager.Instance.GetStageModel().GetClearStage());
				myInfo.UpdateStages(GameExtern.Instance.AreaItem);
			}
		}
		
		// The false argument skips the area and item setup done on the local path.
		SetStageDefaultInfo(false);
	}
	

	
	// 선택한 지역 정보 요청
	void SendStageChallengePacket()
	{
		// A master-cleared area first requests STAGE_CHALLENGE and continues when the reply comes
		// back; otherwise loading finishes at once with the local setup.
		if(ModelManager.Instance.GetStageModel().GetMasterClear(GameExtern.Instance.AreaItem))
		{
			Request request = new GameObject("Request").AddComponent<Request>();
			request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			request.JsonInsertString(GameExtern.Instance.GetAreaString(), "area_id");
			request.DoneFun = new DoneFunc(RecvStageChallengePacket);
			request.m_nCmd = Cmds.STAGE_CHALLENGE;
			VirtualServer.Instance.PushPacket(request);
		}
		else
		{
			SetStageDefaultInfo(true);
		}
	}
	
	void RecvStageChallengePacket(JSONNode node, Errors error)
	{
		// An error leaves the screen without a stage load; success finishes with the local setup.
		if(error == Errors.None)
		{
			SetStageDefaultInfo(true);
		}
	}
}
