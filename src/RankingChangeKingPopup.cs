/*
 * Shows the ranking king-change popup. InitData fills the new king's face slot and, when there is
 * one, the previous king's slot from the area's winner history. It then queues the positive clear
 * rewards, logs them, registers the popup and schedules RunStartFx one second later. RunStartFx
 * runs coroutines that slide the new king along the curve through markers 0-1-2 and the old king
 * through markers 2-3-4. Whichever coroutine finishes last sets m_bCompleteChangeKing, which gates
 * the reward button, ClickClose and Release. Pressing the button plays one money effect per queued
 * reward, after which Release opens RankingEndScorePopup and destroys this popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Spine;
using Spine.Unity;

public class RankingChangeKingPopup : MonoBehaviour
{
	/// <summary>
	/// Counts the reward effects already spawned. Each new effect is shifted 100 units further
	/// right, and the count is reset to zero once the queue is empty.
	/// </summary>
	private int m_nEffectCount;

	/// <summary>
	/// The single live instance, set in Awake and cleared in OnDestroy, so GetClass builds a new
	/// popup only when none exists.
	/// </summary>
	private static RankingChangeKingPopup _instance = null;

	private UIButton m_btnGetReward = null;
	private RankingKingFaceSlot m_faceSlotNew = null;
	private RankingKingFaceSlot m_faceSlotOld = null;
	private RankingWinnerHistory m_kingInfoNew = null;
	private RankingWinnerHistory m_kingInfoOld = null;
	/// <summary>
	/// Guard flags: m_bRunReward stops a second press from restarting the reward sequence, and
	/// m_bDestory stops Release from running twice.
	/// </summary>
	private bool m_bRunReward;
	private bool m_bDestory;

	/// <summary>
	/// Rewards waiting to be shown, in the order SetReward added them. Only counts above zero are
	/// stored, and RunRewardEffect consumes them from the front.
	/// </summary>
	private List<KeyValuePair<MoneyTypes, int>> m_RewardList = new List<KeyValuePair<MoneyTypes, int>>();

	/// <summary>
	/// Becomes true only after the king-change animation ends. Until then the reward button,
	/// ClickClose and Release all return without doing anything.
	/// </summary>
	private bool m_bCompleteChangeKing;
	private NcRotation m_rotationForOldKing = null;

	/// <summary>
	/// Five marker objects whose local positions are the curve control points. Markers 0, 1 and 2
	/// form the new king's curve and markers 2, 3 and 4 form the old king's, so marker 2 is shared.
	/// </summary>
	private GameObject[] m_objPosInfos = new GameObject[5] { null, null, null, null, null };
	/// <summary>
	/// Curve progress per second. At 2.0 the new king's move takes about 0.5 s, and at 1.0 the old
	/// king's move takes about 1 s, starting m_fOldDelay seconds after the new king's.
	/// </summary>
	private float m_fSpeed_1 = 2.0f;
	private float m_fSpeed_2 = 1.0f;
	private float m_fOldDelay = 0.4f;

	private SkeletonAnimation m_Ani;
	private int m_nGetMedal = 0;

	// getter
	public static RankingChangeKingPopup GetClass()
	{
		// Lazily loads the prefab from the "ranking" bundle and parents it under the "UI Root"
		// object at zero local position and unit scale.
		if (_instance == null)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingChangeKingPopup");
			GameObject obj = (GameObject)Instantiate(prefab);

			_instance = obj.GetComponent<RankingChangeKingPopup>();

			GameObject uiroot = GameObject.Find("UI Root");
			obj.transform.parent = uiroot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		return _instance;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Awake()
	{
		_instance = this;

		m_faceSlotOld = transform.Find("PanelUserSlot/RankingKingFaceSlot_Old").gameObject.GetComponent<RankingKingFaceSlot>();
		m_faceSlotNew = transform.Find("PanelUserSlot/RankingKingFaceSlot_New").gameObject.GetComponent<RankingKingFaceSlot>();

		// The old king's rotation stays off until ProcChangeKingOld starts moving that slot.
		m_rotationForOldKing = m_faceSlotOld.gameObject.GetComponent<NcRotation>();
		m_rotationForOldKing.enabled = false;

		m_btnGetReward = transform.Find("BasePanel/btn_Get_Reward").gameObject.GetComponent<UIButton>();
		// The button only starts the reward sequence; its guards live in OnBtnGetReward.
		m_btnGetReward.onClick.Add(new EventDelegate(OnBtnGetReward));

		UILabel lableInfo = transform.Find("BasePanel/Label_info").gameObject.GetComponent<UILabel>();
		lableInfo.trueTypeFont = Config.Instance.FONT;
		lableInfo.text = Extern.GetMsg("RANKING_ETCPOPUP_MENT1");

		m_objPosInfos[0] = transform.Find("PanelUserSlot/posInfo_0").gameObject;
		m_objPosInfos[1] = transform.Find("PanelUserSlot/posInfo_1").gameObject;
		m_objPosInfos[2] = transform.Find("PanelUserSlot/posInfo_2").gameObject;
		m_objPosInfos[3] = transform.Find("PanelUserSlot/posInfo_3").gameObject;
		m_objPosInfos[4] = transform.Find("PanelUserSlot/posInfo_4").gameObject;
	}

	void EndAni(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Registered on the Spine Complete event in InitData. When a track completes, track 0 is
		// set to loop the wait animation, so the start animation plays only once.
		m_Ani.state.SetAnimation(0, "3_king_wait", true);
	}

	public void InitData(SimpleJSON.JSONNode response, int nMedalCount)
	{
		m_nGetMedal = nMedalCount;

		m_Ani = transform.Find("ChampionshipOpen").gameObject.GetComponent<SkeletonAnimation>();

		MyAssetBundle.ChangeShader(m_Ani.gameObject);

		// Resets the skeleton and clears track 0 so the one-shot start animation begins from the
		// setup pose rather than from whatever was playing on the track.
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		m_Ani.state.SetAnimation(0, "3_king_start", false);
		m_Ani.state.Complete += EndAni;
			
		// Winner history for the current area is keyed by the area item's string form; entry 0 is
		// the new king and entry 1 the previous one. With exactly one entry there is no previous
		// king, so the old slot is hidden and m_kingInfoOld stays null. That null later makes
		// RunStartFx skip the old-king move and lets ProcChangeKingNew complete the change.
		if (response["winner_history"][GameExtern.Instance.AreaItem.ToString()].Count == 1)
		{
			JSONArray nowarray = response["winner_history"][GameExtern.Instance.AreaItem.ToString()] as JSONArray;
			m_kingInfoNew = new RankingWinnerHistory(nowarray[0]);

			m_faceSlotOld.gameObject.SetActive(false);
			m_faceSlotNew.SetFaceData(m_kingInfoNew.m_nProfileIndex, m_kingInfoNew.m_strNickName);
		}
		else
		{
			JSONArray nowarray = response["winner_history"][GameExtern.Instance.AreaItem.ToString()] as JSONArray;
			m_kingInfoNew = new RankingWinnerHistory(nowarray[0]);
			m_kingInfoOld = new RankingWinnerHistory(nowarray[1]);

			m_faceSlotNew.SetFaceData(m_kingInfoNew.m_nProfileIndex, m_kingInfoNew.m_strNickName);
			m_faceSlotOld.SetFaceData(m_kingInfoOld.m_nProfileIndex, m_kingInfoOld.m_strNickName);
		}

		// Both reward steps read the same clear-reward values from RankingEvent: SetRewardInfo
		// queues them for display and SendRewardLog reports them.
		SetRewardInfo(response);
		SendRewardLog(response);

		PopupUIManager.Instance.AddPopup(this.gameObject);
		PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject, null);

		// The king animation starts one second after the popup opens.
		Invoke("RunStartFx", 1.0f);
	}

	void Update()
	{

	}

	/// <summary>
	/// Asks RankingEvent for the clear reward of six money types for the selected area and passes
	/// each amount to SetReward, which drops zero or negative amounts.
	/// </summary>
	void SetRewardInfo(SimpleJSON.JSONNode response)
	{
		// 클리어 보상.
		int nGem		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Gem);
		int nCoin		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Coin);
		int nTiara		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Tiara);
		int nTicket		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Ticket);
		int nVitamin	= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Energy);
		int nFreeVitamin= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.FreeEngrgy);

		SetReward(MoneyTypes.Gem, nGem);
		SetReward(MoneyTypes.Coin, nCoin);
		SetReward(MoneyTypes.Tiara, nTiara);
		SetReward(MoneyTypes.Ticket, nTicket);
		SetReward(MoneyTypes.Energy, nVitamin);
		SetReward(MoneyTypes.FreeEngrgy, nFreeVitamin);
	}

	// 보상 정보들 세팅하기.
	public void SetReward(MoneyTypes type, int cnt)
	{
		// Zero or negative counts are neither queued nor logged. For example, a clear reward of 0
		// gems produces no gem effect.
		if (cnt > 0)
		{
			m_RewardList.Add(new KeyValuePair<MoneyTypes, int>(type, cnt));

			// Writes one analytics log per money type with the labels shown. Types without a case
			// here, such as FreeEngrgy, are queued for display but not logged.
			switch (type)
			{
			case MoneyTypes.Gem:
				GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame","Gems", cnt);
				break;
			case MoneyTypes.Coin:
				GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame","Conys", cnt);
				break;
			case MoneyTypes.Tiara:
				GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame","Tiara", cnt);
				break;
			case MoneyTypes.Ticket:
				GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame","Ticket", cnt);
				break;
			case MoneyTypes.Energy:
				GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame","Vitamins", cnt);
				break;
			}
		}
	}

	void RunRewardEffect()
	{
		// Called first by OnBtnGetReward and then by itself through Invoke, spawning one effect
		// per call from the front of the queue. An empty queue ends the sequence through Release.
		// Example: with gems and coins queued, the gem effect appears at x 270, the coin effect
		// 0.3 s later at x 370, and 0.7 s after that the empty queue triggers Release.
		if(m_RewardList != null)
		{
			if (m_RewardList.Count <= 0)
			{
				Release ();
				m_nEffectCount = 0;
				return;
			}

			// Effects are placed relative to the reward button's transform, each 100 units further
			// right than the one before.
			GameExtern.Instance.CreateInGameMoneyEffect(m_RewardList[0].Key, m_RewardList[0].Value, new Vector3(270 + (m_nEffectCount * 100),-20,0), this.m_btnGetReward.transform); 
			m_RewardList.RemoveAt(0);

			if (m_RewardList.Count == 0)
			{
				Invoke("RunRewardEffect", 0.7f);
			}
			else
			{
				Invoke("RunRewardEffect", 0.3f);
			}

			m_nEffectCount++;
		}


	}

	void OnBtnGetReward()
	{
		// Ignored until the king-change animation has finished, and honoured only once, so
		// repeated taps cannot start parallel reward sequences.
		if (!m_bCompleteChangeKing)
			return;

		if (m_bRunReward)
			return;
		m_bRunReward = true;

		// 보상보내기

		RunRewardEffect();
	}

	public void ClickClose()
	{
		if (!m_bCompleteChangeKing)
			return;

		if (m_bRunReward)
			return;
		
		// Repeats the checks OnBtnGetReward makes, then closes by collecting the rewards. The
		// popup is destroyed only after the reward effects run out.
		OnBtnGetReward();
	}

	void Release()
	{
		if (!m_bCompleteChangeKing)
			return;

		if (m_bDestory)
			return;
		m_bDestory = true;
		// The end-score popup is opened before this popup is removed and destroyed.
		RankingEndScorePopup.GetClass();
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Destroy (this.gameObject);
	}

	void RunStartFx()
	{
		// Both branches start the new king's move; the old king's move runs in parallel only when
		// a previous king exists.
		if (m_kingInfoOld == null)
		{
			StartCoroutine("ProcChangeKingNew");
		}
		else
		{
			StartCoroutine("ProcChangeKingNew");
			StartCoroutine("ProcChangeKingOld");
		}
	}

	/// <summary>
	/// Moves the new king's slot along the three-point curve through markers 0, 1 and 2, then shows
	/// the star effect. Progress is clamped at 1 so the last frame lands exactly on marker 2.
	/// Without a previous king this coroutine marks the change complete; otherwise
	/// ProcChangeKingOld does.
	/// </summary>
	public IEnumerator ProcChangeKingNew() // 0 -> 1 -> 2
	{
		Sound.Play (SND.GET_CROWN_SND, false, true);

		float fStep = 0.0f;
		while (true)
		{
			// Markers are re-read every frame, so the curve follows them if they move during the
			// animation.
			Vector3 vS = m_objPosInfos[0].transform.localPosition;
			Vector3 vM = m_objPosInfos[1].transform.localPosition;
			Vector3 vE = m_objPosInfos[2].transform.localPosition;
			
			fStep += Time.deltaTime * m_fSpeed_1;
			if (fStep >= 1.0f)
			{
				fStep = 1.0f;
			}
			Vector3 v = UtilityEx.GetVector3Bezier3Curve(vS, vM, vE, fStep);
			m_faceSlotNew.transform.localPosition = v;
			
			if (fStep >= 1.0f)
			{
				break;
			}
			
			yield return null;
		}

		GameObject objFx = transform.Find("ResultStarEffect").gameObject;
		MyAssetBundle.ChangeShader (objFx);
		objFx.SetActive(true);

		if (m_kingInfoOld == null)
		{
			CompleteChangeKing();

		}

		yield return null;
	}

	public IEnumerator ProcChangeKingOld() // 2 -> 3 -> 4
	{
		// Starts m_fOldDelay (0.4 s) after the new king, turns on the slot's rotation while it
		// travels through markers 2, 3 and 4, and marks the change complete at the end. Example:
		// with speed 1.0 and the 1 s start delay, the reward button starts working about 2.4 s
		// after InitData.
		yield return new WaitForSeconds(m_fOldDelay);

		float fStep = 0.0f;
		UIPanel panel = transform.Find("PanelUserSlot/RankingKingFaceSlot_Old").gameObject.GetComponent<UIPanel>();
		m_rotationForOldKing.enabled = true;
		
		while (true)
		{
			Vector3 vS = m_objPosInfos[2].transform.localPosition;
			Vector3 vM = m_objPosInfos[3].transform.localPosition;
			Vector3 vE = m_objPosInfos[4].transform.localPosition;
			
			fStep += Time.deltaTime * m_fSpeed_2;
			if (fStep >= 1.0f)
			{
				fStep = 1.0f;
			}
			Vector3 v = UtilityEx.GetVector3Bezier3Curve(vS, vM, vE, fStep);
			m_faceSlotOld.transform.localPosition = v;

			if (fStep >= 1.0f)
			{
				break;
			}
			
			yield return null;
		}
		
		CompleteChangeKing();
		
		yield return null;
	}

	void CompleteChangeKing()
	{
		m_bCompleteChangeKing = true;
	}


	/// <summary>
	/// Builds the analytics event payload from the same clear-reward amounts, the medal count
	/// passed to InitData, the player's current medal total and the ranking ticket count. The
	/// remaining fields are sent as zero or empty.
	/// </summary>
	public void SendRewardLog(SimpleJSON.JSONNode response)
	{
		// 클리어 보상.
		int nGem		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Gem);
		int nCoin		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Coin);
		int nTiara		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Tiara);
		int nTicket		= RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Ticket);

		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Clear ();
		eventData.Add("LogNo","30112");
		eventData.Add("UseCoin",0);
		eventData.Add("GainCoin",nCoin);
		eventData.Add("GainpCoin",0);
		eventData.Add("UseGem",0);
		eventData.Add("GainGem",nGem);
		eventData.Add("GainpGem",0);
		eventData.Add("UseVitamin","0");
		eventData.Add("GainVitamin",0);
		eventData.Add("GainpVitamin",0);
		eventData.Add("GainTiara",nTiara);
		eventData.Add("GainpTiara",0);
		eventData.Add("UseTiara",0);
		eventData.Add("GainTicket",nTicket);
		eventData.Add("UseTicket",0);
		eventData.Add("BeforeHair",string.Empty);
		eventData.Add("BeforeEye",string.Empty);
		eventData.Add("BeforeBody",string.Empty);
		eventData.Add("BeforeShoulder",string.Empty);
		eventData.Add("MailSender",string.Empty);
		eventData.Add("MailMessage",string.Empty);
		// Content joins the literal "CHEF," with the current area item's string form.
		eventData.Add("Content","CHEF," + GameExtern.Instance.AreaItem.ToString());
		eventData.Add("Product_ID",string.Empty);
		eventData.Add("Result",0);
		eventData.Add("ETC",string.Empty);
		eventData.Add("GainMedal",m_nGetMedal);
		eventData.Add("Medal",RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount);
		eventData.Add("UseChefTicket",0);
		eventData.Add("GainChefTicket",0);
		eventData.Add("ChefTicket",ModelManager.Instance.GetUserData().RankingTicket);

		KochavaManager.Instance.SendEvent ("Receive CHEF Rewards", eventData);
	}
}
