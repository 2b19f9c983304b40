/*
 * Runs a pet mini-game popup where the player pays coins, or plays free, to send the pet off, then
 * animates the reward the server returns. Init builds the UI prefab and then the Spine character.
 * A fish click goes through SendLoolooPacket, and the reply lands in RecvLoolooPacket, which
 * records the reward and starts the TAKE motion. The Spine Complete callback EndLoolooMotion then
 * chains motions and spawns the currency effect, and DoneEffect either plays the heart-box
 * sequence or calls SetData to reopen the buttons. m_EnbleClick locks the round, so only one
 * request is in flight and closing is blocked until it ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using SimpleJSON;


public class LoolooPopup : MonoBehaviour {

	/// <summary>
	/// Coin cost of one paid play; it is also the threshold for the price label colour and the
	/// value logged as coins used.
	/// </summary>
	private const int FISH_PRICE = 10000;

	/// <summary>
	/// Character states: SetLoolooMotion maps each one to a Spine clip, and EndLoolooMotion picks
	/// the next one when a clip finishes.
	/// </summary>
	private enum LOOLOO_MOTION {
		NONE = 0,
		TAKE,
		GET_GEM,
		GET_TICKET,
		GET_TIARA,
		GET_HEART,
		IDLE_0,
		IDLE_1,
		GET_EMPYT_0,
		GET_EMPYT_1,
		GET_EMPYT_2
	}
	/// <summary>
	/// Reward category read from the server reply; it decides which motion follows TAKE.
	/// </summary>
	private enum LOOLOO_REWARD
	{
		NONE = 0,
		EMPTY,
		GEM,
		TICKET,
		TIARA,
		HEART
	}

	private static LoolooPopup _instance = null;

	private GameObject objPrefab;
	private GameObject objLooloo;

	private UIPanel _UIPanel;

	/// <summary>
	/// Current heart-box step, read by EndHeartBoxMotion to move from START to PLAY to COMPLETE and
	/// back to WAIT.
	/// </summary>
	private HEART_BOX_MOTION m_CurBoxMotion;
	private SkeletonAnimation m_HeartBoxAni;
	private UIProgressBar m_HeartBar;
	private UILabel m_labelHeartPoint;
	/// <summary>
	/// Box-gem bonus from the last reply. Above zero, it makes DoneEffect play the box sequence,
	/// and it is spliced into the box clip names; SetData resets it to 0 at the end of each round.
	/// </summary>
	private int m_GetBoxGem;

	private LOOLOO_MOTION m_CurMotion;
	private SkeletonAnimation m_Ani;
	private LOOLOO_REWARD m_Reward;

	private UIButton m_FishBtn;
	private UIButton m_ExitBtn;
	private AdsViewCtrl m_adsBtn;
	private UILabel m_labelFishPrice;

	/// <summary>
	/// Amount of the main reward, passed to the currency effect and to analytics.
	/// </summary>
	private int m_GetCount;
	/// <summary>
	/// Coins spent on the current play: FISH_PRICE for a paid play, 0 for the free one; only a
	/// positive value is logged as coin use.
	/// </summary>
	private int m_UsePrice;

	/// <summary>
	/// False from the moment a request is sent until the round's animations end; it blocks new
	/// requests and closing.
	/// </summary>
	private bool m_EnbleClick = true;

	/// <summary>
	/// Returns the cached instance, or else one found in the scene, or else a new GameObject
	/// carrying this component, so callers never get null.
	/// </summary>
	public static LoolooPopup Instance
	{
		get
		{
			
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(LoolooPopup)) as LoolooPopup;
				
				if(!_instance)
				{
					var obj = new GameObject("LoolooPopup");
					_instance = obj.AddComponent(typeof(LoolooPopup)) as LoolooPopup;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Unlike Instance, this only checks the cached field and never searches for or creates a
	/// popup.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clearing the static lets the next Instance access find or create a fresh popup.
	/// </summary>
	void OnDestroy(){
		_instance = null;
		objPrefab = null;
		objLooloo = null;
	}

	/// <summary>
	/// Builds the UI before the character, because CreateLooloo parents the character to objPrefab
	/// and reads _UIPanel's sorting order.
	/// </summary>
	public void Init()
	{
		WorldMenuUI.Instance.IsShow (false);
		
		PopupUIManager.Instance.AddPopup (this.gameObject);
		CreatePopup ();
		CreateLooloo ();

		Sound.Play (SND.MAIL_SND);

		GameAnalyticsManager.Instance.GAPopupLog ("12.cat looloo page show");
	}

	void CreateLooloo()
	{
		objLooloo = Instantiate (Resources.Load("World/Looloo_Prefab")) as GameObject;
		objLooloo.transform.parent = objPrefab.transform;
		objLooloo.gameObject.layer = objPrefab.layer;
		objLooloo.transform.localScale = new Vector3 (1, 1, 1);
		objLooloo.transform.localPosition = new Vector3 (0, -307, 0);

		m_Ani = objLooloo.GetComponentInChildren<SkeletonAnimation> ();
		m_Ani.gameObject.layer = objPrefab.layer;
		// Spine draws through a MeshRenderer, so its sorting order is set one above the panel to
		// render in front of the popup.
		objLooloo.GetComponent<MeshRenderer> ().sortingOrder = (_UIPanel.sortingOrder + 1);

		// Subscribing before the first motion means every clip end, including the opening idle,
		// drives the state machine.
		m_Ani.state.Complete += EndLoolooMotion;
		SetLoolooMotion (LOOLOO_MOTION.IDLE_1);
	}

	/// <summary>
	/// Every clip plays once on track 0 without looping, so the next clip comes only from the
	/// Complete callback. Clearing the track and resetting to the setup pose keeps bones from the
	/// previous clip out of the new one. Invoke delays each sound to a moment inside its clip.
	/// </summary>
	void SetLoolooMotion(LOOLOO_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.state.ClearTrack (0);
		m_Ani.skeleton.SetToSetupPose ();
		switch (m_CurMotion) {
		case LOOLOO_MOTION.GET_EMPYT_0:
			Invoke ("PlaySoundFail", 3.0f);
			m_Ani.state.SetAnimation (0, "bad1", false);
			break;
		case LOOLOO_MOTION.GET_EMPYT_1:
			Invoke ("PlaySoundFail", 3.0f);
			m_Ani.state.SetAnimation (0, "bad2", false);
			break;
		case LOOLOO_MOTION.GET_EMPYT_2:
			Invoke ("PlaySoundFail", 3.0f);
			m_Ani.state.SetAnimation (0, "bad3", false);
			break;
		case LOOLOO_MOTION.TAKE:
			Sound.Play (SND.DOG_FEED_SND);
			Invoke ("PlaySoundRun", 2.5f);
			m_Ani.state.SetAnimation (0, "take", false);
			break;
		case LOOLOO_MOTION.GET_TICKET:
			Invoke ("PlaySoundSuccess", 4.3f);
			m_Ani.state.SetAnimation (0, "ticket", false);
			break;
		case LOOLOO_MOTION.GET_GEM:
			Invoke ("PlaySoundSuccess", 4.3f);
			m_Ani.state.SetAnimation (0, "gem", false);
			break;
		case LOOLOO_MOTION.GET_TIARA:
			Invoke ("PlaySoundSuccess", 4.3f);
			m_Ani.state.SetAnimation (0, "tiara", false);
			break;
		case LOOLOO_MOTION.GET_HEART:
			Invoke ("PlaySoundHeart", 4.3f);
			m_Ani.state.SetAnimation (0, "heart", false);
			break;
		case LOOLOO_MOTION.IDLE_0:
			m_Ani.state.SetAnimation (0, "idle", false);
			break;
		case LOOLOO_MOTION.IDLE_1:
			m_Ani.state.SetAnimation (0, "idle2", false);
			break;
		}
	}

	void PlaySoundHeart()
	{
		Sound.Play (SND.LULU_HEART_SND);
	}

	void PlaySoundSuccess()
	{
		Sound.Play (SND.DOG_GOOD_SND);
	}

	void PlaySoundFail()
	{
		Sound.Play (SND.DOG_FAIL_SND);
	}

	/// <summary>
	/// Chains the house sound half a second later, so TAKE plays sounds at 0, 2.5 and 3.0 seconds.
	/// </summary>
	void PlaySoundRun()
	{
		Sound.Play (SND.LULU_RUN_SND);

		Invoke ("PlaySoundHouse", 0.5f);
	}
	void PlaySoundHouse()
	{
		var snd = Sound.Play (SND.LULU_HOUSE_SND);
		// The handle returned by Sound.Play is checked before its speed is lowered to 0.8.
		if (snd) {
			snd.Speed (0.8f);
		}
	}

	/// <summary>
	/// Idle alternates: IDLE_1 always goes to IDLE_0. IDLE_0 repeats itself when the roll is 0 to
	/// 69, that is 70 rolls in 100, and otherwise plays IDLE_1. TAKE branches on m_Reward, and each
	/// reward motion emits its effect and returns to idle.
	/// </summary>
	void EndLoolooMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion) {
		case LOOLOO_MOTION.IDLE_1:
			SetLoolooMotion (LOOLOO_MOTION.IDLE_0);
			break;
		case LOOLOO_MOTION.IDLE_0:
			var rand = UnityEngine.Random.Range (0, 100);
			if (rand < 70) {
				SetLoolooMotion (LOOLOO_MOTION.IDLE_0);
			}
			else {
				SetLoolooMotion (LOOLOO_MOTION.IDLE_1);
			}
			break;
		case LOOLOO_MOTION.TAKE:
			switch (m_Reward) {
			case LOOLOO_REWARD.EMPTY:
				// The int overload of Range excludes 3, so each of the three fail clips is equally
				// likely.
				var rand2 = UnityEngine.Random.Range (0, 3);
				switch (rand2) {
				case 0:
					SetLoolooMotion (LOOLOO_MOTION.GET_EMPYT_0);
					break;
				case 1:
					SetLoolooMotion (LOOLOO_MOTION.GET_EMPYT_1);
					break;
				case 2:
					SetLoolooMotion (LOOLOO_MOTION.GET_EMPYT_2);
					break;
				}
				break;
			case LOOLOO_REWARD.GEM:
				SetLoolooMotion (LOOLOO_MOTION.GET_GEM);
				break;
			case LOOLOO_REWARD.TICKET:
				SetLoolooMotion (LOOLOO_MOTION.GET_TICKET);
				break;
			case LOOLOO_REWARD.TIARA:
				SetLoolooMotion (LOOLOO_MOTION.GET_TIARA);
				break;
			case LOOLOO_REWARD.HEART:
				SetLoolooMotion (LOOLOO_MOTION.GET_HEART);
				break;
			}
			break;
		case LOOLOO_MOTION.GET_EMPYT_0:
		case LOOLOO_MOTION.GET_EMPYT_1:
		case LOOLOO_MOTION.GET_EMPYT_2:
			// An empty result ends the round here, reopening buttons and clicks directly, without
			// DoneEffect's delay and heart-box check.
			if (m_adsBtn != null) {
				m_adsBtn.gameObject.SetActive (true);
			}
			m_FishBtn.gameObject.SetActive (true);
			m_ExitBtn.gameObject.SetActive (true);
			m_EnbleClick = true;
			SetLoolooMotion (LOOLOO_MOTION.IDLE_0);
			UpdatePriceColor ();
			UserMoneyUI.Instance.EnableButton (true);
			break;
		case LOOLOO_MOTION.GET_TICKET:
			// The effect starts at a fixed popup-local position, and DoneEffect waits one second
			// to let it play before the box or the reset.
			GameExtern.Instance.CreateInGameMoneyEffect (MoneyTypes.Ticket, m_GetCount, new Vector3 (-173, -150, 0));
			Invoke ("DoneEffect", 1.0f);
			SetLoolooMotion (LOOLOO_MOTION.IDLE_0);
			break;
		case LOOLOO_MOTION.GET_GEM:
			GameExtern.Instance.CreateInGameMoneyEffect (MoneyTypes.Gem, m_GetCount, new Vector3 (-173, -150, 0));
			Invoke ("DoneEffect", 1.0f);
			SetLoolooMotion (LOOLOO_MOTION.IDLE_0);
			break;
		case LOOLOO_MOTION.GET_TIARA:
			GameExtern.Instance.CreateInGameMoneyEffect (MoneyTypes.Tiara, m_GetCount, new Vector3 (-173, -150, 0));
			Invoke ("DoneEffect", 1.0f);
			SetLoolooMotion (LOOLOO_MOTION.IDLE_0);
			break;
		case LOOLOO_MOTION.GET_HEART:
			GameExtern.Instance.CreateInGameMoneyEffect (MoneyTypes.Heart, m_GetCount, new Vector3 (-173, -150, 0));
			Invoke ("DoneEffect", 1.0f);
			SetLoolooMotion (LOOLOO_MOTION.IDLE_0);
			break;
		}
	}

	/// <summary>
	/// Buttons and labels are bound by child GameObject name, so renaming them in the prefab leaves
	/// the fields unassigned. The first SkeletonAnimation under the prefab is taken as the heart
	/// box; this runs before CreateLooloo adds the character's skeleton under the same parent.
	/// </summary>
	void CreatePopup()
	{
		GameObject cam = GameObject.Find ("Main Camera");
		
		objPrefab = Instantiate (Resources.Load ("Over100/WorldUI/LoolooPopup")) as GameObject;
		GameObject UIRoot = GameObject.Find ("UI Root");
		objPrefab.transform.parent = UIRoot.transform;
		objPrefab.transform.localScale = new Vector3 (1, 1, 1);

		_UIPanel = objPrefab.GetComponent<UIPanel> ();

		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton> ();
		foreach(UIButton btn in btns){
			if (btn.name.Equals("FishBtn")){
				m_FishBtn = btn;
				btn.onClick.Add(new EventDelegate(ClickFishBtn));
			}
			else if (btn.name.Equals("ExitBtn")){
				m_ExitBtn = btn;
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
		}

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel> ();
		foreach (UILabel lab in labels){
			if (lab.name.Equals("FishCost")){
				m_labelFishPrice = lab;
				m_labelFishPrice.text = Extern.GetByTheThousands(FISH_PRICE);
			}
			if (lab.name.Equals("GageCnt")){
				m_labelHeartPoint = lab;
			}
		}

		m_HeartBar = objPrefab.GetComponentInChildren<UIProgressBar> ();
		m_HeartBoxAni = objPrefab.GetComponentInChildren<SkeletonAnimation> ();
		m_HeartBoxAni.state.Complete += EndHeartBoxMotion;
		// The box stays hidden until a reply carries box_gem.
		m_HeartBoxAni.gameObject.SetActive (false);

		UpdatePriceColor ();
		UpdateHeartPoint (ModelManager.Instance.GetUserData ().Heart);
	}

	/// <summary>
	/// For example, 9,999 coins shows the price in red and 10,000 shows it in white.
	/// </summary>
	public void UpdatePriceColor()
	{
		if (ModelManager.Instance.GetUserData ().Coin < FISH_PRICE) {
			m_labelFishPrice.color = Color.red;
		} else {
			m_labelFishPrice.color = Color.white;
		}
	}

	/// <summary>
	/// Clicks are ignored while an ad is playing. Otherwise a paid request is sent only when coins
	/// cover FISH_PRICE, and a message box is shown if they do not.
	/// </summary>
	void ClickFishBtn()
	{
		if (m_adsBtn != null) {
			if (m_adsBtn.m_bPlayingAds){
				return;
			}
		}

		Sound.Play(SND.SELECT_BT_SND);

		if (ModelManager.Instance.GetUserData ().Coin >= FISH_PRICE) {
			SendLoolooPacket(FISH_PRICE, PetPlayTypes.Looloo_10000);
		} 
		else {
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
		}
	}

	/// <summary>
	/// Price 0 and type Looloo_FREE make SendLoolooPacket skip the coin countdown, and
	/// RecvLoolooPacket skips the coin-use log.
	/// </summary>
	void ClickFishBtnForAds()
	{
		SendLoolooPacket(0, PetPlayTypes.Looloo_FREE);
	}


	void ClickClose()
	{
		if (m_EnbleClick) {
			Release ();
		}
	}

	/// <summary>
	/// Restores the money display and the world menu and unregisters the popup. It then destroys
	/// the character, the UI prefab and this object, whose OnDestroy clears the static.
	/// </summary>
	void Release()
	{
		UserMoneyUI.Instance.UpdateUserMoney (false);
		WorldMenuUI.Instance.IsShow (true);
		PopupUIManager.Instance.RemoveObject (this.gameObject);
		
		Destroy (objLooloo);
		Destroy (objPrefab);
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Also the error path from RecvLoolooPacket. With a box bonus pending, it fills the heart bar
	/// to 1000/1000 and starts the box sequence, which calls SetData at its end; otherwise it
	/// resets at once.
	/// </summary>
	void DoneEffect()
	{
		if (m_GetBoxGem > 0) {
			UpdateHeartPoint (1000);
			m_HeartBoxAni.gameObject.SetActive (true);
			SetHeartBoxMotion (HEART_BOX_MOTION.START);
		} 
		else {
			SetData ();
		}
	}

	/// <summary>
	/// Ends a round: clears the box bonus, shows the buttons, allows clicks again and refreshes the
	/// money, price colour and heart bar from user data.
	/// </summary>
	void SetData()
	{
		m_GetBoxGem = 0;
		if (m_adsBtn != null) {
			m_adsBtn.gameObject.SetActive (true);
		}
		m_FishBtn.gameObject.SetActive (true);
		m_ExitBtn.gameObject.SetActive (true);
		m_EnbleClick = true;
		UserMoneyUI.Instance.EnableButton (true);
		UserMoneyUI.Instance.UpdateUserMoney (true);	
		UpdatePriceColor ();
		UpdateHeartPoint (ModelManager.Instance.GetUserData ().Heart);
	}

	/// <summary>
	/// The bar fills out of 1000, so 250 gives a value of 0.25 and the label "250/1000". The float
	/// divisor avoids integer division, which would give 0 for anything under 1000.
	/// </summary>
	void UpdateHeartPoint(int point)
	{
		m_HeartBar.value = point / 1000f;
		m_labelHeartPoint.text = point + "/1000";
	}
	/// <summary>
	/// WAIT and START share the wait clip. Box clip names append the gem count, so an m_GetBoxGem
	/// of 3 plays "1_jem_3" and then "2_jem_3".
	/// </summary>
	void SetHeartBoxMotion(HEART_BOX_MOTION motion)
	{
		m_CurBoxMotion = motion;
		m_HeartBoxAni.state.ClearTrack (0);
		m_HeartBoxAni.skeleton.SetToSetupPose ();
		switch (m_CurBoxMotion) {
		case HEART_BOX_MOTION.WAIT:
		case HEART_BOX_MOTION.START:
			m_HeartBoxAni.state.SetAnimation (0, "0_wait", false);
			break;
		case HEART_BOX_MOTION.PLAY:
			Sound.Play (SND.GIFT_GET_SND);
			m_HeartBoxAni.state.SetAnimation (0, "1_jem_"+ m_GetBoxGem, false);
			break;
		case HEART_BOX_MOTION.COMPLETE:
			m_HeartBoxAni.state.SetAnimation (0, "2_jem_" + m_GetBoxGem, false);
			break;
		}
	}

	/// <summary>
	/// After COMPLETE the box resets to WAIT, is hidden, and SetData ends the round. WAIT has no
	/// case, so its clip end stops the chain.
	/// </summary>
	void EndHeartBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurBoxMotion) {
		case HEART_BOX_MOTION.START:
			SetHeartBoxMotion (HEART_BOX_MOTION.PLAY);
			break;
		case HEART_BOX_MOTION.PLAY:
			SetHeartBoxMotion (HEART_BOX_MOTION.COMPLETE);
			break;
		case HEART_BOX_MOTION.COMPLETE:
			SetHeartBoxMotion (HEART_BOX_MOTION.WAIT);
			m_HeartBoxAni.gameObject.SetActive (false);
			SetData ();
			break;
		}
	}

	/// <summary>
	/// Locks the round and hides the buttons. For paid plays it starts counting the coin display
	/// down by the price before the server replies. It then queues a PUPPY request with the session
	/// key and play type, and the reply goes to RecvLoolooPacket.
	/// </summary>
	void SendLoolooPacket(int price, PetPlayTypes type)
	{
		if (!m_EnbleClick) {return;}
		m_EnbleClick = false;
		m_UsePrice = price;

		UserMoneyUI.Instance.EnableButton (false);
		if (type != PetPlayTypes.Looloo_FREE) {
			UserMoneyUI.Instance.SetCoinNumberAni (-price);
		}

		if (m_adsBtn != null) {
			m_adsBtn.gameObject.SetActive (false);
		}
		m_FishBtn.gameObject.SetActive (false);
		m_ExitBtn.gameObject.SetActive (false);

		var request = new GameObject ("Request").AddComponent<Request> ();
		request.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
		request.JsonInsertInt ((int)type, "type");
		request.DoneFun = RecvLoolooPacket;
		request.m_nCmd = Cmds.PUPPY;
		VirtualServer.Instance.PushPacket (request);
	}
	
	void RecvLoolooPacket(JSONNode response, Errors error)
	{
		// On error no motion plays; DoneEffect finds m_GetBoxGem at the 0 left by the last SetData
		// and ends the round.
		if (error != Errors.NO_ERR) {
			DoneEffect ();
			return;
		}

		m_GetCount = 0;
		m_Reward = LOOLOO_REWARD.EMPTY;

		// Fields are checked in the order gem, ticket, tiara, heart, and each positive one
		// overwrites the one before. A reply with gem 5 and ticket 2 therefore shows TICKET with a
		// count of 2.
		if (response ["user"] ["add_gem"].AsInt > 0) {
			m_Reward = LOOLOO_REWARD.GEM;
			m_GetCount = response ["user"] ["add_gem"].AsInt;
		} 
		if (response ["user"] ["add_ticket"].AsInt > 0) {
			m_Reward = LOOLOO_REWARD.TICKET;
			m_GetCount = response ["user"] ["add_ticket"].AsInt;
		} 
		if (response ["user"] ["add_tiara"].AsInt > 0) {
			m_Reward = LOOLOO_REWARD.TIARA;
			m_GetCount = response ["user"] ["add_tiara"].AsInt;
		} 

		int heartN = 0;
		if (response ["user"] ["add_heart_point"].AsInt > 0) {
			m_Reward = LOOLOO_REWARD.HEART;
			// heartN stays 0 unless hearts were gained, so the log's Content records only a heart
			// gain.
			heartN = m_GetCount = response ["user"] ["add_heart_point"].AsInt;
		} 
		if (response ["user"] ["box_gem"].AsInt > 0) {
			m_GetBoxGem = response ["user"] ["box_gem"].AsInt;
		} 

		// TAKE starts only after the reply, so the reward clip that follows is already known when
		// TAKE completes.
		SetLoolooMotion (LOOLOO_MOTION.TAKE);

		// Heart rewards and empty results get no money-get log here.
		switch (m_Reward) {
		case LOOLOO_REWARD.GEM:
			GameAnalyticsManager.Instance.GAMoenyGetLog ("cat looloo", "LooLoo", "Gems", m_GetCount);
			break;
		case LOOLOO_REWARD.TICKET:
			GameAnalyticsManager.Instance.GAMoenyGetLog ("cat looloo", "LooLoo", "Ticket", m_GetCount);
			break;
		case LOOLOO_REWARD.TIARA:
			GameAnalyticsManager.Instance.GAMoenyGetLog ("cat looloo", "LooLoo", "Tiara", m_GetCount);
			break;
		}
		if (m_UsePrice > 0) {
			GameAnalyticsManager.Instance.GAMoenyUseLog ("cat looloo", "LooLoo", "Conys", Math.Abs (m_UsePrice));
		}

		Dictionary<string,object> gdata = new Dictionary<string, object>();
		gdata.Clear ();
		gdata.Add ("Reward Type", m_Reward.ToString());
		gdata.Add ("Reward Cnt", m_GetCount);
		GameLog.Instance.LogEvent ("Looloo", gdata);
		
		Dictionary<string,object> kdata = new Dictionary<string, object>();
		kdata.Clear();
		kdata.Add("LogNo","30116");
		kdata.Add("UseCoin",FISH_PRICE);//사용한 코인 수
		kdata.Add ("GainCoin", 0);//획득한 코인 수
		kdata.Add ("GainpCoin", 0);//캐쉬머니
		kdata.Add ("UseGem", 0);//사용한 젬 수
		kdata.Add ("GainGem", 0);//획득한 젬 수
		kdata.Add ("GainpGem", 0);//캐쉬젬 수
		kdata.Add ("UseVitamin", "0");//사용한 비타민 수
		kdata.Add ("GainVitamin", 0);//획득한 비타민 수
		kdata.Add ("GainpVitamin", 0);//캐쉬비타민 수
		kdata.Add ("GainTiara", 0);//획득한 티아라 수
		kdata.Add ("GainpTiara", 0);//캐쉬티아라
		kdata.Add ("UseTiara", 0);
		kdata.Add ("GainTicket", 0);////획득한 티켓 수
		kdata.Add ("UseTicket", 0);
		kdata.Add ("BeforeHair", string.Empty);//변경 전 머리
		kdata.Add ("BeforeEye", string.Empty);//변경 전 눈
		kdata.Add ("BeforeBody", string.Empty);//.변경 전 몸
		kdata.Add ("BeforeShoulder", string.Empty);//변경 전 악세
		kdata.Add ("MailSender", string.Empty);//연관된 ID 있을때 아니면 빈값
		kdata.Add ("MailMessage", string.Empty);//메일 내용 기록 있을때 아니면 빈값
		// For example, a gain of 50 hearts with a stored total of 300 logs "G:50, T:300".
		kdata.Add ("Content", string.Format("G:{0}, T:{1}", heartN, ModelManager.Instance.GetUserData().Heart));
		kdata.Add ("Product_ID", string.Empty);// 구매한 ID
		kdata.Add ("Result", 0);
		// ETC holds FAIL for an empty result and otherwise the reward name, such as GEM.
		if( m_Reward == LOOLOO_REWARD.EMPTY ) {
			kdata.Add("ETC", "FAIL");
		} 
		else {
			kdata.Add("ETC", m_Reward.ToString ());
		}
		KochavaManager.Instance.SendEvent ("Looloo", kdata);
	}
}

// Sent to the server as the PUPPY "type"; DogPopup sends 0, 1 and 3 for the dog.
public enum PetPlayTypes
{
	Looloo_10000 = 2,
	Looloo_FREE = 4
}
