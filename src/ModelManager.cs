/*
 * Keeps the client's local game models in step with server replies and maps each Cmds value to a
 * request path. Instance lazily creates a persistent singleton whose Init builds the command map,
 * checks that it covers the enum, and constructs the model objects; a failure there shows a dialog
 * that quits the app. Callers get request URLs and a payload encoding from GetServerPath and
 * GetEncoding, and SetSessionKey installs the session and cipher keys from a reply. Each finished
 * Request goes to ParseReponse, which sends failures to OnError and otherwise applies shared
 * output sections, then a per-command model update, then the request's own callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ModelManager : MonoBehaviour
{
	private UserData m_UserData;
	private ItemModel m_ItemData;
	private StageModel m_StageModel;
	private DailyDataManager m_daily;
	private CostumeData m_Costume;
	private ScenarioData m_ScenarioData;
	private MailManager m_MailManager;
	private GuestQuestManager m_GuestQuestManager;


	/// <summary>
	/// Command to relative path table, filled once by MakeUrl during Init; GetServerPath and
	/// CheckUrl both read it.
	/// </summary>
	private Dictionary<Cmds, string> m_Cmd = new Dictionary<Cmds, string>();

	/// <summary>
	/// Cleared by OnError on an unstable network, so code reading GetSessionKey sees an empty key
	/// until SetSessionKey runs again.
	/// </summary>
	private string m_SessionKey = string.Empty;
	private string m_EncryptKey = string.Empty;

	/// <summary>
	/// Backing field for Instance; Clear resets it to null so the next access can rebuild the
	/// manager.
	/// </summary>
	private static ModelManager _instance = null;

	/// <summary>
	/// Looks for an existing ModelManager in the scene first, and only builds a new GameObject when
	/// none is found. Init runs only on that new object, so an instance found in the scene is
	/// returned without Init being called here.
	/// </summary>
	public static ModelManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(ModelManager)) as ModelManager;
			}
			if(_instance == null)
			{
				// The object survives scene loads, so every model it owns lives for the whole
				// session unless Clear is called.
				GameObject obj = new GameObject("ModelManager");
				_instance = obj.AddComponent(typeof(ModelManager)) as ModelManager;
				DontDestroyOnLoad(obj);
				_instance.Init();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Destroys the host GameObject and drops the static reference, so the next Instance access
	/// finds or builds a new manager.
	/// </summary>
	public void Clear()
	{
		Destroy(gameObject);
		_instance = null;
	}

	/// <summary>
	/// Runs once on a newly created manager. If JsonParse has not finished, the manager clears
	/// itself, and the Instance call that triggered Init returns null.
	/// </summary>
	private void Init()
	{

		if(!JsonParse.Instance.IsDone)
		{
			Clear();
			return;
		}

		// MakeUrl must run before CheckUrl, which counts its entries. A repeated key in MakeUrl
		// makes Dictionary.Add throw, and that lands in the catch below just like a failed
		// CheckUrl or model constructor.
		try 
		{
			MakeUrl();
			CheckUrl();

			m_UserData = new UserData();
			m_ItemData = new ItemModel();
			m_StageModel = new StageModel();
			m_daily = new DailyDataManager();
			m_MailManager = new MailManager();
            m_GuestQuestManager = new GuestQuestManager();
			m_Costume = new CostumeData();
			m_ScenarioData = new ScenarioData();
		}
		catch(System.Exception)
		{
            // Any exception during setup shows a load-failure message whose OK button quits the
            // application.
            GameExtern.OkBox(Extern.GetMsg("FILELOAD_FAIL"), QuitApp);
		}
	}

	private void QuitApp()
	{
		Application.Quit();
	}

	/// <summary>
	/// Compares the number of Cmds names with the number of mapped paths. Adding a Cmds member
	/// without a MakeUrl entry makes the counts differ by one, which throws and ends in the
	/// load-failure dialog.
	/// </summary>
	private void CheckUrl()
	{
		int nSize = Enum.GetNames(typeof(Cmds)).Length;
		if(nSize != m_Cmd.Count)
		{
			throw new NotImplementedException("CheckUrl: " + nSize +"!="+ m_Cmd.Count);
		}

	}

	public string GetSessionKey()
	{
		return m_SessionKey;
	}

	/// <summary>
	/// Reads both keys from a reply node and hands the encrypt key straight to Crypt, so replies
	/// after this call use the new key.
	/// </summary>
	public void SetSessionKey(JSONNode json)
	{
		m_SessionKey = json["session_key"].Value;
		m_EncryptKey = json["encrypt_key"].Value;
		Crypt.SetKey(m_EncryptKey);
		Crypt.SetIv("00000000000000000000000000000000");
	}

	/// <summary>
	/// Builds a URL by joining the scheme and host prefix from Network with the mapped path. The
	/// https prefix is used only when PathInfo is true. An unmapped command throws instead of
	/// returning a partial URL.
	/// </summary>
	public string GetServerPath(Cmds cmd)
	{
		string strFirst;
		if(PathInfo(cmd))
		{
			strFirst = Network.Instance.GetHttps();
		}
		else
		{
			strFirst = Network.Instance.GetHttp();
		}
		
		if(!m_Cmd.ContainsKey(cmd))
		{
			throw new NotImplementedException("GetServerPath: " + cmd);
		}

		return strFirst + m_Cmd[cmd];
	}

	/// <summary>
	/// Uses the same PathInfo test as GetServerPath, so a command sent over the https prefix is
	/// paired with Base64, and every other command with Rijndael.
	/// </summary>
	public EncodingType GetEncoding(Cmds cmd)
	{
		if(PathInfo(cmd))
		{
			return EncodingType.Base64;
		}
		return EncodingType.Rijndael;
	}

	private bool PathInfo(Cmds cmd)
	{
		return false;
	}

	public UserData GetUserData()
	{
		return m_UserData;
	}

	public ItemModel GetItemData()
	{
		return m_ItemData;
	}

	public StageModel GetStageModel()
	{
		return m_StageModel;
	}

	public DailyDataManager GetDailyData()
	{
		return m_daily;
	}

	public MailManager GetMailManager()
	{
		return m_MailManager;
	}

    public GuestQuestManager GetGuestQuestManager()
    {
        return m_GuestQuestManager;
    }

	public CostumeData GetCostumeData()
	{
		return m_Costume;
	}

	public ScenarioData GetScenarioData()
	{
		return m_ScenarioData;
	}

	/// <summary>
	/// Each Add uses a distinct key. The entry count must equal the number of Cmds names or
	/// CheckUrl rejects the table. Each path is appended directly to the prefix in GetServerPath.
	/// </summary>
	private void MakeUrl()
	{
		m_Cmd.Add(Cmds.USER_INFO, "user/");
		m_Cmd.Add(Cmds.ITEM_INFO, "item/");
		m_Cmd.Add(Cmds.ITEM_UPGRADE, "item/upgrade");
		m_Cmd.Add(Cmds.ITEM_UPGRADE_FREE, "item/upgrade_free");
		m_Cmd.Add(Cmds.STAGE_INFO, "stage/");
		m_Cmd.Add(Cmds.AREA_INFO, "stage/area");
		m_Cmd.Add(Cmds.AREA_BUY, "stage/buy");
		m_Cmd.Add(Cmds.DAILY, "user/dailyv2");
		m_Cmd.Add(Cmds.NORMAL_STAGE_START, "stage/normal/start");
		m_Cmd.Add(Cmds.NORMAL_STAGE_CLEAR, "stage/normal/clear");
		m_Cmd.Add(Cmds.MASTER_STAGE_START, "stage/master/start");
		m_Cmd.Add(Cmds.MASTER_STAGE_CLEAR, "stage/master/clear");
		m_Cmd.Add(Cmds.FACEBOOK, "account/merge");
		m_Cmd.Add(Cmds.FRIEND_SCORE, "stage/scorev2");
		m_Cmd.Add(Cmds.SHOP_INFO, "shopv2/info");
		m_Cmd.Add(Cmds.SHOP_CANCLE, "shopv2/cancel");
		m_Cmd.Add(Cmds.SHOP_TESTER, "shopv2/buy/tester");
		m_Cmd.Add(Cmds.SHOP_ANDROID, "shopv2/buy/android");
		m_Cmd.Add(Cmds.SHOP_IOS, "shopv2/buy/ios");
		m_Cmd.Add(Cmds.SHOP_FACEBOOK, "shopv2/buy/facebook");
		m_Cmd.Add(Cmds.SHOP_ITEM, "shopv2/buy/item_160704");
		m_Cmd.Add(Cmds.REWARD_CODE, "user/reward_codev3");
		m_Cmd.Add(Cmds.POWERBALL_SPIN, "user/power_ballv3");
		m_Cmd.Add(Cmds.WATCH_ADS, "user/watch_ads_10007");
		m_Cmd.Add(Cmds.STREET_CLEANING, "user/street_cleaning");
		m_Cmd.Add(Cmds.FACEBOOK_SOCIAL, "user/facebook_apprequest");
		m_Cmd.Add(Cmds.DAILY_INCOME ,"user/daily_income");
		m_Cmd.Add(Cmds.QUEST, "user/quest");
		m_Cmd.Add(Cmds.QUEST_TRIGGER, "user/quest_trigger");
		m_Cmd.Add(Cmds.QUEST_UPDATE, "user/quest_update");
		m_Cmd.Add(Cmds.QUEST_REWARD, "user/quest_reward");
		m_Cmd.Add(Cmds.PUPPY, "user/puppyv2");
		m_Cmd.Add(Cmds.POST_MAIL, "user/post");
		m_Cmd.Add(Cmds.COSTUME_BUY, "shopv2/buy/custume");
		m_Cmd.Add(Cmds.EVENT_COSTUME_BUY, "shopv2/buy/custume/free");
		m_Cmd.Add(Cmds.SOCIAL,	"social/");
		m_Cmd.Add(Cmds.SOCIAL_INVITE, "social/invitev2");
		m_Cmd.Add(Cmds.SOCIAL_GIFT_SEND, "social/gift/sendv2");
		m_Cmd.Add(Cmds.SOCIAL_GIFT_RECIVE, "social/gift/recive");
		m_Cmd.Add(Cmds.VITAMIN_SHOP, "shopv2/buy/energy");
		m_Cmd.Add(Cmds.STAGE_CHALLENGE, "stage/challenge");
		m_Cmd.Add(Cmds.STAGE_CHALLENGE_RESET, "stage/challenge/reset");
		m_Cmd.Add(Cmds.TV_ADS, "user/tv/ads");
		m_Cmd.Add(Cmds.REQUEST_TIME_BONUS, "social/request/timebonus");

		//-동시우편
		m_Cmd.Add(Cmds.POST_RECV, "social/post/recive");
		m_Cmd.Add(Cmds.POST_ALL_RECV, "social/post/recive/all");
		// ------------------------------------------------------
		//-코스튬 장착
		m_Cmd.Add(Cmds.COSTUME_EQUIP, "user/costume/equip");
		// -----------------------------------

		m_Cmd.Add(Cmds.CHEFMISSION_REWARD, "/user/ingame/event/reward");
		m_Cmd.Add(Cmds.RESTAURANT_LEVELUP,"/user/restaurant_levelup");

        //시나리오
        m_Cmd.Add(Cmds.SCENARIO_TEST, "/user/scenario/test");
        m_Cmd.Add(Cmds.SCENARIO_REWARD, "/user/scenario/reward");

        //랭킹매치 import
        m_Cmd.Add(Cmds.RANKING_INFO, "/ranking/");
        m_Cmd.Add(Cmds.RANKING_RANK, "/ranking/rank");
        m_Cmd.Add(Cmds.RANKING_POOL, "/ranking/pool");
        m_Cmd.Add(Cmds.RANKING_STAGE_START, "/ranking/stage/start");
        m_Cmd.Add(Cmds.RANKING_STAGE_END, "/ranking/stage/end");
        m_Cmd.Add(Cmds.RANKING_REGIST, "/ranking/regist");
        m_Cmd.Add(Cmds.BUY_RANKING_TICKET, "/shopv2/buy/product");
        m_Cmd.Add(Cmds.RANKING_GET_REWARD, "/ranking/reward");
        m_Cmd.Add(Cmds.RANKING_GET_REWARD_SCORE, "/ranking/reward/score");
		
		m_Cmd.Add(Cmds.COMPENSATION_ADS, "/shopv2/compensationads");
		m_Cmd.Add(Cmds.ANNIVERSARY_VOD, "/user/vod");

    }

	/// <summary>
	/// Handles every finished request in three stages: a non-OK result goes to OnError and skips
	/// all model updates; an OK result first applies optional shared sections and then a
	/// per-command update; finally DoneFun is called in both cases with the output node and the
	/// result code.
	/// </summary>
	public void ParseReponse(Request req)
	{
		// A null request returns before DoneFun could be called.
		if(req == null)
			return;

		JSONNode data = req.GetRecvBuf();
		// The result field is compared as an int against Errors.OK; any other value, including one
		// the Errors enum does not name, is treated as a failure.
		if(data["result"].AsInt != (int)Errors.OK)
		{
			OnError(req, data["result"].AsInt, data["msg"].Value);
		}
		else
		{
			// 돌발 이벤트가 있을 경우 데이터 업데이트
			if(data["output"]["ingame_event_status"] is JSONClass)
			{
				InGameEvent.Instance.UpdataData(data["output"]["ingame_event_status"]);
			}
			// 스페셜 프로모션 최초 활성화 인 경우 데이터 셋팅
			if(data["output"]["special_promotion_item"] is JSONClass && data["output"]["special_promotion_item"]["new_product"].AsInt == 1)
				GameExtern.Instance.SpecialPromotion = new InappShopV2(data["output"]["special_promotion_item"]);
			// Every key under scenario is stored with its status. The new-mark refreshes run only
			// for UI screens that already exist, so this works outside those scenes.
			if(data["output"]["scenario"] is JSONClass)
			{
				var scenarioData = data["output"]["scenario"];
				foreach(string k in scenarioData.Keys)
				{
					m_ScenarioData.Update(k, scenarioData[k]["status"].AsInt);
				}
				ScenarioOpenNoticeManager.GetClass().SetIgnoreAddData(false);
				//양 갱신
				if(WorldMenuUI.IsCreatedInstance())
				{
					WorldMenuUI.Instance.RefreshAlbumNewMark();
				}
				if(StageMenuUI.IsCreatedInstance())
				{
					StageMenuUI.Instance.RefreshVisitorNewMark();

				}


			}
			// Each case reads only the output fields that its command returns. Some replies nest
			// the user under output.user and others put it directly under output, so the path
			// passed to m_UserData.Update differs by case.
			switch(req.m_nCmd)
			{
			//-less: RECV 1 UpdateData
			case Cmds.USER_INFO:
				{
					// The user data is updated first. Then sale states are applied only for
					// game_item keys that name an InGameItems member; unknown keys are skipped
					// rather than parsed.
					m_UserData.Update(data["output"]);
					Dictionary<InGameItems, InGameItemShop> shopItems = JsonParse.Instance.GetInGameItem();

					// 인게임 아이템 가격 세일 수정
					foreach(string item in data["output"]["game_item"].Keys)
					{
						if(!Enum.IsDefined(typeof(InGameItems), item)) continue;
						InGameItems kind = (InGameItems)Enum.Parse(typeof(InGameItems), item);
						shopItems[kind].SetSaleState(data["output"]["game_item"][item]["date"].Value, data["output"]["game_item"][item]["sale"].AsInt);
					}
					
					// 코스튬 충전
					if (data["output"]["costume"] is JSONClass)
						m_Costume.AddOnInventory(data["output"]["costume"]);
					// 이벤트 코스튬 충전
					if (data["output"]["event_costume"] is JSONClass)
						m_Costume.AddOnEventInventory(data["output"]["event_costume"]);

					// 장착중인 코스튬
					if (data["output"]["equip"] is JSONClass)
						Config.Instance.SetCostume(data["output"]["equip"]);
					if(data["output"]["compensationads"] is JSONClass)
						m_UserData.SetCompensationAds(data["output"]["compensationads"]);
					if(data["output"]["user_star_cnt"] is JSONClass)
						GameExtern.Instance.SetThemeStar(data["output"]["user_star_cnt"]);
                    
                    // LoadData runs after the costume, event costume and equip sections, so it
                    // sees any inventory added by this reply.
                    GetCostumeData().LoadData();
				}
				break;
			case Cmds.POST_MAIL:
				// The as cast yields null when post_data is not an array, and that null is passed
				// on as is.
				m_MailManager.PushPostMail(data["output"]["post_data"] as JSONArray);
				break;
			//-less: RECV 2 UpdateData, ItemData
			case Cmds.SHOP_TESTER:
				{
					m_UserData.Update(data["output"]);
					Dictionary<InGameItems, InGameItemShop> shopItems = JsonParse.Instance.GetInGameItem();

					// 인게임 아이템 가격 세일 수정
					foreach(string item in data["output"]["game_item"].Keys)
					{
						if(!Enum.IsDefined(typeof(InGameItems), item)) continue;
						InGameItems kind = (InGameItems)Enum.Parse(typeof(InGameItems), item);
						shopItems[kind].SetSaleState(data["output"]["game_item"][item]["date"].Value, data["output"]["game_item"][item]["sale"].AsInt);
					}
				}
				break;
			case Cmds.SHOP_ANDROID:
			case Cmds.SHOP_IOS:
			case Cmds.SHOP_FACEBOOK:
				{
					// Store purchase replies nest the user and its game_item list under
					// output.user, unlike SHOP_TESTER, which reads them from output.
					m_UserData.Update(data["output"]["user"]);
					Dictionary<InGameItems, InGameItemShop> shopItems = JsonParse.Instance.GetInGameItem();

					// 인게임 아이템 가격 세일 수정
					foreach(string item in data["output"]["user"]["game_item"].Keys)
					{
						if(!Enum.IsDefined(typeof(InGameItems), item)) continue;
						InGameItems kind = (InGameItems)Enum.Parse(typeof(InGameItems), item);
						shopItems[kind].SetSaleState(data["output"]["user"]["game_item"][item]["date"].Value, data["output"]["user"]["game_item"][item]["sale"].AsInt);
					}
				}
				break;
			case Cmds.TV_ADS:
				m_UserData.Update(data["output"]["user"]);
				break;

			//-less: RECV 2 ItemData, UpdateData
			case Cmds.ITEM_INFO:
				{
					// The area is selected from GameExtern before the item update, so the item
					// data is read in the context of the current area.
					m_StageModel.SelectArea(GameExtern.Instance.AreaItem);
					m_ItemData.Update(data["output"]["area"].Value, data["output"]["item"], req.m_nCmd);
				}
				break;
			case Cmds.ITEM_UPGRADE:
			case Cmds.ITEM_UPGRADE_FREE:
				{
					m_UserData.Update(data["output"]["user"]);
					m_ItemData.Update(data["output"]["area"].Value, data["output"]["item"], req.m_nCmd);
				}
				break;

			//-less: RECV 3 StageInfo, ItemInfo, StageData
			case Cmds.STAGE_INFO:
				{
					// Only an area name that parses into AreaItems updates anything; otherwise the
					// reply is ignored. The selected area is set globally first, because the later
					// stage and item calls all act on it. The "today" value is parsed as a
					// DateTime and also saved locally as the master mode play date.
					if(Enum.IsDefined(typeof(AreaItems), data["output"]["area"].Value))
					{
						GameExtern.Instance.AreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), data["output"]["area"].Value);
						m_StageModel.SelectArea(GameExtern.Instance.AreaItem);
						m_StageModel.NormalStageUpdate(data["output"]["stage"], Cmds.STAGE_INFO);
						m_StageModel.MasterStageUpdate(data["output"]["mstages"]);
						m_StageModel.SetMasterClear(data["output"]["master_clear"].AsInt);
						m_StageModel.SetMasterChallenge(DateTime.Parse(data["output"]["today"].Value), data["output"]["master_challenge"]);
						LocalData.Instance.SetMasterModePlayDate(GameExtern.Instance.AreaItem, data["output"]["today"].Value);
						m_ItemData.SetDefault(GameExtern.Instance.AreaItem, m_StageModel.GetClearStage());//stage에 따라야 하는 경우가 있다.
					}
				}
				break;

			case Cmds.STAGE_CHALLENGE_RESET:
				m_UserData.Update(data["output"]["user"]);
				GameExtern.Instance.AreaItem= (AreaItems)Enum.Parse(typeof(AreaItems), data["output"]["area"].Value );
				m_StageModel.SetMasterChallenge(DateTime.Parse(data["output"]["today"].Value), data["output"]["master_challenge"]);
				break;

			case Cmds.STAGE_CHALLENGE:
				GameExtern.Instance.AreaItem= (AreaItems)Enum.Parse(typeof(AreaItems), data["output"]["area"].Value);;
				m_StageModel.SetMasterChallenge(DateTime.Parse(data["output"]["today"].Value), data["output"]["master_challenge"]);
				break;

			//-less: RECV 4 StageData, UpdateData
			case Cmds.NORMAL_STAGE_CLEAR:
				{
					// The user is updated first, then the area is selected before the best record
					// is merged, so the record lands in the current area.
					m_UserData.Update(data["output"]["user"]);
					m_StageModel.SelectArea(GameExtern.Instance.AreaItem);
					m_StageModel.NormalStageUpdate(data["output"]["best"], Cmds.NORMAL_STAGE_CLEAR);

					// 인게임 상품 해금
					List<InGameItemShop> item = JsonParse.Instance.GetInGameItemShopDisplay(GameExtern.Instance.AreaItem);
					// Only best[0] is checked. If its star count is 0, no item is unlocked.
					// Otherwise each displayed item gets that stage number; for example, star 2 on
					// stage 15 calls OnSale(15) on every listed item.
					foreach(InGameItemShop i in item)
					{
						// 별을 받았다면 체크
						if(data["output"]["best"][0]["star"].AsInt == 0)
							continue;
						i.OnSale(data["output"]["best"][0]["stage"].AsInt);
					}
				}
				break;
			case Cmds.MASTER_STAGE_CLEAR:
				{
					m_UserData.Update(data["output"]["user"]);
					m_StageModel.SelectArea(GameExtern.Instance.AreaItem);
					m_StageModel.MasterStageUpdate(data["output"]["best"]);
				}
				break;

			//-less: RECV 1 StageData
			case Cmds.AREA_INFO:
				{
					m_StageModel.SetAreaInfo(data["output"]["areas"] as JSONArray);
				}
				break;

			//-less: RECV 2 UpdateData, StageData
			case Cmds.AREA_BUY:
				{
					m_UserData.Update(data["output"]["user"]);
					m_StageModel.SetAreaInfo(data["output"]["area"]);
				}
				break;

			//-less: RECV 2 UpdateData, DailyData
			case Cmds.DAILY:
				{
					m_UserData.Update(data["output"]["user"]);
					m_daily.ReciveBonus(data["output"]["bonus"]);
					if(data["output"]["comeback_info"] is JSONClass)
					{	
						m_daily.RecveComebackBonus(data["output"]["comeback_info"]);
					}
				}
				break;

			//-less: RECV 2 UpdateData, ShopData
			case Cmds.NORMAL_STAGE_START:
			case Cmds.MASTER_STAGE_START:
			case Cmds.POST_RECV:// 동시우편
				{
					// Unlike USER_INFO, these replies apply sale states before the user update,
					// and they read game_item from output.user.
					Dictionary<InGameItems, InGameItemShop> shopItems = JsonParse.Instance.GetInGameItem();

					// 인게임 아이템 가격 세일 수정
					foreach(string item in data["output"]["user"]["game_item"].Keys)
					{
						if(!Enum.IsDefined(typeof(InGameItems), item)) continue;
						InGameItems kind = (InGameItems)Enum.Parse(typeof(InGameItems), item);
						shopItems[kind].SetSaleState(data["output"]["user"]["game_item"][item]["date"].Value, data["output"]["user"]["game_item"][item]["sale"].AsInt);
					}
					m_UserData.Update(data["output"]["user"]);
				}
				break;
			case Cmds.POST_ALL_RECV:// 동시우편 모두받기
				{
					m_UserData.Update(data["output"]["user"]);
				}
				break;
			//-less: RECV 1 UpdateData
			case Cmds.FACEBOOK:
				{
					// The server ID has each '-' changed to '0' before it is compared, so "12-34"
					// is matched as "12034". On a mismatch, the user, area and quest hashes are
					// reset and all local stage and item progress is cleared.
					if(!GameSetting.Instance.UserID.Equals(data["output"]["assign_userid"].Value.Replace('-', '0')))
					{
						// 로컬 클리어
						LocalData.Instance.SetDefaultHash(HashItems.USER);
						LocalData.Instance.SetDefaultHash(HashItems.AREAS);
						LocalData.Instance.SetDefaultHash(HashItems.QUEST);
						// Each area except None is selected before Clear is called on the stage
						// model, so the clear steps through every area in turn.
						foreach (AreaItems areas in Enum.GetValues(typeof(AreaItems)))
						{
							if(areas == AreaItems.None) continue;
							m_StageModel.SelectArea(areas);
							m_StageModel.Clear();
						}
						m_ItemData.Clear();
					}
				}
				break;
			case Cmds.FRIEND_SCORE:
				break;
			case Cmds.SHOP_INFO:
				break;
				//랭킹매치 import
			case Cmds.RANKING_INFO:
				{
					m_UserData.Update(data["output"]["user"]);
					RankingEvent.Instance.SetClearStage(data["output"]["normal_stage"]);
					RankingEvent.Instance.SetUserInfoRankingStage(data["output"]["ranking_stage"]);
					RankingEvent.Instance.SetWinnerHistory(data["output"]["winner_history"], false);
					if(data["output"]["medal_reward_step"] is JSONArray)
						RankingEvent.Instance.SetMedalMissionStepInfo(data["output"]["medal_reward_step"] as JSONArray);
				}
				break;

			case Cmds.RANKING_STAGE_START:
				{
					m_UserData.Update(data["output"]["user"]);
				}
				break;
			case Cmds.RANKING_STAGE_END:
				{
					m_UserData.Update(data["output"]["user"]);
					RankingEvent.Instance.SetWinnerHistory(data["output"]["winner_history"], false);
					RankingEvent.Instance.SetUserInfoRankingStage(data["output"]["ranking_stage"]);
					if(data["output"]["rank"] is JSONClass)
					{
						RankingEvent.Instance.SetMyRankingLeaderBoardInfo(data["output"]["rank"]);
					}
					if(data["output"]["scorerank"] is JSONClass)
					{
						RankingEvent.Instance.SetMyRankingScoreLeaderBoardInfo(data["output"]["scorerank"]);
					}
					if(data["output"]["scoretop"] is JSONClass)
					{
						RankingEvent.Instance.SetRankingScoreLeaderBoardInfo(data["output"]["scoretop"]);
					}
					if(data["output"]["best_score"] is JSONClass)
					{
						RankingEvent.Instance.SetBestScoreInfo(data["output"]["best_score"]);
					}
					// Unlike RANKING_INFO, these two step lists are passed without an array check;
					// a node of another type reaches the setters as null.
					RankingEvent.Instance.SetMedalMissionStepInfo(data["output"]["medal_reward_step"] as JSONArray);
					RankingEvent.Instance.SetNowMedalMissionStepInfo(data["output"]["medal_step"] as JSONArray);
				}
				break;

			case Cmds.RANKING_REGIST:
				{
					m_UserData.Update(data["output"]["user"]);
					RankingEvent.Instance.SetUserInfoRankingStage(data["output"]["ranking_stage"]);
				}
				break;

			case Cmds.RANKING_RANK:
				{
					RankingEvent.Instance.SetRankingLeaderBoardInfo(data["output"]["top"]);
					if(data["output"]["rank"] is JSONClass)
					{
						RankingEvent.Instance.SetMyRankingLeaderBoardInfo(data["output"]["rank"]);
					}
					if(data["output"]["scoretop"] is JSONClass)
					{
						RankingEvent.Instance.SetRankingScoreLeaderBoardInfo(data["output"]["scoretop"]);
					}
					if(data["output"]["scorerank"] is JSONClass)
					{
						RankingEvent.Instance.SetMyRankingScoreLeaderBoardInfo(data["output"]["scorerank"]);
					}
				}
				break;

			case Cmds.RANKING_GET_REWARD:
				{
					m_UserData.Update(data["output"]["user"]);
					RankingEvent.Instance.SetUserInfoRankingStage(data["output"]["ranking_stage"]);
				}
				break;

			case Cmds.RANKING_GET_REWARD_SCORE:
				{
					m_UserData.Update(data["output"]["user"]);
					RankingEvent.Instance.SetUserInfoRankingStage(data["output"]["ranking_stage"]);
				}
				break;
			//-less: RECV 1 UpdateData
			case Cmds.REWARD_CODE:
				{
					m_UserData.Update(data["output"]["user"]);
				}
				break;
			//-less: RECV 2 UpdateData, ShopData
			case Cmds.SHOP_ITEM:
				{
					m_UserData.Update(data["output"]["user"]);
					
					Dictionary<InGameItems, InGameItemShop> shopItems = JsonParse.Instance.GetInGameItem();
					// The item name is parsed without an IsDefined check, and the parsed item is
					// then marked sold out in the shared shop table.
					InGameItems kind = (InGameItems)Enum.Parse(typeof(InGameItems), data["output"]["item"].Value);
					shopItems[kind].SetSaleState(ItemShopSalesTypes.SOLD_OUT);
				}
				break;
			case Cmds.POWERBALL_SPIN:
			case Cmds.WATCH_ADS:
			case Cmds.STREET_CLEANING:
			case Cmds.FACEBOOK_SOCIAL:
			case Cmds.VITAMIN_SHOP:
			case Cmds.DAILY_INCOME:
			case Cmds.PUPPY:
			case Cmds.SOCIAL_INVITE:
			case Cmds.SOCIAL_GIFT_SEND:
			case Cmds.SOCIAL_GIFT_RECIVE :
			case Cmds.RESTAURANT_LEVELUP:
			case Cmds.BUY_RANKING_TICKET:
				{
					m_UserData.Update(data["output"]["user"]);
				}
				break;

            case Cmds.QUEST:
                // The quest manager is reset before the full trigger and quest lists are loaded
                // with the true flag, and the hash is refreshed last.
                m_GuestQuestManager.Init();

				m_GuestQuestManager.InitTriggerCount(data["output"]["trigger"] as JSONArray, true);
                m_GuestQuestManager.InitQuestCount(data["output"]["quest"] as JSONArray, true);

				m_GuestQuestManager.UpdateQuestHash();
				break;
			
			case Cmds.QUEST_TRIGGER:
            case Cmds.QUEST_UPDATE:
				// Update replies reuse the counting setters without a reset, then refresh the
				// quest hash like QUEST does.
				m_GuestQuestManager.SetTriggerCount(data["output"]["trigger"] as JSONArray);
                m_GuestQuestManager.SetQuestCount(data["output"]["quest"] as JSONArray);
				
				m_GuestQuestManager.UpdateQuestHash();
                break;
				
            case Cmds.QUEST_REWARD:
                m_UserData.Update(data["output"]["user"]);
				m_GuestQuestManager.SetTriggerCount(data["output"]["trigger"] as JSONArray);
                m_GuestQuestManager.SetQuestCount(data["output"]["quest"] as JSONArray);
				
				m_GuestQuestManager.UpdateQuestHash();
                break;
            case Cmds.COSTUME_BUY:
            	m_UserData.Update(data["output"]["user"]);
				m_Costume.AddOnInventory(data["output"]["costume"]);
				break;
			case Cmds.EVENT_COSTUME_BUY:
				m_Costume.AddOnEventInventory(data["output"]["event_costume"]);
				break;
			case Cmds.SOCIAL:
				break;
			case Cmds.COMPENSATION_ADS:
				m_UserData.Update(data["output"]["user"]);
				if(data["output"]["compensationads"] is JSONClass)
					m_UserData.SetCompensationAds(data["output"]["compensationads"]);
					break;
			default:
				break;
			}
		}
		
		// The callback runs after OnError as well, so handlers must check the Errors value they
		// receive. Anything the callback throws is swallowed, and ParseReponse still returns
		// normally.
		if (req.DoneFun != null)
        {
            try
            {
				req.DoneFun(data["output"], (Errors)data["result"].AsInt);
			}
			catch
			{
				// 밑에 함수에서 꺼질 가능성이 있다. 굳이 체크를 한다.
			}
		}

	}

	/// <summary>
	/// Chooses the reaction from the result code. Codes not listed below produce no dialog and no
	/// state change; the caller still runs the request callback afterwards.
	/// </summary>
	private void OnError(Request req, int error, string msg)
	{
		switch((Errors)error)
		{
		case Errors.UNSTABLE_NETWORK:
			// A failed NORMAL_STAGE_CLEAR keeps the session key. Any other command drops the key
			// and, if VirtualServer reports a connection, marks it disconnected and queues the
			// request there.
			if(req.m_nCmd != Cmds.NORMAL_STAGE_CLEAR)
			{
				m_SessionKey = string.Empty;
				if(VirtualServer.Instance.GetConnectStatus())
				{
					VirtualServer.Instance.SetConnectStatus(false);
					VirtualServer.Instance.PushPacket(req);
				}
			}
			break;
		case Errors.BAD_REQUEST:
		case Errors.FORBIDDEN:
		case Errors.NOT_FOUND:
		case Errors.METHOD_NOT_ALLOWED:
		case Errors.NOT_ACCEPTABLE:
		case Errors.INTERNAL_SERVER_ERROR:
		case Errors.NOT_IMPLEMENTED:
		case Errors.BAD_GATEWAY:
		case Errors.SERVICE_UNAVAILABLE:
		case Errors.GATEWAY_TIMEOUT:
		case Errors.MIS_MATCH_HASH:
	
			// 여기서 다른 함수 호출로 빠질 가능성이 있는 부분. 그래서 비워두려고 했으나.. 그래도 적어주는걸로;
			switch(req.m_nCmd)
			{
				case Cmds.FRIEND_SCORE:
				case Cmds.REQUEST_TIME_BONUS:
				case Cmds.RANKING_POOL:
                    break;
				default:
					// These three commands fail silently. Any other command shows the trouble text
					// with the user ID, client version and error code, and the OK button returns
					// to the title scene.
					string str = string.Format("Error: {0}\n{1},{2},{3}", 
												Extern.GetMsg("NETWORK_TROUBLE"),
												GetUserData().UserID,
												GameSetting.VERSION, 
												error);
					GameExtern.OkBox(str, RestartGame);
				break;
			}

			break;

        // A duplicate command is ignored with no dialog.
        case Errors.DUPLECATION_CMD:
            break;
		case Errors.UNAUTHORIZED:
			GameExtern.OkBox(Extern.GetMsg("INVAILID_SESSION"), RestartGame);
			break;
		case Errors.TRY_NEXT:
			try
			{
				// msg is expected to hold the maintenance end time. The minutes left are truncated
				// to an int; for example, an end time 90.5 minutes after now shows 90. A msg that
				// does not parse shows the default error instead.
				DateTime maintain = DateTime.Parse(msg);
				TimeSpan time = maintain - Extern.GetCurTime();
				string strMsg = string.Format(Extern.GetMsg("TRY_NEXT_SERVERERROR"), (int)time.TotalMinutes);
				GameExtern.OkBox(strMsg, null);
			}
			catch
			{
				GameExtern.OkBox(Extern.GetMsg("DEFAULT_COMMONERROR"), null);
			} 
			break;
		case Errors.NOT_FOUND_PRODUCT:
			GameExtern.OkBox(Extern.GetMsg("NOT_FOUND_PRODUCT"), null);
			break;
		case Errors.EXPIRED_COSTUME:
			GameExtern.OkBox(Extern.GetMsg("EXPIRED_COSTUME"), null);
			break;
		case Errors.CODE_GROUP_LIMIT:
			GameExtern.OkBox(Extern.GetMsg("CODE_GROUP_LIMIT"), null);
			break;
		case Errors.FUNCTION_STOPPED:
			GameExtern.OkBox(Extern.GetMsg("FUNCTION_STOPPED_SERVERERROR"), null);
			break;
		case Errors.REQUIRE_UPDATE:
			try
			{
				// The server message is placed into the localized template. If formatting throws,
				// the default error message is shown instead.
				string strMsg = string.Format(Extern.GetMsg("REQUIRE_UPDATE_SERVERERROR"), msg);
				GameExtern.OkBox(strMsg, null);
			}
			catch
			{
				GameExtern.OkBox(Extern.GetMsg("DEFAULT_COMMONERROR"), null);
			} 
			break;
		}
	}
	
	private void RestartGame()
	{
		Extern.GoTitleScene();
	}
}
