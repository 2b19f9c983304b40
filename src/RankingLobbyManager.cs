/*
 * Runs the ranking-event lobby scene. Start spawns the background and then works through a copy of
 * the event's open-area list, asking the server for item info for each area whose local hash does
 * not match; only when that queue is empty does InitData build the menus, shops, dishes and face
 * slots. Choosing an area rotates three parallel lists (shops, dishes, king-face slots) that share
 * position indices, and recomputes the kitchen and interior upgrade percentages for that area.
 * Requests go through Request objects pushed to VirtualServer, and the info and stage-start calls
 * share m_bSendPacket as a single in-flight guard. Each frame, Update eases the ticket counter
 * toward the model value and moves the two upgrade buttons on their orbits.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class RankingLobbyManager : MonoBehaviour {

	/// <summary>
	/// Registers the static instance before any Start runs, so other objects can reach this manager
	/// through GetClass during scene setup. The money bar is initialised here but stays hidden
	/// until InitDataForBase shows it.
	/// </summary>
	private void Awake() {
		s_instance = this;
		UserMoneyUI.Instance.Init();
		UserMoneyUI.Instance.Hide(); 
	}

	/// <summary>
	/// Clears the static reference so GetClass returns null once the scene is gone, and stops the
	/// looping title music that Start began.
	/// </summary>
	private void OnDestroy() {
		s_instance = null;
		if (m_Sound != null) {
			m_Sound.Stop();
		}
	}

	/// <summary>
	/// ProcUI and ProcUpgradeInfo each check their own UI references for null, so both do nothing
	/// until InitData has built the UI.
	/// </summary>
	private void Update() {
		ProcUI();
		ProcUpgradeInfo();
	}
	
	private void Start() {

		Extern.UIRootChange_WebGl();

		// The lobby background comes from the "ranking" asset bundle and is pushed back to z =
		// -400, behind the lobby objects built later.
		GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyBg");
		GameObject instance = (GameObject)GameObject.Instantiate(prefab);
		instance.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, -400.0f);
		instance.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
		MyAssetBundle.ChangeShader(instance.gameObject);

		// SendItemInfoPacket uses up this list with RemoveAt(0). OpenAreaID itself is read again
		// later by InitDataForShop and InitDataForBase.
		m_listLoadAreaUpgradeInfo = UtilityEx.DeepCopy(RankingEvent.Instance.OpenAreaID) as List<AreaItems>;
		// Starts the item-info chain. InitData runs only when the queue is empty, so the lobby UI
		// appears after every open area has been checked or fetched.
		SendItemInfoPacket();

		m_Sound = Sound.Play(SND.RANKING_TITLE_BGM_SND, true, true);


		GameAnalyticsManager.Instance.GAPopupLog("4. world chef page show");
	}




	/*--------------------------------------------------------------------*
	 * 
	 *  초기 설정
	 * 
	 *--------------------------------------------------------------------*/

	private void InitData() {

		// In NONE or LOCK state the player gets the closed message and is sent back to the world
		// scene. Nothing else in the lobby is built, and m_bAllReady keeps its earlier value.
		if (RankingEvent.Instance.State == RankingRunningState.NONE ||
		    RankingEvent.Instance.State == RankingRunningState.LOCK) {
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoWorldScene);

			return;
		}

		// Cleared here and set to true only at the end of InitDataForBase. It stays false while an
		// unregistered player is shown the profile popup.
		m_bAllReady = false;

		GameExtern.Instance.m_GameMode = GameMode.RANKING;

		// The order matters. InitDataForUI creates m_rankingKingFaceSlotCtrl, which
		// InitDataForShop reads to collect the face slots, and both must run before
		// InitDataForBase activates and indexes those objects.
		InitDataForUI();	

		InitDataForShop();
		InitCenterUI();

		if (RankingEvent.Instance.State == RankingRunningState.PLAY) {
			if (RankingEvent.Instance.m_bRegistered == true) {
				InitDataForBase();
			} else {				
				// An unregistered player in PLAY state gets the profile popup instead.
				// InitDataForBase is public and is not called on this branch here.
				RankingSelectProfilePopup.GetClass();
			}
		} else {
			InitDataForBase();
		}

		// The leaderboard is requested only when nothing is cached yet, and the request stamps its
		// refresh time.
		if (RankingEvent.Instance.m_myLeaderBoardInfo == null) {
			SendRankingRankPacket();
		}
	}

	/// <summary>
	/// Also reached from RecvRankingInfoPacket on success, so it can run more than once per scene.
	/// A repeat call that resolves to the same shop index does not move the carousel, because
	/// SetNowSelectShow returns early.
	/// </summary>
	public void InitDataForBase() {
		UserMoneyUI.Instance.Show();
		m_labelRankingTick.text = Extern.GetByTheThousands(ModelManager.Instance.GetUserData().RankingTicket);
		// If no area is selected yet, the first open area that passes CheckAreaOpen is taken. If
		// none passes, index 0 is used, so OpenAreaID must hold at least one entry here.
		if (RankingEvent.Instance.m_nowSelectAreaItem == AreaItems.NONE) {
			List<AreaItems> listOpenArea = RankingEvent.Instance.OpenAreaID;
			for (int i = 0; i < listOpenArea.Count; i++) {
				if (RankingEvent.Instance.CheckAreaOpen(listOpenArea[i]) == true) {
					RankingEvent.Instance.m_nowSelectAreaItem = listOpenArea[i];
					break;
				}
			}

			if (RankingEvent.Instance.m_nowSelectAreaItem == AreaItems.NONE) {
				RankingEvent.Instance.m_nowSelectAreaItem = listOpenArea[0];
			}
		}
		
		// Returns the shop's m_nDataListIndex, which InitDataForShop set to the shop's own
		// position in m_listLobbyShop. That is why the value can index the lists in
		// SetNowSelectShow.
		int nSelectIndex = GetLobbyShop(RankingEvent.Instance.m_nowSelectAreaItem);		
		// Passing bFirst = true snaps every shop, dish and face to its layout without animating.
		SetNowSelectShow(nSelectIndex, true);

		m_rankingKingFaceSlotCtrl.gameObject.SetActive(true);
		m_objMenuLeft.gameObject.SetActive(true);
		m_objMenuRight.gameObject.SetActive(true);
		m_stageSlotCtrl.gameObject.SetActive(true);

		// Each shop runs its own open-state check now that the UI is active.
		for (int i = 0; i < m_listLobbyShop.Count; i++) {
			m_listLobbyShop[i].RunCheckOpen();
		}

		m_rankingKingFaceSlotCtrl.InitData();
		m_stageSlotCtrl.InitData();		

		// Syncs the displayed count to the model value, so ProcUI has no gap to animate across
		// when the lobby first appears.
		m_nNowRankingTicketCount = ModelManager.Instance.GetUserData().RankingTicket;
		m_labelRankingTick.text = Extern.GetByTheThousands(m_nNowRankingTicketCount);

		// In REWARD state the leaderboard popup opens on its own for as long as
		// CheckRankingRewardCompleteTotal reports that rewards are not all complete.
		if (RankingEvent.Instance.State == RankingRunningState.REWARD) {
			if (RankingEvent.Instance.CheckRankingRewardCompleteTotal() == false) {
				OnBtnShowLeaderBoard();
			}
		}

		m_bAllReady = true;
	}

	private void SendRankingRankPacket() {

		RankingEvent.Instance.m_fLeaderBoardRefreshTime = Time.time;

		// Each request lives on a new GameObject named "Request". The server queue processes it
		// and calls DoneFun with the JSON response and an error code.
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.DoneFun = RecvRankingLeaderBoardPacket;
		request.m_nCmd = Cmds.RANKING_RANK;
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvRankingLeaderBoardPacket(JSONNode response, Errors error) {

		switch (error) {
		case Errors.NO_ERROR:
			break;
		case Errors.RANKING_CLOSE:
			break;
		}
	}




	/*--------------------------------------------------------------------*
	 * 
	 *  Ranking 공통 정보 조회
	 * 
	 *--------------------------------------------------------------------*/

	public void SendRankingInfoPacket() {

		// One in-flight flag is shared with SendRankingStageStartPackect. A call made while either
		// request is pending is dropped silently.
		if (m_bSendPacket == true) {
			return;
		}

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.DoneFun = RecvRankingInfoPacket;
		request.m_nCmd = Cmds.RANKING_INFO;
		VirtualServer.Instance.PushPacket(request);
		m_bSendPacket = true;
	}

	private void RecvRankingInfoPacket(JSONNode response, Errors error) {

		// The flag is cleared before the switch so every outcome frees it. The error branch then
		// reaches GoRefreshRankingData, which sets it again.
		m_bSendPacket = false;

		switch (error) {
		case Errors.NO_ERROR:			
			// On success the money bar is refreshed and the base setup reruns with the updated
			// data.
			UserMoneyUI.Instance.UpdateUserMoney(true);
			InitDataForBase();
			break;
		case Errors.RANKING_CLOSE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);
			break;
		}
	}

	private void GoRefreshRankingData() {
		// Sets the shared guard and never clears it, so no further info or stage-start request can
		// go out while the notice refresh leads back to the world scene.
		m_bSendPacket = true;
		NoticeManager.Instance.InitForOnlyRankingEvent(GoWorldScene);
	}
	
	/// <summary>
	/// Returns to whichever world is current, passing RANKING_LOBBY as the second scene argument.
	/// If CurWorld is neither value, nothing happens.
	/// </summary>
	private void GoWorldScene() {

		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {			
			Extern.GoScene(SCENE.FIRST_WORLD, SCENE.RANKING_LOBBY);
			return;
		}

		if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {			
			Extern.GoScene(SCENE.SECOND_WORLD, SCENE.RANKING_LOBBY);
			return;
		}

	}




	/*--------------------------------------------------------------------*
	 * 
	 *  Ranking 스테이지 시작
	 * 
	 *--------------------------------------------------------------------*/

	public void SendRankingStageStartPackect() {

		// The guard is set before the request is built, so a quick second tap cannot queue a
		// second stage start.
		if (m_bSendPacket == true) {
			return;
		}

		m_bSendPacket = true;

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		// The area is sent as its enum name and the stage as an integer. Both item fields come
		// from GameExtern as they stand.
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertInt(GameExtern.Instance.RankingStage, "stage");
		request.JsonInsertString(GameExtern.Instance.m_szUseOnceItem, "item_id");
		request.JsonInsertString(GameExtern.Instance.m_szUseFreeItem, "spcial_id");
		request.DoneFun = RecvRankingStageStartPackect;
		request.m_nCmd = Cmds.RANKING_STAGE_START;
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvRankingStageStartPackect(JSONNode response, Errors error) {

		m_bSendPacket = false;

		switch (error) {
		case Errors.NO_ERROR:

			// Each use_item entry is turned into InGameItems by name. Names the enum does not
			// define are skipped, so Enum.Parse never sees them and cannot throw. Matches are
			// appended to m_UseItemList, which this method does not clear.
			JSONNode useItemList = response["use_item"];
			for (int i = 0; i < useItemList.Count; i++) {
				
				if (System.Enum.IsDefined(typeof(InGameItems), useItemList[i].Value) == false) {
					continue;
				}

				InGameItems inGameItems = (InGameItems)System.Enum.Parse(typeof(InGameItems), useItemList[i].Value);
				GameExtern.Instance.m_UseItemList.Add(inGameItems);
			}

			UserMoneyUI.Instance.UpdateUserMoney(true);

			// SendLogForStartRankingGame reads m_UseItemList, so it has to run after the loop
			// above has filled it.
			StartRankingGame();
			SendLogForStartRankingGame();
			SendLogForUseTicket();

			// Negative add_coin or add_tiara values are amounts spent and are logged as positive
			// numbers. For example, add_coin = -300 logs 300 coins used; zero or positive values
			// log nothing.
			int nAddCoin = response["user"]["add_coin"].AsInt;
			int nAddTiara = response["user"]["add_tiara"].AsInt;

			GameAnalyticsManager.Instance.GAStageStartLog("ranking", GameExtern.Instance.AreaItem, GameExtern.Instance.RankingStage);
			GameAnalyticsManager.Instance.GAStageStartLog("master", GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage);

			if (nAddTiara < 0) {
				GameAnalyticsManager.Instance.GAMoenyUseLog("boosts before level start", "Booster", "Tiara", System.Math.Abs(nAddTiara));
			}

			if (nAddCoin < 0) {
				GameAnalyticsManager.Instance.GAMoenyUseLog("boosts before level start", "Booster", "Conys", System.Math.Abs(nAddCoin));
			}

			break;
		// A shortage of participation tickets is the only error that offers a purchase, through a
		// confirm box that opens the ticket popup.
		case Errors.NOT_ENOUGHT_PARTICIPATION:
			GameExtern.ConfirmBox(Extern.GetMsg("RANKING_SALEPOPUP_MENT3"), RunBuyRankingTicket);
			break;
		// Errors meaning the event or stage state has changed go through GoRefreshRankingData and
		// leave the lobby. Coin and item shortages below only show a message and keep the lobby
		// usable.
		case Errors.RANKING_CLOSE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);	
			break;
		case Errors.RANKING_NOT_OPEN_AREA:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_OPEN_AREA"), GoRefreshRankingData);
			break;
		case Errors.RANKING_NOT_REGIST:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_REGIST"), GoRefreshRankingData);
			break;
		case Errors.RANKING_NOT_TRYING_MODE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_TRYING_MODE"), GoRefreshRankingData);
			break;
		case Errors.MISMATCH_TRY_STAGE:
			GameExtern.OkBox(Extern.GetMsg("MISMATCH_TRY_STAGE"), GoRefreshRankingData);
			break;
		case Errors.NOT_ENOUGHT_COIN:			
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"));
			break;
		case Errors.NOT_EXIST_ITEM:			
			GameExtern.OkBox(Extern.GetMsg("NOT_EXIST_ITEM"));
			break;
		case Errors.RANKING_FINSHED:			
			GameExtern.OkBox(Extern.GetMsg("RANKING_ETCPOPUP_MENT6"), GoRefreshRankingData);
			break;
		default:
			break;
		}
	}

	public void RunBuyRankingTicket() {
		RankingBuyTicketPopup.GetClass();
	}

	private void StartRankingGame() {		
		// Loads the asset bundle named after the selected area enum. LoadStageDone then switches
		// to the game scene.
		LoadMyAssetBundle.Instance.Load(GameExtern.Instance.AreaItem.ToString(), LoadStageDone, true);
	}

	private void LoadStageDone() {
		Extern.GoScene(global::SCENE.GAME, global::SCENE.NONE);
	}

	private void SendLogForStartRankingGame() {

		// Zero-valued gain and score fields are sent as placeholders alongside the coin and
		// vitamin usage read from the analytics manager.
		Dictionary<string, object> dicData = new Dictionary<string, object>();
		dicData.Clear();
		dicData.Add ("LogNo", "20301");
		dicData.Add ("UseCoin", KochavaManager.Instance.UseCoin);
		dicData.Add ("GainCoin", 0);
		dicData.Add ("GainGem", 0);
		dicData.Add ("UseVitamin", KochavaManager.Instance.UseVitamin);
		dicData.Add ("GainVitamin", 0);
		dicData.Add ("GainTiara", 0);
		dicData.Add ("GainScore", 0);
		dicData.Add ("BeforeScore", 0);
		dicData.Add ("Score", 0);
		dicData.Add ("Content", KochavaManager.Instance.GetContentName(GameExtern.Instance.AreaItem));
		dicData.Add ("Stage", GameExtern.Instance.RankingStage);
		dicData.Add ("GainStarScore", 0);
		dicData.Add ("BeforeStarScore", 0);
		dicData.Add ("StarScore", 0);

		string strUseItem = string.Empty;

		// Each item name is split on '_' and its second part is read as an integer. A name such as
		// ITI_3 looks up special-store item 3; any other name looks up a start item by that
		// number. A second part that is not a number makes Convert.ToInt32 throw.
		if (GameExtern.Instance.m_UseItemList.Count > 0) {		
			foreach (InGameItems eachItem in GameExtern.Instance.m_UseItemList) {

				string str = eachItem.ToString();
				if (str.Contains("ITI_") == true) {
					string[] arrString = str.Split('_');
					string strItem = KochavaManager.Instance.GetSpecialStoreItemName(System.Convert.ToInt32(arrString[1]));
					// Every name is followed by a comma, so the ETC string ends with one. With no
					// items used, ETC is an empty string.
					strUseItem = strUseItem + strItem + ",";

					continue;
				}

				string[] arrStringTemp = str.Split('_');
				string strItemTemp = KochavaManager.Instance.GetStartItemName(System.Convert.ToInt32(arrStringTemp[1]));
				strUseItem = strUseItem + strItemTemp + ",";
			}
		}

		dicData.Add("ETC", strUseItem);

		KochavaManager.Instance.SendEvent("Ranking Game Start", dicData);
	}

	/// <summary>
	/// Reports that one chef ticket was used. ChefTicket is whatever the model holds when this
	/// runs, and Medal falls back to 0 when no leaderboard entry is cached.
	/// </summary>
	private void SendLogForUseTicket() {

		Dictionary<string, object> dicData = new Dictionary<string, object>();
		dicData.Clear();
		dicData.Add ("LogNo", "30119");
		dicData.Add ("UseCoin", 0);
		dicData.Add ("GainCoin", 0);			
		dicData.Add ("GainpCoin", 0);			
		dicData.Add ("UseGem", 0);
		dicData.Add ("GainGem", 0);
		dicData.Add ("GainpGem", 0);
		dicData.Add ("UseVitamin", "0");
		dicData.Add ("GainVitamin", 0);	
		dicData.Add ("GainpVitamin", 0);
		dicData.Add ("GainTiara", 0);
		dicData.Add ("GainpTiara", 0);
		dicData.Add ("UseTiara", 0);

		dicData.Add ("GainTicket", 0);
		dicData.Add ("UseTicket", 0);

		dicData.Add ("BeforeHair", string.Empty);
		dicData.Add ("BeforeEye", string.Empty);
		dicData.Add ("BeforeBody", string.Empty);
		dicData.Add ("BeforeShoulder", string.Empty);

		dicData.Add ("MailSender", string.Empty);
		dicData.Add ("MailMessage", string.Empty);
		dicData.Add ("Content", string.Empty);
		dicData.Add ("Product_ID", string.Empty);

		dicData.Add ("Result", 0);
		dicData.Add ("ETC", string.Empty);
		dicData.Add ("GainMedal", 0);
		if (RankingEvent.Instance.m_myLeaderBoardInfo != null) {
			dicData.Add ("Medal", RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount);
		} else {
			dicData.Add ("Medal", 0);
		}

		dicData.Add ("UseChefTicket", 1);
		dicData.Add ("GainChefTicket", 0);
		dicData.Add ("ChefTicket", ModelManager.Instance.GetUserData().RankingTicket);

		KochavaManager.Instance.SendEvent("USE CHEF TICKET", dicData);
	}



	/*--------------------------------------------------------------------*
	 * 
	 *  Shop 설정
	 * 
	 *--------------------------------------------------------------------*/

	private void InitDataForShop() {
		
		// Builds one shop per open area from the Resources prefab "World/Shop_" plus the area
		// name. The loop index is passed for two of InitShop's arguments, and
		// GetLobbyShop(AreaItems) later reads m_nDataListIndex back as a list index.
		for (int i = 0; i < RankingEvent.Instance.OpenAreaID.Count; i++) { 

			AreaItems eachArea = RankingEvent.Instance.OpenAreaID[i];
			GameObject prefab = Resources.Load("World/Shop_" + eachArea) as GameObject;		
			GameObject instance = (GameObject)GameObject.Instantiate(prefab);
			RankingLobbyShop lobbyShop = instance.AddComponent<RankingLobbyShop>();
			lobbyShop.InitShop(eachArea, true, i, i);
			m_listLobbyShop.Add(lobbyShop);
		}


		// The dish prefab holds exactly three children (Bg_0 to Bg_2), and the face controller
		// holds three slots. SetNowSelectShow indexes dishes and faces with the shop index, so
		// there must be no more than three open areas.
		GameObject prefabDish = null;		
		prefabDish = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyDish");

		GameObject instanceDish = (GameObject)GameObject.Instantiate(prefabDish);

		m_listLobbyDish.Add(instanceDish.transform.Find("Bg_0").gameObject.GetComponent<RankingLobbyDish>());
		m_listLobbyDish.Add(instanceDish.transform.Find("Bg_1").gameObject.GetComponent<RankingLobbyDish>());
		m_listLobbyDish.Add(instanceDish.transform.Find("Bg_2").gameObject.GetComponent<RankingLobbyDish>());

		// The starting positions 0, 1 and 2 match the shops' starting order, so all three lists
		// begin in step.
		m_listLobbyDish[0].m_nPosIndex = 0;
		m_listLobbyDish[1].m_nPosIndex = 1;
		m_listLobbyDish[2].m_nPosIndex = 2;

		m_listLobbyKingFace.Add(m_rankingKingFaceSlotCtrl.transform.Find("RankingKingFaceSlot_0").gameObject.GetComponent<RankingKingFaceSlot>());
		m_listLobbyKingFace.Add(m_rankingKingFaceSlotCtrl.transform.Find("RankingKingFaceSlot_1").gameObject.GetComponent<RankingKingFaceSlot>());
		m_listLobbyKingFace.Add(m_rankingKingFaceSlotCtrl.transform.Find("RankingKingFaceSlot_2").gameObject.GetComponent<RankingKingFaceSlot>());
	
		m_listLobbyKingFace[0].m_nPosIndex = 0;
		m_listLobbyKingFace[1].m_nPosIndex = 1;
		m_listLobbyKingFace[2].m_nPosIndex = 2;
	}


	/// <summary>
	/// Rotates a three-slot carousel in which position 0 is the selected slot. With shops at
	/// positions 0, 1 and 2, picking the shop at 1 decrements every index to 2, 0, 1 (with -1
	/// wrapping to 2), so it lands on 0 and the move runs in reverse. Picking the shop at 2
	/// increments every index to 1, 2, 0, so it also lands on 0.
	/// </summary>
	public void SetNowSelectShow(int nIndex, bool bFirst = false) {

		// Reselecting the current index does nothing, even when bFirst is set. The field starts at
		// -1, so the first real selection always proceeds.
		if (nIndex == m_nNowSelectShopIndex) {
			return;
		}

		bool bReverseEvent = false;

		// On the first call everything is snapped to its current positions before any rotation is
		// applied.
		if (bFirst == true) {
			for (int i = 0; i < m_listLobbyShop.Count; i++) {
				m_listLobbyShop[i].ResetPos(bReverseEvent, true);
				m_listLobbyDish[i].ResetPos(bReverseEvent, true);
				m_listLobbyKingFace[i].ResetPos(bReverseEvent, true);
			}
		}
		
		m_nNowSelectShopIndex = nIndex;		
		// Publishes the chosen area to GameExtern and RankingEvent, which the stage start, the
		// upgrade buttons and UpdateItemInfo all read.
		GameExtern.Instance.AreaItem = m_listLobbyShop[m_nNowSelectShopIndex].m_Area;
		RankingEvent.Instance.m_nowSelectAreaItem = GameExtern.Instance.AreaItem;

		if (m_listLobbyShop[m_nNowSelectShopIndex].m_nPosIndex == 1) {


			for (int i = 0; i < m_listLobbyShop.Count; i++) {
				
				m_listLobbyShop[i].m_nPosIndex--;

				if (m_listLobbyShop[i].m_nPosIndex < 0) {
					m_listLobbyShop[i].m_nPosIndex = m_listLobbyShop.Count - 1;
				}

				// Dishes and faces copy the shop's position so the three lists always move
				// together.
				m_listLobbyDish[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
				m_listLobbyKingFace[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
			}

			bReverseEvent = true;
		}
		else if (m_listLobbyShop[m_nNowSelectShopIndex].m_nPosIndex == 2) {
					
			for (int i = 0; i < m_listLobbyShop.Count; i++) {
				
				m_listLobbyShop[i].m_nPosIndex++;

				if (m_listLobbyShop[i].m_nPosIndex >= m_listLobbyShop.Count) {
					m_listLobbyShop[i].m_nPosIndex = 0;
				}
				
				m_listLobbyDish[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
				m_listLobbyKingFace[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
			}
		}


				
		// Every element is laid out again with the direction and snap flags worked out above.
		for (int i = 0; i < m_listLobbyShop.Count; i++) {
			m_listLobbyShop[i].ResetPos(bReverseEvent, bFirst);
			m_listLobbyDish[i].ResetPos(bReverseEvent, bFirst);
			m_listLobbyKingFace[i].ResetPos(bReverseEvent, bFirst);
		}

		// After the move, the slot controls refresh and UpdateItemInfo recomputes the percentages
		// for the newly selected area.
		m_stageSlotCtrl.InitDataForMove();
		m_rankingKingFaceSlotCtrl.InitData();	
		UpdateItemInfo();
	}

	/// <summary>
	/// Returns the shop that sits at the given carousel position, or null if none does.
	/// </summary>
	public RankingLobbyShop GetLobbyShop(int nPosIndex) {
		for (int i = 0; i < m_listLobbyShop.Count; i++) {
			if (m_listLobbyShop[i].m_nPosIndex == nPosIndex) {
				return m_listLobbyShop[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Maps an area to its shop's list index, or -1 when no shop was built for that area.
	/// </summary>
	public int GetLobbyShop(AreaItems type) {
		for (int i = 0; i < m_listLobbyShop.Count; i++) {
			if (m_listLobbyShop[i].m_Area == type) {
				return m_listLobbyShop[i].m_nDataListIndex;
			}
		}

		return -1;
	}



	/*--------------------------------------------------------------------*
	 * 
	 *  기타 UI 초기화
	 * 
	 *--------------------------------------------------------------------*/

	private void InitDataForUI() {
		// The menus and stage slots are parented under the scene object named "UI Root", and the
		// stage slot bar sits at y = -444. Everything built here is hidden at the end until
		// InitDataForBase activates it.
		GameObject objUIRoot = GameObject.Find("UI Root");

		GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyMenuLeft");
		m_objMenuLeft = (GameObject)GameObject.Instantiate(prefab, objUIRoot.gameObject.transform);
		m_objMenuLeft.transform.localPosition = UnityEngine.Vector3.zero;
		m_objMenuLeft.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
		m_objMenuLeft.name = "RankingLobbyMenuLeft";

		prefab = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyMenuRight");
		m_objMenuRight = (GameObject)GameObject.Instantiate(prefab, objUIRoot.gameObject.transform);
		m_objMenuRight.transform.localPosition = UnityEngine.Vector3.zero;
		m_objMenuRight.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
		m_objMenuRight.name = "RankingLobbyMenuRight";

		prefab = MyAssetBundle.LoadPrefab("ranking", "RankingStageSlotCtrl");
		GameObject instanceSlotCtrl = (GameObject)GameObject.Instantiate(prefab, objUIRoot.gameObject.transform);
		instanceSlotCtrl.transform.localPosition = new UnityEngine.Vector3(0.0f, -444.0f, 0.0f);
		instanceSlotCtrl.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
		m_stageSlotCtrl = instanceSlotCtrl.GetComponent<RankingStageSlotCtrl>();
		m_stageSlotCtrl.gameObject.name = "RankingStageSlotCtrl";

		if (m_objMenuRight != null) {

			// Button children are found by fixed paths inside the prefab, so renaming those
			// children breaks the lookup.
			UIButton btnExit = m_objMenuRight.transform.Find("Container/ExitBtn").gameObject.GetComponent<UIButton>();
			btnExit.onClick.Add(new EventDelegate(OnBtnExit));
			
			UIButton btnInfo = m_objMenuRight.transform.Find("Container/InfoBtn").gameObject.GetComponent<UIButton>();
			btnInfo.onClick.Add(new EventDelegate(OnBtnShowInfoPopup));

			UIButton btnMedalMission = m_objMenuRight.transform.Find("Container/MedalMissionBtn").gameObject.GetComponent<UIButton>();
			btnMedalMission.onClick.Add(new EventDelegate(OnBtnShowMedalMissionPopup));

			btnInfo.GetComponent<UISprite>().spriteName = "info_ko";
			btnExit.GetComponent<UISprite>().spriteName = "exit_ko";
			btnMedalMission.GetComponent<UISprite>().spriteName = "medal_ko";
		}
		

		if (m_objMenuLeft != null) {

			m_labelRankingTick = m_objMenuLeft.transform.Find("Container/PanelTicket/RankingTicketBtn/LabelTicketNum").gameObject.GetComponent<UILabel>();
			
			UIButton btnBuyRankingTick = m_objMenuLeft.transform.Find("Container/PanelTicket/RankingTicketBtn").gameObject.GetComponent<UIButton>();
			btnBuyRankingTick.onClick.Add(new EventDelegate(OnBtnBuyRankingTick));

			UIButton btnRankingReward = m_objMenuLeft.transform.Find("Container/RankAngRewardBtn").gameObject.GetComponent<UIButton>();
			btnRankingReward.onClick.Add(new EventDelegate(OnBtnShowLeaderBoard));
			btnRankingReward.gameObject.GetComponent<UISprite>().spriteName = "ranking_ko";
		}


		// Unlike the menus, the face-slot controller is instantiated without a parent.
		prefab = MyAssetBundle.LoadPrefab("ranking", "RankingKingFaceSlotCtrl");
		GameObject instance = (GameObject)GameObject.Instantiate(prefab);
		instance.transform.localPosition = UnityEngine.Vector3.zero;
		instance.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
		instance.gameObject.name = "RankingKingFaceSlotCtrl";

		m_rankingKingFaceSlotCtrl = instance.GetComponent<RankingKingFaceSlotCtrl>();

		m_rankingKingFaceSlotCtrl.gameObject.SetActive(false);
		m_objMenuLeft.gameObject.SetActive(false);
		m_objMenuRight.gameObject.SetActive(false);
		m_stageSlotCtrl.gameObject.SetActive(false);
	}

	private void OnBtnExit() {

		// m_bRunDestory is a one-way latch set on exit. Once it is set, every button handler here
		// returns at once, so repeated taps cannot start a second scene change.
		if (m_bRunDestory == true) {
			return;
		}

		m_bRunDestory = true;
		Sound.Play(SND.SELECT_BT_SND, false, false);

		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {			
			Extern.GoScene(global::SCENE.FIRST_WORLD, global::SCENE.NONE);
			return;
		}

		if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {			
			Extern.GoScene(global::SCENE.SECOND_WORLD, global::SCENE.NONE);
			return;
		}
	}
	
	private void OnBtnShowInfoPopup() {
		
		if (m_bRunDestory == true) {
			return;
		}

		RankingInfoPopup.GetClass();
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	private void OnBtnBuyRankingTick() {
		
		if (m_bRunDestory == true) {
			return;
		}

		Sound.Play(SND.SELECT_BT_SND, false, false);

		// Tickets can be bought only while the event is in PLAY state; in any other state a
		// message is shown instead.
		if (RankingEvent.Instance.State == RankingRunningState.PLAY) {
			RankingBuyTicketPopup.GetClass();
		} else {
			GameExtern.OkBox(Extern.GetMsg("RANKING_ETCPOPUP_MENT9"));
		}
	}

	private void OnBtnShowLeaderBoard() {
		if (m_bRunDestory == true) {
			return;
		}

		RankingTopInfoBasePopup.GetClass();
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	private void OnBtnShowMedalMissionPopup() {
		if (m_bRunDestory == true) {
			return;
		}

		RankingMedalMissionPopup.GetClass();
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	private void ProcUI() {

		if (m_labelRankingTick != null) {
			// The timer only ever grows, so after the first quarter second the counter steps by
			// one every frame for as long as it differs from the model. For example, a display of
			// 5 with a model value of 8 shows 6, 7, then 8 over three frames.
			m_fNowCheckTimeForRankingTicket = m_fNowCheckTimeForRankingTicket + Time.deltaTime;

			if (m_nNowRankingTicketCount != ModelManager.Instance.GetUserData().RankingTicket) {
				if (m_fNowCheckTimeForRankingTicket >= 0.25f) {

					if (m_nNowRankingTicketCount < ModelManager.Instance.GetUserData().RankingTicket) {
						m_nNowRankingTicketCount++;
						// The clamps stop the step from passing the target in either direction.
						if (m_nNowRankingTicketCount >= ModelManager.Instance.GetUserData().RankingTicket) {
							m_nNowRankingTicketCount = ModelManager.Instance.GetUserData().RankingTicket;
						}
					} else {
						m_nNowRankingTicketCount--;
						if (m_nNowRankingTicketCount <= ModelManager.Instance.GetUserData().RankingTicket) {
							m_nNowRankingTicketCount = ModelManager.Instance.GetUserData().RankingTicket;
						}							
					}

					if (m_labelRankingTick != null) {

						m_labelRankingTick.text = Extern.GetByTheThousands(m_nNowRankingTicketCount);
					}
				}
			}
		}
	}




	/*--------------------------------------------------------------------*
	 * 
	 *  Ranking 중앙 UI
	 * 
	 *--------------------------------------------------------------------*/

	private void SetKitchenPercent(AreaItems areaItems)
	{
		// The kitchen percentage is the sum of (level - 1) divided by the sum of (max level - 1).
		// A level of 1 therefore counts as no upgrade, and items whose max is 1 add nothing. Main
		// items ("M") count slot and operation levels, toppings ("T") count slot levels, and "B"
		// and "S" items count price levels.
		int Max = 0;
		int Lv = 0;

		// main
		{
			List<ItemStruct> mainItemList = JsonParse.Instance.GetItemList(areaItems, "M");
			foreach (ItemStruct item in mainItemList)
			{
				int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(item.ID);
				if (item.MaxSlotLevel > 1)
				{
					Max += item.MaxSlotLevel - 1;
					// A level below 1 adds nothing to Lv, but that item's max still counts toward
					// Max.
					if (slotLv >= 1)
					{
						Lv += slotLv - 1;
					}
				}

				int opLv = ModelManager.Instance.GetItemData().GetOperationLv(item.ID);
				if (item.MaxOperationLevel > 1)
				{
					Max += item.MaxOperationLevel - 1;
					if (opLv >= 1)
					{
						Lv += opLv - 1;
					}
				}
			}
		}

		// topping
		{
			List<ItemStruct> toppingItemList = JsonParse.Instance.GetItemList(areaItems, "T");
			foreach (ItemStruct item in toppingItemList)
			{
				int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(item.ID);
				if (item.MaxSlotLevel > 1)
				{
					Max += item.MaxSlotLevel - 1;
					if (slotLv >= 1)
					{
						Lv += slotLv - 1;
					}
				}
			}
		}

		// main, bonus
		{
			List<ItemStruct> bonusItemList = JsonParse.Instance.GetItemList(areaItems, "B");
			foreach (ItemStruct item in bonusItemList)
			{
				int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(item.ID);
				if (item.MaxPriceLevel > 1)
				{
					Max += item.MaxPriceLevel - 1;
					if (priceLv >= 1)
					{
						Lv += priceLv - 1;
					}
				}
			}
		}

		// special
		{
			List<ItemStruct> specialItemList = JsonParse.Instance.GetItemList(areaItems, "S");
			foreach (ItemStruct item in specialItemList)
			{
				int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(item.ID);
				if (item.MaxPriceLevel > 1)
				{
					Max += item.MaxPriceLevel - 1;
					if (priceLv >= 1)
					{
						Lv += priceLv - 1;
					}
				}
			}
		}

		// The cast truncates. For example, one main item with slot max 5 at level 3 and operation
		// max 3 at level 1 gives Max = 6 and Lv = 2, and 200 / 6 = 33.3 becomes 33.
		int percent = (int)(Lv * 100f / Max);
		m_labelKitchenPer.text = percent.ToString();
		m_labelKitchenPer.color = GetLabelColor(percent);
	}

	/// <summary>
	/// Below 30 gives a reddish tint, 30 to 69 gives yellow, and 70 or more gives green. Negative
	/// values fall into the first band.
	/// </summary>
	private Color GetLabelColor(int Percent)
	{
		Color col;
		if (Percent < 30)
		{
			col = new Color(1f, 0.38f, 0.38f, 1f);
		}
		else if (Percent >= 30 && Percent < 70)
		{
			col = new Color(1f, 0.91f, 0f, 1f);
		}
		else
		{
			col = new Color(0f, 1f, 0.14f, 1f);
		}
		return col;
	}

	/// <summary>
	/// Works like SetKitchenPercent but over interior items ("I"), summing (level - 1) against (max
	/// - 1) for their playtime, wait-time and bonus levels. Each level is added whenever its max is
	/// above 1.
	/// </summary>
	private void SetInteriorPercent(AreaItems areaItems)
	{
		int Max = 0;
		int Lv = 0;

		// decoration
		{
			List<ItemStruct> decoItemList = JsonParse.Instance.GetItemList(areaItems, "I");
			foreach (ItemStruct item in decoItemList)
			{
				int playtimeLv = ModelManager.Instance.GetItemData().GetPlaytimeLv(item.ID);
				if (item.MaxPlaytimeLevel > 1)
				{
					Max += item.MaxPlaytimeLevel - 1;
					Lv += playtimeLv - 1;
				}

				int waittimeLv = ModelManager.Instance.GetItemData().GetWaittimeLv(item.ID);
				if (item.MaxWaittimeLevel > 1)
				{
					Max += item.MaxWaittimeLevel - 1;
					Lv += waittimeLv - 1;
				}

				int bonusLv = ModelManager.Instance.GetItemData().GetBonusLv(item.ID);
				if (item.MaxBonusLevel > 1)
				{
					Max += item.MaxBonusLevel - 1;
					Lv += bonusLv - 1;
				}
			}
		}

		{
			int percent = (int)(Lv * 100f / Max);
			m_labelInteriorPer.text = percent.ToString();
			m_labelInteriorPer.color = GetLabelColor(percent);
		}
	}

	private void InitCenterUI()
	{
		// The center UI is built only once per manager, even though InitData could in principle
		// run again.
		if (m_objCenterUIPrefab != null)
		{
			return;
		}

		// The prefab is loaded from Resources and attached under "UI Root" after it is
		// instantiated.
		m_objCenterUIPrefab = Instantiate(Resources.Load("Over100/StageUI/StageMenuCenter")) as GameObject;
		GameObject objUIRoot = GameObject.Find("UI Root");
		m_objCenterUIPrefab.transform.parent = objUIRoot.transform;
		m_objCenterUIPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// 메인 버튼
		UIButton[] buttons = m_objCenterUIPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("KitchenBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickKitchen));
				m_btnKitchen = button;
				// The button's starting local position is stored as the centre of its orbit in
				// GetKitchenMovePos.
				m_originKitchenPos = m_btnKitchen.gameObject.transform.localPosition;

				m_btnKitchen.normalSprite = "kitchen_kor_0";
				m_btnKitchen.pressedSprite = "kitchen_kor_1";

				// Only the kitchen button's sprite height is read. ProcUpgradeInfo uses it to
				// shorten both connector lines.
				m_nUpgradeButtonHeight = m_btnKitchen.GetComponent<UISprite>().height;
			}
			else if (button.name.Equals("InteriorBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickInterior));
				m_btnInterior = button;
				m_originInteriorPos = m_btnInterior.gameObject.transform.localPosition;

				m_btnInterior.normalSprite = "interior_kor_0";
				m_btnInterior.pressedSprite = "interior_kor_1";
			}
		}

		UILabel[] labels = m_objCenterUIPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("KitchenPer"))
			{
				label.text = string.Empty;
				m_labelKitchenPer = label;
			}
			else if (label.name.Equals("InteriorPer"))
			{
				label.text = string.Empty;
				m_labelInteriorPer = label;
			}
		}

		UISprite[] sprites = m_objCenterUIPrefab.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			if (sprite.name.Equals("KitchenNewIcon"))
			{
				sprite.gameObject.SetActive(false);
			}
			else if (sprite.name.Equals("KitchenLine"))
			{
				m_sprKitchenLine = sprite;
			}
			else if (sprite.name.Equals("InteriorLine"))
			{
				m_sprInteriorLine = sprite;
			}
		}

		// The two orbits start half a turn apart, at 0 and 180 degrees.
		m_kitchenMoveAngle = 0.0f;
		m_interiorMoveAngle = 180f;
	}

	private void ClickKitchen()
	{
		// Loads the selected area's bundle first. The popup opens only in the callback, with 0 as
		// its first argument here and 1 in GoInteriorUpgrade.
		LoadMyAssetBundle.Instance.Load(RankingEvent.Instance.m_nowSelectAreaItem.ToString(), GoKitchenUpgrade, true);
	}

	private void ClickInterior()
	{
		LoadMyAssetBundle.Instance.Load(RankingEvent.Instance.m_nowSelectAreaItem.ToString(), GoInteriorUpgrade, true);
	}

	private void GoKitchenUpgrade() {
		int nNowStage = ModelManager.Instance.GetStageModel().GetNormalTryStage();
		UpgradePopup.Instance.Init(0, UITutorialManager.Instance.m_IsTutorial, nNowStage);
	}

	private void GoInteriorUpgrade() {
		int nNowStage = ModelManager.Instance.GetStageModel().GetNormalTryStage();
		UpgradePopup.Instance.Init(1, UITutorialManager.Instance.m_IsTutorial, nNowStage);
	}


	/// <summary>
	/// Gives a point on an ellipse of 50 by 30 units around Pos, then advances the angle by 360 *
	/// deltaTime / 13 degrees, about 0.46 degrees per frame at 60 fps. The returned point uses the
	/// angle from before the advance. Past 360 the angle resets to 0 rather than wrapping the
	/// excess.
	/// </summary>
	private UnityEngine.Vector3 GetKitchenMovePos(UnityEngine.Vector3 Pos)
	{
		UnityEngine.Vector3 ResultPos = Pos;

		float x = 50f;
		float y = 30f;

		ResultPos.x = ResultPos.x + UnityEngine.Mathf.Cos(Mathf.Deg2Rad * m_kitchenMoveAngle) * x;
		ResultPos.y = ResultPos.y + UnityEngine.Mathf.Sin(Mathf.Deg2Rad * m_kitchenMoveAngle) * y;

		// 13초 짜리 원운동
		float Speed = (360f * Time.deltaTime) / 13f;
		m_kitchenMoveAngle = m_kitchenMoveAngle + Speed;
		if (m_kitchenMoveAngle > 360f)
		{
			m_kitchenMoveAngle = 0f;
		}

		return ResultPos;
	}

	/// <summary>
	/// Same scheme with a 60 by 10 ellipse and a 15 second period, starting from the 180 degrees
	/// set in InitCenterUI.
	/// </summary>
	private UnityEngine.Vector3 GetInteriorMovePos(UnityEngine.Vector3 Pos)
	{
		UnityEngine.Vector3 ResultPos = Pos;

		float x = 60f;
		float y = 10f;

		ResultPos.x = ResultPos.x + UnityEngine.Mathf.Cos(Mathf.Deg2Rad * m_interiorMoveAngle) * x;
		ResultPos.y = ResultPos.y + UnityEngine.Mathf.Sin(Mathf.Deg2Rad * m_interiorMoveAngle) * y;

		// 15초 짜리 원운동
		float Speed = (360f * Time.deltaTime) / 15f;
		m_interiorMoveAngle = m_interiorMoveAngle + Speed;
		if (m_interiorMoveAngle > 360f)
		{
			m_interiorMoveAngle = 0f;
		}

		return ResultPos;
	}

	/// <summary>
	/// Returns the direction from the first point to the second, in degrees in the range -180 to
	/// 180. For example, (0,0) to (0,10) gives 90.
	/// </summary>
	public float GetAngle(float x1, float y1, float x2, float y2)
	{
		float _x = x2 - x1;
		float _y = y2 - y1;
		float angle = UnityEngine.Mathf.Rad2Deg * UnityEngine.Mathf.Atan2(_y, _x);
		return angle;
	}

	/// <summary>
	/// Straight-line distance. For example, (0,0) to (3,4) gives 5.
	/// </summary>
	public float GetDistance(float x1, float y1, float x2, float y2)
	{
		float _x = x2 - x1;
		float _y = y2 - y1;
		return UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Pow(_x, 2) + UnityEngine.Mathf.Pow(_y, 2));
	}


	public void SendItemInfoPacket() {



		// A null queue is replaced with an empty one, which falls straight through to InitData.
		if (m_listLoadAreaUpgradeInfo == null) {
			m_listLoadAreaUpgradeInfo = new List<AreaItems>();
		}


		if (m_listLoadAreaUpgradeInfo.Count <= 0) {
			InitData();
			return;
		}

		AreaItems eachArea = m_listLoadAreaUpgradeInfo[0];

		// The head area is written to GameExtern before the request is sent.
		GameExtern.Instance.AreaItem = eachArea;

		// An area whose items hash already matches is dropped and the next one is checked at once
		// through recursion. Only mismatched areas cost a round trip, and a request is forced
		// through for each of them.
		if (LocalData.Instance.CompareHash(eachArea, HashItems.ITEMS) == false)
		{
			ModelManager Model = ModelManager.Instance;
			Request request = new GameObject("Request").AddComponent<Request>();
			request.JsonInsertString(Model.GetSessionKey(), "session_key");
			request.JsonInsertString(eachArea.ToString(), "area_id");
			request.DoneFun = RecvItemInfoPacket;
			request.m_nCmd = Cmds.ITEM_INFO;
			request.m_Force = true;
			VirtualServer.Instance.PushPacket(request);
		}
		else {
			m_listLoadAreaUpgradeInfo.RemoveAt(0);
			SendItemInfoPacket();
		}
	}

	private void RecvItemInfoPacket(JSONNode response, Errors error) {


		// The head is removed whatever the error, so a failed fetch does not stall the chain. The
		// next check is scheduled by method name, so renaming SendItemInfoPacket breaks this
		// Invoke.
		m_listLoadAreaUpgradeInfo.RemoveAt(0);
		Invoke("SendItemInfoPacket", 0.15f);
	}

	// 자신이 보고 있는 area 아이템 상태를 업데이트한다.
	public void UpdateItemInfo() {

		// Points the stage model and the item data at the viewed area and fills in defaults from
		// its normal stage count. The two percentages are computed only after that.
		AreaItems eachArea = RankingEvent.Instance.m_nowSelectAreaItem;

		ModelManager Model = ModelManager.Instance;
		int MaxStage = JsonParse.Instance.GetNormalStageCount(eachArea);
		Model.GetStageModel().SelectArea(eachArea);
		Model.GetItemData().SetArea(eachArea);
		Model.GetItemData().SetDefault(eachArea, MaxStage);

		SetKitchenPercent(eachArea);
		SetInteriorPercent(eachArea);
	}

	// UI 상태 갱신
	private void ProcUpgradeInfo() {
		if (m_btnKitchen != null)
		{
			// Each frame the button moves along its orbit and the line sprite is turned to face it
			// from the sprite's own local position.
			UnityEngine.Vector3 NewKitchenButtonPos = GetKitchenMovePos(m_originKitchenPos);
			m_btnKitchen.gameObject.transform.localPosition = NewKitchenButtonPos;
			float kitchenAngle = GetAngle(m_sprKitchenLine.transform.localPosition.x, m_sprKitchenLine.transform.localPosition.y,
				NewKitchenButtonPos.x, NewKitchenButtonPos.y);
			m_sprKitchenLine.transform.rotation = Quaternion.Euler(0, 0, kitchenAngle);
			float kitchenDistance = GetDistance(
				m_sprKitchenLine.transform.localPosition.x, m_sprKitchenLine.transform.localPosition.y,
				NewKitchenButtonPos.x, NewKitchenButtonPos.y);
			// The line stops half a button height short of the button. For example, a distance of
			// 120 with a height of 80 gives a width of 80.
			m_sprKitchenLine.width = (int)kitchenDistance - (m_nUpgradeButtonHeight / 2);
		}

		if (m_btnInterior != null)
		{
			UnityEngine.Vector3 NewInteriorButtonPos = GetInteriorMovePos(m_originInteriorPos);
			m_btnInterior.gameObject.transform.localPosition = NewInteriorButtonPos;
			float interiorAngle = GetAngle(m_sprInteriorLine.transform.localPosition.x, m_sprInteriorLine.transform.localPosition.y,
				NewInteriorButtonPos.x, NewInteriorButtonPos.y);
			m_sprInteriorLine.transform.rotation = Quaternion.Euler(0, 0, interiorAngle);
			float interiorDistance = GetDistance(
				m_sprInteriorLine.transform.localPosition.x, m_sprInteriorLine.transform.localPosition.y,
				NewInteriorButtonPos.x, NewInteriorButtonPos.y);
			m_sprInteriorLine.width = (int)interiorDistance - (m_nUpgradeButtonHeight / 2);
		}
	}




	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetClass returns null outside this scene.
	/// </summary>
	private static RankingLobbyManager s_instance = null;
	public static RankingLobbyManager GetClass()
	{
		return s_instance;
	}
		

	private bool m_bRunDestory = false;
	private List<RankingLobbyShop> m_listLobbyShop = new List<RankingLobbyShop>();
	private List<RankingLobbyDish> m_listLobbyDish = new List<RankingLobbyDish>();
	private List<RankingKingFaceSlot> m_listLobbyKingFace = new List<RankingKingFaceSlot>();
	/// <summary>
	/// -1 means no shop is selected yet.
	/// </summary>
	private int m_nNowSelectShopIndex = -1;
	private Sound m_Sound;

	/// <summary>
	/// True once InitDataForBase has finished laying out the lobby.
	/// </summary>
	public bool m_bAllReady = false;
	/// <summary>
	/// Shared in-flight guard for the ranking info and stage-start requests. GoRefreshRankingData
	/// leaves it set for good.
	/// </summary>
	private bool m_bSendPacket = false;


	private GameObject m_objMenuLeft = null;
	private GameObject m_objMenuRight = null;
	private RankingStageSlotCtrl m_stageSlotCtrl = null;
	private UILabel m_labelRankingTick = null;
	private RankingKingFaceSlotCtrl m_rankingKingFaceSlotCtrl = null;
	/// <summary>
	/// The ticket count shown on screen, which ProcUI steps toward the model's RankingTicket value.
	/// </summary>
	private int m_nNowRankingTicketCount = 0;
	private float m_fNowCheckTimeForRankingTicket = 0.0f;




	private GameObject m_objCenterUIPrefab = null;
	UIButton m_btnKitchen = null;
	UIButton m_btnInterior = null;
	UnityEngine.Vector3 m_originInteriorPos;
	UnityEngine.Vector3 m_originKitchenPos;
	int m_nUpgradeButtonHeight = 0;
	UILabel m_labelKitchenPer = null;
	UILabel m_labelInteriorPer = null;
	UISprite m_sprKitchenLine = null;
	UISprite m_sprInteriorLine = null;
	/// <summary>
	/// Orbit angles, in degrees, for the kitchen and interior buttons.
	/// </summary>
	float m_kitchenMoveAngle = 0.0f;
	float m_interiorMoveAngle = 0.0f;
	/// <summary>
	/// Queue of areas still to be checked by SendItemInfoPacket, always consumed from the front.
	/// </summary>
	private List<AreaItems> m_listLoadAreaUpgradeInfo = new List<AreaItems>();
}
