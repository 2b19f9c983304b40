/*
 * Shows the end-of-stage result popup, from the score tally through to leaving the result screen.
 * Init works out the total score and the star count from the stage's star thresholds, records
 * progress and quest triggers, and sends quest and analytics data. It then builds the prefab UI
 * through CreatePopup and SetResultState. When the open tween finishes, EndOpen starts the
 * per-frame count-up of the total in Update; once the shown score passes the first star threshold,
 * the normal star animation is unfrozen and the gem effects are scheduled. The helper slides in,
 * and HelperAct sets isOpenCompleted, which gates the OK and upgrade buttons. Closing runs the
 * close tween into CloseResultPopup, which opens master mode or fades to the stage scene, and
 * Release destroys everything.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class ResultPopup : MonoBehaviour
{
	/// <summary>
	/// Singleton backing field, cleared in OnDestroy so Instance searches the scene again or
	/// creates a fresh object instead of returning a destroyed one.
	/// </summary>
	private static ResultPopup _instance = null; 

	/// <summary>
	/// Instantiated result UI, parented under "UI Root" rather than under this component's object,
	/// so Release has to destroy it separately.
	/// </summary>
	private GameObject objPrefab = null;

	private SkeletonAnimation skelaniNormalStarEffect;
	private SkeletonAnimation skelaniMasterStarEffect;
	/// <summary>
	/// Indexed by the number parsed from child names "GemEffect_N"; a flag is set to true when that
	/// gem's delayed effect is scheduled in StartGemEffect.
	/// </summary>
	private SkeletonAnimation[] saGem = new SkeletonAnimation[3];
	private bool[] isGemEffectStart	= new bool[3];
	private SkeletonAnimation saNewRecordEffect;

	private SkeletonAnimation saGiftBox;

	private UILabel labelReceipts = null;
	private UILabel labelTip = null;
	private UILabel labelTimeBonus = null;
	private UILabel labelTotal = null;
	private UILabel labelTiara = null;
	private UIButton btnOk = null;
    private UIButton btnUpgrade = null;
    private UIButton btnGiftBox = null;
	private UISprite sprMentBack = null;

	private UIWidget widgetBg = null;

	private GameObject objNorma = null;
	private GameObject objFlowerEffect = null;

	private bool isSuccess;

	private int receiptsScore;
	private int tipScore;
	private int timeBonusScore;
	private int tiaraScore;
	private int totalScore;
	private int addEnergy;

	private bool isNewRecord;

	/// <summary>
	/// Seconds elapsed in the total-score count-up; reset in Init and advanced each frame in
	/// UpdateScoreEffect.
	/// </summary>
	private float changAniTime;
	/// <summary>
	/// True from EndOpen until the counted score reaches totalScore.
	/// </summary>
	private bool isScoreAni;

	/// <summary>
	/// Only one event reward is kept: Init checks gem, then coin, then tiara, so a later nonzero
	/// value overwrites an earlier one.
	/// </summary>
	private StageGiftBox eventType;
	private int eventValue;
	private string eventName = string.Empty;
	private SkeletonAnimation boxEventAni;
	private BOX_MOTION curBoxMotion;

	private string curAniName = string.Empty;
	/// <summary>
	/// Length of the count-up: the star animation's duration plus one second on success, 1.5
	/// seconds on failure.
	/// </summary>
	private float scoreAniTime;

	private bool isNonService;
	/// <summary>
	/// Set only in HelperAct; ClickOK and ClickUpgrade ignore clicks until then.
	/// </summary>
	private bool isOpenCompleted;
	/// <summary>
	/// Stops ClickOK from starting the close sequence a second time.
	/// </summary>
	private bool isCloseStart;

	private int oldStarCount;
	private int curStarCount;
	/// <summary>
	/// Per-star score thresholds from the stage settings; index 0 is the score needed to pass at
	/// all.
	/// </summary>
	private List<int> starScoreList;

    /// <summary>
    /// Returns the scene's ResultPopup, or creates a new "ResultPopup" object carrying the
    /// component if none exists.
    /// </summary>
    public static ResultPopup Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(ResultPopup)) as ResultPopup;
				
				if(_instance == null)
				{
					GameObject container = new GameObject("ResultPopup");
					_instance = container.AddComponent(typeof(ResultPopup)) as ResultPopup;
				}
			}
			
			return _instance;
		}
	}
	
	void OnDestroy()
	{
		_instance = null;

		objPrefab = null;
		objFlowerEffect = null;
    }

	void Update()
	{
		UpdateScoreEffect();
	}

	/// <summary>
	/// Must run before anything else: every field read by CreatePopup, SetResultState and the
	/// count-up is set here before CreatePopup is called. Example: Receipts 1200, Tip 300,
	/// TimeBonus 500 gives totalScore 2000.
	/// </summary>
	public void Init(int Receipts, int Tip, int TimeBonus, int Tiara, int OldStar, int OldScore, int EventGem, int EventCoin, int EventTiara, bool IsNonService, int energy)
    {
		if(EventGem > 0) { eventType = StageGiftBox.GB_0001; eventValue = EventGem; eventName = "jem_" + eventValue.ToString(); }
		if(EventCoin > 0) { eventType = StageGiftBox.GB_0002; eventValue = EventCoin; eventName = "cony_" + EventCoin.ToString(); }
		if(EventTiara > 0) { eventType = StageGiftBox.GB_0005; eventValue = EventTiara; eventName = "tiara_" + EventTiara.ToString(); }

		addEnergy = energy;

		isOpenCompleted = false;
		isCloseStart = false;

		isNonService = IsNonService;

		// Registers the popup with the manager; ClickOK and ClickUpgrade remove it again before
		// the close tween.
		PopupUIManager.Instance.AddPopup(this.gameObject);

        receiptsScore = Receipts;
        tipScore = Tip;
        timeBonusScore = TimeBonus;
		tiaraScore = Tiara;

		// Tiara is left out of the total and is only shown as its own label in master mode.
		totalScore = receiptsScore + tipScore + timeBonusScore;

		changAniTime = 0.0f;
		isScoreAni = false;

		isNewRecord = false;

		// starScoreList is assigned only for NORMAL and MASTER; the index at the next step needs
		// it filled.
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			starScoreList = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).Stars;
			break;
		case GameMode.MASTER:
			starScoreList = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).Stars;
			break;
		}

		// Example: thresholds [1000, 2000, 3000] and total 2500 pass index 0, and the loop counts
		// 1000 and 2000, giving two stars. A total of 800 fails with zero stars.
		if(totalScore < starScoreList[0])
		{
			isSuccess = false;
			curStarCount = 0;

			Sound.Play(SND.RESULT_FALE_SND, false, false);
		}
		else
		{
			isSuccess = true;

			for(int i = 0; i < starScoreList.Count; i++)
			{
				if(starScoreList[i] <= totalScore)
				{
					curStarCount++;
				}
			}

			// Stores the next stage to focus, clamped to the stage count. Example: stage index 44
			// in an area of 45 stages gives 45, which hits the clamp and the ranking check.
			int StageListCount = 0;
			int CurStageIndex = 0;

			switch(GameExtern.Instance.m_GameMode)
			{
			case GameMode.NORMAL:
				StageListCount = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);

				CurStageIndex = GameExtern.Instance.NormalStage + 1;
				if(CurStageIndex >= StageListCount)
				{
					// After the last normal stage, with the ranking event in PLAY, sends the
					// ranking info packet when CheckAreaOpen reports the area as not open.
					if(RankingEvent.Instance.State == RankingRunningState.PLAY)
					{
						if(!RankingEvent.Instance.CheckAreaOpen(GameExtern.Instance.AreaItem))
						{
							RankingEvent.Instance.SendRankingInfoPacket();
						}
					}

					CurStageIndex = StageListCount;
				}

				Config.Instance.SetNormalFocusStage(GameExtern.Instance.AreaItem, CurStageIndex);
				break;

			case GameMode.MASTER:
				StageListCount = JsonParse.Instance.GetMasterStageCount(GameExtern.Instance.AreaItem);

				CurStageIndex = GameExtern.Instance.MasterStage + 1;
				if(CurStageIndex >= StageListCount)
				{
					CurStageIndex = StageListCount;
				}

				Config.Instance.SetMasterFocusStage(GameExtern.Instance.AreaItem, CurStageIndex);
				break;
			}
		}

		// Must be set before CreatePopup, which hides the gems of stars earned on earlier plays.
		oldStarCount = OldStar;

		CreatePopup();

		UIWidget[] uiWidgetList = objPrefab.GetComponentsInChildren<UIWidget>();
		// The "Back" widget drives the grow-edge open tween, with this object and "EndOpen" passed
		// as the callback. If no widget is found, widgetBg stays null and no open tween is started
		// here.
		UIWidget uiWidgetBg = System.Array.Find(uiWidgetList, a => a.name.Equals("Back"));
		if(uiWidgetBg != null)
		{
			widgetBg = uiWidgetBg;

			PopupUIManager.Instance.StartOpenShow_GrowEdge(uiWidgetBg.gameObject, this.gameObject, "EndOpen");
		}

		// Guest Quest Tirgger
		if(curStarCount == 0)
		{
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1006, 1);
		}

		// A first clear means the stage had no stars before and now has at least one.
		if(oldStarCount == 0 && curStarCount >= 1)
		{
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1004, 1);
		}

		if(TimeBonus > 0)
		{
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1007, TimeBonus);
		}

		// Passes the count of newly earned stars, e.g. old 1 and new 3 pass 2.
		if(oldStarCount < curStarCount)
		{
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_2003, curStarCount - oldStarCount);
		}

		// Uses the game manager's own time bonus, which is separate from the TimeBonus parameter.
		if(GameManager.Instance.m_TimeBonus > 0)
		{
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1011, GameManager.Instance.m_TimeBonus);
		}

		if(GameManager.Instance.m_UseTrashCan == false)
		{
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1013, 1);
		}

		// The cast drops the fractional part of the play time.
		int playTime = (int)GameManager.Instance.m_GameUI.m_PlayTime;
		ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1012, playTime);

		if(totalScore > 0)
		{
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1015, totalScore);
		}

		if(Tip > 0)
		{
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1016, Tip);
		}

		// Only a strictly higher total counts as a new record; isNewRecord later starts the
		// new-record effect in NormalEffectEndMotion.
		if(OldScore < totalScore)
		{
			isNewRecord = true;
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1019, 1);
		}

		if(curStarCount >= 3)
		{
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1023, 1);
		}

		// Runs after all triggers and quests above, so the packet carries their progress.
		SendQuestPacket();

		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Clear();
		data.Add("Current Thema", GameExtern.Instance.GetAreaString());
		data.Add("Current Mode", GameExtern.Instance.m_GameMode.ToString());
		data.Add("Current Stage", GameExtern.Instance.GetStage());
		data.Add("Previous Star", OldStar);
		data.Add("Current Star", curStarCount);
		data.Add("Bonus Time", TimeBonus);
		data.Add("Previous Coin", OldScore);
		data.Add("Curent Coin", totalScore);
		data.Add("Use Item Count", GameExtern.Instance.m_UseItemList.Count);

		// Used items are logged as numbered keys: "Use Item ID_0", "Use Item ID_1" and so on.
		for(int i = 0; i < GameExtern.Instance.m_UseItemList.Count; i++)
		{
			data.Add("Use Item ID_" + i, GameExtern.Instance.m_UseItemList[i].ToString());
		}
		GameLog.Instance.LogEvent("Game Result", data);

		// Kochava Send
		Dictionary<string, object> _GameEnd = new Dictionary<string, object>();
		_GameEnd.Clear();
		_GameEnd.Add("LogNo", "20201");
		_GameEnd.Add("UseCoin", 0);
		_GameEnd.Add("GainCoin", totalScore);
		_GameEnd.Add("GainGem", EventGem);
		_GameEnd.Add("UseVitamin", "0");
		_GameEnd.Add("GainVitamin", 0);
		_GameEnd.Add("GainTiara", EventTiara);
		_GameEnd.Add("Content", KochavaManager.Instance.GetContentName(GameExtern.Instance.AreaItem));
		_GameEnd.Add("Stage", GameExtern.Instance.GetStage());

		_GameEnd.Add("GainScore", totalScore);
		_GameEnd.Add("BeforeScore", OldScore);
		// "Score" reports the better of the old best and this play's total.
		if(OldScore < totalScore) { _GameEnd.Add("Score", totalScore); }
		else { _GameEnd.Add("Score", OldScore); }

		_GameEnd.Add("GainStarScore", curStarCount);
		_GameEnd.Add("BeforeStarScore", OldStar);
		_GameEnd.Add("StarScore", curStarCount);

		// Each item ID is split on '_' and its second part parsed as an int. IDs containing "ITI_"
		// are looked up as special store items, the rest as start items. Every name is followed by
		// a comma, so a non-empty list ends with one.
		string kochavaUseItem = string.Empty;
		if(GameExtern.Instance.m_UseItemList.Count > 0)
		{
			foreach(var item in GameExtern.Instance.m_UseItemList)
			{
				string strAssetID = item.ToString();

				if(strAssetID.Contains("ITI_"))
				{
					string[] isolation = strAssetID.Split('_');
					string useItemName = KochavaManager.Instance.GetSpecialStoreItemName(System.Convert.ToInt32(isolation[1]));	

					kochavaUseItem += useItemName + ",";
				}
				else
				{
					string[] isolation = strAssetID.Split('_');
					string useItemName = KochavaManager.Instance.GetStartItemName(System.Convert.ToInt32(isolation[1]));	

					kochavaUseItem += useItemName + ",";
				}
			}
		}
			
		_GameEnd.Add("ETC", kochavaUseItem);
		KochavaManager.Instance.SendEvent("Game End", _GameEnd);
	}

    /// <summary>
    /// Reads isSuccess, curStarCount, oldStarCount, addEnergy and tiaraScore, so it depends on Init
    /// having set them.
    /// </summary>
    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/GameUI/ResultPopup")) as GameObject;

        GameObject objRoot = GameObject.Find("UI Root");

		objPrefab.transform.parent = objRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objPrefab.transform.localPosition = new Vector3(0.0f, -60.0f, 0.0f);

        UITexture uiTexture = objPrefab.GetComponentInChildren<UITexture>();

		// A successful normal play keeps the prefab's own texture; normal failure and both master
		// outcomes load a replacement.
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			if(isSuccess == false)
			{
				uiTexture.mainTexture = Resources.Load("Over100/Texture/result_1") as Texture;
			}
			break;

		case GameMode.MASTER:
			if(isSuccess == true)
			{
				uiTexture.mainTexture = Resources.Load("Over100/Texture/master_result_0") as Texture;
			}
			else
			{
				uiTexture.mainTexture = Resources.Load("Over100/Texture/master_result_1") as Texture;
			}
			break;
		}

		// Binds skeletons by child name and deactivates the star effect of the mode not being
		// played.
		SkeletonAnimation[] skeletonAnimator = objPrefab.GetComponentsInChildren<SkeletonAnimation>();
		foreach(SkeletonAnimation animation in skeletonAnimator)
		{
			if(animation.name.Equals("NormalStarSpine"))
			{
				skelaniNormalStarEffect = animation;
				if(GameExtern.Instance.IsMasterMode == true)
				{
					skelaniNormalStarEffect.gameObject.SetActive(false);
				}
			}

			if(animation.name.Equals("MasterStarSpine"))
			{
				skelaniMasterStarEffect = animation;
				if(GameExtern.Instance.IsNormalMode == true)
				{
					skelaniMasterStarEffect.gameObject.SetActive(false);
				}
			}

			else if(animation.name.Contains("GemEffect_"))
			{
				// In normal mode, gem N is reset to the looping "jem_wait" pose. It is hidden on
				// failure and for indices below oldStarCount. Example: old 1 and current 3 hide
				// gem 0 and leave gems 1 and 2. In master mode, every gem is hidden.
				switch(GameExtern.Instance.m_GameMode)
				{
				case GameMode.NORMAL:
					int cnt = System.Convert.ToInt32(animation.name.Replace("GemEffect_", string.Empty));
					saGem[cnt] = animation;
					saGem[cnt].skeleton.SetSlotsToSetupPose();
					saGem[cnt].state.ClearTrack(0);
					saGem[cnt].state.SetAnimation(0, "jem_wait", true);
					isGemEffectStart[cnt] = false;

					if(isSuccess == false)
					{
						saGem[cnt].gameObject.SetActive(false);
					}
					else
					{
						if(cnt < oldStarCount)
						{
							saGem[cnt].gameObject.SetActive(false);
						}
					}
					break;

				case GameMode.MASTER:
					animation.gameObject.SetActive(false);
					break;
				}
			}

			if(animation.name.Equals("NewRecordEffect"))
			{
				// Kept hidden until the star animation completes and NormalEffectEndMotion checks
				// isNewRecord.
				saNewRecordEffect = animation;
				saNewRecordEffect.gameObject.SetActive(false);
			}
		}

		UISprite[] uiSriteList = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite ui in uiSriteList)
		{
			if(ui.name.Equals("MentBack"))
			{
				sprMentBack = ui;

				UILabel lblMentBack = sprMentBack.gameObject.GetComponentInChildren<UILabel>();
				lblMentBack.trueTypeFont = Config.Instance.FONT;

                // Star counts 0 to 2 pick a message by isNonService; three or more stars hide the
                // message sprite. A shown message closes itself after 5 seconds through an Invoke
                // by name.
                switch(curStarCount)
                {
				case 0:
					if(isNonService == true)
					{
						lblMentBack.text = Extern.GetMsg("RESULT_MENT_0");
					}
					else
					{
						lblMentBack.text = Extern.GetMsg("RESULT_MENT_3");
					}
					break;
					
                case 1:
					if(isNonService == true)
					{
						lblMentBack.text = Extern.GetMsg("RESULT_MENT_1");
					}
					else
					{
						lblMentBack.text = Extern.GetMsg("RESULT_MENT_4");
					}
                    break;
					
                case 2:
					if(isNonService == true)
					{
						lblMentBack.text = Extern.GetMsg("RESULT_MENT_2");
					}
					else
					{
						lblMentBack.text = Extern.GetMsg("RESULT_MENT_5");
					}
                    break;

				default:
					sprMentBack.gameObject.SetActive(false);
					break;
                }

				if(sprMentBack.gameObject.activeSelf == true)
				{
					Invoke("CloseMent", 5.0f);
				}
			}

			if(ui.name.Equals("AddEnergy"))
			{
				// Hides the energy sprite when no energy is added; the EnergyCnt label is blanked
				// for the same case further down.
				if(addEnergy <= 0)
				{
					ui.enabled = false;
				}
			}
		}

		UILabel[] labelList = objPrefab.GetComponentsInChildren<UILabel>();

		foreach(UILabel ui in labelList)
		{
			if(ui.name.Equals("ReceiptsScore"))
			{
				labelReceipts = ui;
			}

			else if(ui.name.Equals("TipScore"))
            {
                labelTip = ui;
            }
			
			else if(ui.name.Equals("TimeBonusScore"))
            {
                labelTimeBonus = ui;
            }
			
			else if(ui.name.Equals("TotalScore"))
            {
                labelTotal = ui;

				// In normal mode, moves the label to x = 0 and keeps its y and z.
				if(GameExtern.Instance.IsNormalMode == true)
				{
					Vector3 localPos = new Vector3(0.0f, ui.gameObject.transform.localPosition.y, ui.gameObject.transform.localPosition.z);
					ui.gameObject.transform.localPosition = localPos;
				}
            }

			else if(ui.name.Equals("TiaraScore"))
			{
				labelTiara = ui;
				labelTiara.text = tiaraScore.ToString();

				if(GameExtern.Instance.IsNormalMode == true)
				{
					labelTiara.gameObject.SetActive(false);
				}
			}

			else if(ui.name.Contains("TotalScore_Title"))
			{
				ui.trueTypeFont = Config.Instance.FONT;
				ui.text = Extern.GetMsg("EARNED_NOW");

				if(GameExtern.Instance.IsNormalMode == true)
				{
					Vector3 localPos = new Vector3(0.0f, ui.gameObject.transform.localPosition.y, ui.gameObject.transform.localPosition.z);
					ui.gameObject.transform.localPosition = localPos;
				}
			}

			else if(ui.name.Contains("ReceiptsScore_Title"))
			{
				ui.trueTypeFont = Config.Instance.FONT;
				ui.text = Extern.GetMsg("EARNINGS");
			}

			else if(ui.name.Contains("TipScore_Title"))
			{
				ui.trueTypeFont = Config.Instance.FONT;
				ui.text = Extern.GetMsg("TIPS");
			}

			else if(ui.name.Contains("TimeBonus_Title"))
			{
				ui.trueTypeFont = Config.Instance.FONT;
				ui.text = Extern.GetMsg("TIME_BONUS");
			}

			else if(ui.name.Contains("Tiara_Title"))
			{
				switch(GameExtern.Instance.m_GameMode)
				{
				case GameMode.NORMAL:
					ui.gameObject.SetActive(false);
					break;

				case GameMode.MASTER:
					ui.trueTypeFont = Config.Instance.FONT;
					ui.text = Extern.GetMsg("EARNING_TIARA");
					break;
				}
			}

			else if(ui.name.Contains("EnergyCnt"))
			{
				if(addEnergy > 0)
				{
					ui.text = "+" + addEnergy;
				}
				else
				{
					ui.text = string.Empty;
				}
			}
		}

		// The three parts are shown at once, while the total starts at "0" and is counted up by
		// UpdateScoreEffect.
		labelReceipts.text = Extern.GetByTheThousands(receiptsScore);
		labelTip.text = Extern.GetByTheThousands(tipScore);
		labelTimeBonus.text = Extern.GetByTheThousands(timeBonusScore);
		labelTotal.text = "0";

        UIButton[] buttonList = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in buttonList)
        {
            if (btn.name.Equals("OKBtn"))
            {
                btnOk = btn;
                btnOk.onClick.Add(new EventDelegate(ClickOK));
            }
            else if (btn.name.Equals("UpgradeBtn"))
            {
                btnUpgrade = btn;
                btnUpgrade.onClick.Add(new EventDelegate(ClickUpgrade));
            }
			else if(btn.name.Equals("GiftBoxBtn"))
			{
				btnGiftBox = btn;
				// The gift box button starts hidden; SetResultState shows it only on success with
				// an event reward.
				btnGiftBox.onClick.Add(new EventDelegate(ClickGiftBox));

				saGiftBox = btnGiftBox.GetComponentInChildren<SkeletonAnimation>();
				btnGiftBox.gameObject.SetActive(false);
			}
        }

        // Has to run last, because it uses the buttons and skeletons bound above.
        SetResultState();
    }

	private void CloseMent()
	{
		sprMentBack.gameObject.SetActive(false);
	}

	/// <summary>
	/// Callback of the open tween. It starts the count-up and brings in the helper, and on a
	/// cleared normal stage 45 or master stage 5 it reports the area achievement.
	/// </summary>
	private void EndOpen()
	{
		isScoreAni = true;
		Sound.Play(SND.RESULT_COUNT_SND, false, false);

		CreateHelper();

		// Check Google Achievements
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			if(curStarCount >= 1 && GameExtern.Instance.GetStage() == 45)
			{
				GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem, GameMode.NORMAL);
			}
			break;

		case GameMode.MASTER:
			if(curStarCount >= 1 && GameExtern.Instance.GetStage() == 5)
			{
				GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem, GameMode.MASTER);
			}
			break;
		}
	}

	/// <summary>
	/// Subscribed to the normal star animation's completion only on success in normal mode. It
	/// starts the new-record effect and, for three stars, creates the flower effect that Release
	/// destroys.
	/// </summary>
	private void NormalEffectEndMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		if(isNewRecord == true)
		{
			saNewRecordEffect.gameObject.SetActive(true);
			saNewRecordEffect.skeleton.SetToSetupPose();
			saNewRecordEffect.state.SetAnimation(0, "start", false);
			saNewRecordEffect.state.AddAnimation(0, "wait", true, 0.0f);
		}

        switch (curStarCount)
        {
        case 3:
            objFlowerEffect = Instantiate(Resources.Load("Prefabs/Effect/ResultStarEffect")) as GameObject;
            break;
        }
    }

    /// <summary>
    /// Counts the total up linearly. Example: total 2000 with scoreAniTime 3 shows 1000 after 1.5
    /// seconds, and once the value reaches 2000 it clamps and stops. A total of 0 stops on the
    /// first frame.
    /// </summary>
    private void UpdateScoreEffect()
    {
        if (!isScoreAni)
            return;

		changAniTime += Time.deltaTime;

        float tempScore = (changAniTime * totalScore / scoreAniTime);

		if((int)tempScore >= totalScore)
		{
            isScoreAni = false;
            tempScore = totalScore;
		}

		if(isSuccess == true)
		{
			// The star animation is frozen with timeScale 0 in SetResultState. Setting it to 1
			// here also stops this block from scheduling the gems again.
			if(skelaniNormalStarEffect.timeScale == 0.0f && (int)tempScore >= starScoreList[0])
			{
				skelaniNormalStarEffect.timeScale = 1.0f;
				StartGemEffect();
			}
		}

        labelTotal.text = Extern.GetByTheThousands((int)tempScore);
    }

	/// <summary>
	/// Schedules GemEffect_i for each earned gem that is still visible, staggered at 1.0 + 0.3 × i
	/// seconds: 1.0, 1.3 and 1.6. Invoke looks the methods up by name, so the GemEffect_0 to
	/// GemEffect_2 names must match.
	/// </summary>
	private void StartGemEffect()
	{
		for(int i = 0; i < 3; i++)
		{
			if(i >= curStarCount)
			{
				continue;
			}

			if(saGem[i].gameObject.activeSelf == false)
			{
				continue;
			}

			isGemEffectStart[i] = true;

			Invoke("GemEffect_" + i, 1.0f + (0.3f * i));
		}
	}

	/// <summary>
	/// Resets the gem and plays the one-shot "jem" animation in place of the looping wait pose.
	/// </summary>
	private void GemEffect_0()
	{
		Sound.Play(SND.RESULT_STAR_SND, false, false);

		saGem[0].skeleton.SetSlotsToSetupPose();
		saGem[0].state.ClearTrack(0);
		saGem[0].state.SetAnimation(0, "jem", false);
	}

	private void GemEffect_1()
	{
		Sound.Play(SND.RESULT_STAR_SND, false, false);

		saGem[1].skeleton.SetSlotsToSetupPose();
		saGem[1].state.ClearTrack(0);
		saGem[1].state.SetAnimation(0, "jem", false);
	}

	private void GemEffect_2()
	{
		Sound.Play(SND.RESULT_STAR_SND, false, false);

		saGem[2].skeleton.SetSlotsToSetupPose();
		saGem[2].state.ClearTrack(0);
		saGem[2].state.SetAnimation(0, "jem", false);
	}

    /// <summary>
    /// On success, hides the upgrade button and moves OK onto the gift box spot. With an event
    /// reward, shows the gift box in place of OK until its reward animation ends. On failure, both
    /// buttons keep their prefab positions.
    /// </summary>
    private void SetResultState()
    {
		// 성공 / 실패 버튼 사이즈 중앙으로 위치 조정
        if (isSuccess)
        {
            btnUpgrade.gameObject.SetActive(false);

			btnOk.transform.localPosition = btnGiftBox.transform.localPosition;

			if(eventType != StageGiftBox.GB_Non)
			{
				btnOk.gameObject.SetActive(false);
				btnGiftBox.gameObject.SetActive(true);

				boxEventAni = btnGiftBox.GetComponentInChildren<SkeletonAnimation>();
				// Completion events drive the box chain in EndBoxMotion.
				boxEventAni.state.Complete += EndBoxMotion;

				switch(GameExtern.Instance.m_GameMode)
				{
				case GameMode.NORMAL:
					boxEventAni.skeleton.SetSkin("nomal");
					break;
					
				case GameMode.MASTER:
					boxEventAni.skeleton.SetSkin("master");
					break;
				}

				SetBoxMotion(BOX_MOTION.WAIT);
			}
        }

        switch (isSuccess)
        {
        case true:
			// Builds the animation name from the star count, e.g. "star_2"; its duration sets the
			// count-up length.
			curAniName = "star_" + curStarCount;

			switch(GameExtern.Instance.m_GameMode)
			{
			case GameMode.NORMAL:
				skelaniNormalStarEffect.skeleton.SetToSetupPose();
				skelaniNormalStarEffect.state.SetAnimation(0, curAniName, false);
				// Frozen on its first frame until the counted score reaches the pass threshold in
				// UpdateScoreEffect.
				skelaniNormalStarEffect.timeScale = 0.0f;

				skelaniNormalStarEffect.state.Complete += NormalEffectEndMotion;

				Spine.Animation normalAni = skelaniNormalStarEffect.Skeleton.Data.FindAnimation(curAniName);
				scoreAniTime = normalAni.Duration + 1.0f;
				break;
				
			case GameMode.MASTER:
				skelaniMasterStarEffect.skeleton.SetToSetupPose();
				skelaniMasterStarEffect.state.SetAnimation(0, curAniName, false);

				Spine.Animation masterAni = skelaniMasterStarEffect.Skeleton.Data.FindAnimation(curAniName);
				scoreAniTime = masterAni.Duration + 1.0f;
				break;
			}
            break;

        case false:
            switch (GameExtern.Instance.m_GameMode)
            {
            case GameMode.NORMAL:
				skelaniNormalStarEffect.skeleton.SetToSetupPose();
                skelaniNormalStarEffect.state.SetAnimation(0, "fail", true);
				skelaniNormalStarEffect.timeScale = 1.0f;
                break;
				
            case GameMode.MASTER:
				skelaniMasterStarEffect.skeleton.SetToSetupPose();
                skelaniMasterStarEffect.state.SetAnimation(0, "fail", true);
                break;
            }

			// The failure count-up has a fixed length because the "fail" animation loops.
			scoreAniTime = 1.5f;

			break;
        }
    }

    /// <summary>
    /// Slides the helper in from 400 units to the left over 0.15 seconds, then calls HelperAct. If
    /// ShowNorma returns null, HelperAct never runs and isOpenCompleted stays false, so OK and
    /// Upgrade do not respond.
    /// </summary>
    void CreateHelper()
    {
        objNorma = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-677.0f, -480.0f, 0.0f), DIR.LEFT, 4, objPrefab.transform);
		if(objNorma == null) { return; }

        // Hero Setting
        Vector3 pos = objNorma.transform.localPosition;

        Vector3 beginPos = pos;
        beginPos.x -= 400.0f;

        Vector3 endPos = pos;

		PopupUIManager.Instance.HelperOpen_Move(objNorma, beginPos, endPos, this.gameObject, "HelperAct", UITweener.Method.EaseInOut, 0.15f);
    }

    /// <summary>
    /// Unlocks the buttons and plays the helper motion for 1 to 3 stars, FAIL otherwise. It then
    /// opens the rank list (normal) or reward info (master) 170 or 220 units below the OK button.
    /// </summary>
    void HelperAct()
    {
		isOpenCompleted = true;

        // Hero Motion
        switch (curStarCount)
        {
            case 1:
                GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_1, true);
                break;
				
            case 2:
                GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_2, true);
                break;
				
            case 3:
                GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_3, true);
                break;

			default:
                GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.FAIL, true);
                break;
        }

		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			UserRankScrollView.Instance.Init(widgetBg.transform, new Vector3(0.0f, btnOk.transform.localPosition.y - 170.0f, 0.0f));
			break;

		case GameMode.MASTER:
			MasterModeRewardInfo.Instance.Init(widgetBg.transform, new Vector3(0.0f, btnOk.transform.localPosition.y - 220.0f, 0.0f));
			break;
		}
    }
	
    /// <summary>
    /// Disables the collider so the box cannot be clicked again while its animations play.
    /// </summary>
    void ClickGiftBox()
    {
		btnGiftBox.GetComponent<BoxCollider>().enabled = false;

		SetBoxMotion(BOX_MOTION.OPEN);
    }

    /// <summary>
    /// Ignored before the helper has arrived and after closing has begun. The close tween calls
    /// CloseResultPopup when it ends.
    /// </summary>
    void ClickOK()
    {
		if(isOpenCompleted == false)
		{
			return;
		}

		if(isCloseStart == true)
		{
			return;
		}

		isCloseStart = true;

		Sound.Play(SND.SELECT_BT_SND, false, false);

        if (UserRankScrollView.IsCreatedInstance())
            UserRankScrollView.Instance.Release();

		PopupUIManager.Instance.RemoveObject(this.gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "CloseResultPopup");
    }

	private void ClickClose()
	{
		ClickOK();
	}
	
    /// <summary>
    /// A master-mode unlock releases the popup at once and opens master mode. Otherwise, the screen
    /// fades to black over one second and GoStageScene runs after the same delay.
    /// </summary>
    private void CloseResultPopup()
    {
		if(CheckMasterOpen() == false)
		{
			FadeInOut.Instance.StartAlphaFade(Color.black, false, 1.0f, 0.0f, null);
			Invoke("GoStageScene", 1.0f);
		}
		else
		{
			this.Release();
			MasterModeOpen.Instance.Init();
		}
    }

	private void GoStageScene()
	{
		this.Release();
		
		Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
	}

	/// <summary>
	/// True only on the area's last normal stage when it is cleared for the first time. Example: 45
	/// stages, stage 45, old 0 stars and new 2 returns true.
	/// </summary>
	private bool CheckMasterOpen()
	{
		int StageListCount = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
		if(GameExtern.Instance.GetStage() == StageListCount)
		{
			if(oldStarCount == 0 && curStarCount >= 1)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Works only after the open sequence and only on failure. It sets the upgrade-shop flag and
	/// closes through the same path as OK.
	/// </summary>
	void ClickUpgrade()
	{
		if(isOpenCompleted == false)
		{
			return;
		}

		if(isSuccess == true)
		{
			return;
		}

		Sound.Play(SND.SELECT_BT_SND, false, false);

		GameExtern.Instance.m_IsUpgradeShop = true;

		PopupUIManager.Instance.RemoveObject(this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "CloseResultPopup");
	}

    /// <summary>
    /// Destroying this object triggers OnDestroy, which clears the singleton.
    /// </summary>
    private void Release()
    {
        if (objFlowerEffect != null)
        {
            Destroy(objFlowerEffect);
        }

        GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, false);
        GameExtern.Instance.m_Norma.HideNorma();
		
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
	
	/// <summary>
	/// Resets the pose and records the motion so the completion handler knows which step just
	/// ended. OPEN and REWARD play "1_" or "2_" plus eventName, and nothing is set when eventName
	/// has one character or fewer.
	/// </summary>
	private void SetBoxMotion(BOX_MOTION motion)
	{
		boxEventAni.skeleton.SetToSetupPose();
		curBoxMotion = motion;
		
		switch(curBoxMotion)
		{
		case BOX_MOTION.WAIT:
			boxEventAni.state.SetAnimation(0, "0_wait", true);
			break;
			
		case BOX_MOTION.OPEN:
			Sound.Play(SND.GIFT_GET_SND, false, false);
			if(eventName.Length > 1) boxEventAni.state.SetAnimation(0, "1_" + eventName, false);
			break;
			
		case BOX_MOTION.REWARD:
			if(eventName.Length > 1) boxEventAni.state.SetAnimation(0, "2_" + eventName, false);
			break;
		}
	}
	
	/// <summary>
	/// An ending OPEN moves on to REWARD. An ending REWARD removes the box animation, hides the
	/// gift button and shows OK again. The looping WAIT state is ignored.
	/// </summary>
	private void EndBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(curBoxMotion)
		{
		case BOX_MOTION.OPEN:
			SetBoxMotion(BOX_MOTION.REWARD);
			break;
			
		case BOX_MOTION.REWARD:
			Destroy(boxEventAni.gameObject);
			btnGiftBox.gameObject.SetActive(false);
			btnOk.gameObject.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// Sends the accumulated quest string together with the session key as a QUEST_UPDATE request
	/// with no completion callback; when the string is empty, nothing is sent.
	/// </summary>
	public void SendQuestPacket()
	{
		string strQuestPacket = ModelManager.Instance.GetGuestQuestManager().GetQuestString();
		if(strQuestPacket.Length == 0)
		{
			return;
		}

		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(strQuestPacket, "quest");
		req.DoneFun = null;
		req.m_nCmd = Cmds.QUEST_UPDATE;

		VirtualServer.Instance.PushPacket(req);
	}
}

/// <summary>
/// Gift box steps, in order: WAIT until clicked, OPEN, then REWARD after OPEN completes.
/// </summary>
public enum BOX_MOTION
{
	WAIT,
	OPEN,
	REWARD
}
