/*
 * Shows the daily attendance popup: a 4 by 7 grid of 28 day cells built from the daily bonus list.
 * Today's bonus is committed while the grid is built. Init clears other popups, loads the cell
 * prefab, builds the popup, and starts an open animation that ends in EndOpen. If today has a
 * cell, EndOpen hides the close button and, after one second, bounces today's stamp in; the tween
 * then calls CreateRewardEffect, which shows the reward and restores the close button. Closing
 * sends a trigger packet that depends on how the popup was opened, and Release may then open the
 * comeback reward popup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 출석 보상 팝업
/// </summary>
public class DailyRewardPopup : MonoBehaviour
{
	private GameObject objPrefab;

    private GameObject objNorma;
	private GameObject objDailyCell;
	private UIWidget widgetBg;

    private UISprite sprTodayStamp;
    private UISprite sprTodayIcon;

	private bool isOpenCompleted;
	/// <summary>
	/// True once the reward effect has run, or straight away when no cell is marked as today.
	/// ClickClose ignores clicks until then.
	/// </summary>
	private bool isEffectCompleted;
	/// <summary>
	/// True when opened from a UI button. False means the popup opened automatically, which logs a
	/// show event and sends the trigger packet with true.
	/// </summary>
	private bool isUIBtn;
    /// <summary>
    /// Set on the first accepted close so that repeated clicks cannot start the close sequence
    /// twice.
    /// </summary>
    private bool isCloseStart;

    /// <summary>
    /// Reward count and money type of today's cell, recorded in CreatePopup and used later by
    /// CreateRewardEffect and the logs.
    /// </summary>
    private int iRewardCount;
    private MoneyTypes _RewardMoneyType;

    private UIButton btnClose;

    public static DailyRewardPopup Instance
    {
		get
		{
			// Returns the cached instance, or one already in the scene, or else creates a
			// GameObject named "DailyRewardPopup" with the component.
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(DailyRewardPopup)) as DailyRewardPopup;
				if (!_instance)
				{
					var obj = new GameObject();
					obj.name = "DailyRewardPopup";
					_instance = obj.AddComponent(typeof(DailyRewardPopup)) as DailyRewardPopup;
				}
			}

			return _instance;
		}
	}
	private static DailyRewardPopup _instance = null;

	void OnDestroy()
	{
		// Clearing the static reference makes the next Instance access find or create a new popup.
		_instance = null;
		objPrefab = null;
		objDailyCell = null;
	}

	public void Init(bool ui_btn)
	{
        isUIBtn = ui_btn;
		isOpenCompleted = false;
		isEffectCompleted = false;
        isCloseStart = false;

		PopupUIManager.Instance.Clear();
        PopupUIManager.Instance.AddPopup(gameObject);
		
		// The cell prefab must be loaded before CreatePopup, which instantiates it 28 times.
		objDailyCell = Resources.Load("Over100/WorldUI/DailyCell") as GameObject;

		CreatePopup();
		
		var widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach (var widget in widgets)
        {
			if (widget.name.Equals("Container") == true)
            {
				widgetBg = widget;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
				break;
			}
		}

		if (!isUIBtn)
		{
			// Logged only when the popup opened automatically.
			GameAnalyticsManager.Instance.GAPopupLog("2. daily reward show");
		}
	}
	private void EndOpen()
	{
		isOpenCompleted = true;

        // The helper character and the sound start only after the open animation. The stamp
        // sequence needs today's stamp that CreatePopup found.
        CreateHelper();
		Sound.Play(SND.DAILY_CHECK_SND, false);
        if (sprTodayStamp != null)
        {
            // The close button stays hidden until CreateRewardEffect shows it again.
            btnClose.gameObject.SetActive(false);
            Invoke("StartStampEffect", 1.0f);
        }
        else
        {
            isEffectCompleted = true;
        }
    }

    private void StartStampEffect()
    {
        sprTodayStamp.enabled = true;
        // Scales the stamp from 2.5 down to 1 over 0.5 seconds with a bounce. When the tween
        // finishes, it calls CreateRewardEffect on this object.
        TweenScale tween = sprTodayStamp.gameObject.AddComponent<TweenScale>();
        tween.from = new Vector3(2.5f, 2.5f, 1f);
        tween.to = new Vector3(1f, 1f, 1f);
        tween.duration = 0.5f;
        tween.method = UITweener.Method.BounceIn;
        tween.callWhenFinished = "CreateRewardEffect";
        tween.eventReceiver = this.gameObject;
    }

    private void CreateRewardEffect()
    {
        // The effect position is the local position of the today icon's parent plus the
        // container's local position, which places it over today's cell.
        GameExtern.Instance.CreateInGameMoneyEffect(_RewardMoneyType, iRewardCount, sprTodayIcon.parent.transform.localPosition + widgetBg.transform.localPosition);
        UserMoneyUI.Instance.UpdateUserMoney(true);
        isEffectCompleted = true;
        btnClose.gameObject.SetActive(true);

        // Analytics are logged for Gem, Coin, Tiara and Ticket rewards. Other reward types get no
        // analytics entry here.
        switch (_RewardMoneyType)
        {
            case MoneyTypes.Gem:
                GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Gems", iRewardCount);
                break;
            case MoneyTypes.Coin:
                GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Conys", iRewardCount);
                break;
            case MoneyTypes.Tiara:
                GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Tiara", iRewardCount);
                break;
            case MoneyTypes.Ticket:
                GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Ticket", iRewardCount);
                break;
        }
		
    }
    private void CreateHelper()
    {
        // Shows the helper at a fixed position to the lower left, under the popup's transform. The
        // hello motion is set only if the helper was created.
        objNorma = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-677f, -540f, 0f), DIR.LEFT, 25, objPrefab.transform);
        if (objNorma != null)
            GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.HELLO, false);
    }
    
    /// <summary>
    /// POPUP 생성함.
    /// </summary>
	private void CreatePopup()
    {
        int day = 0;
		objPrefab = Instantiate(Resources.Load("Over100/WorldUI/DailyRewardPopup")) as GameObject;
		var obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var infoList = ModelManager.Instance.GetDailyData().GetBonusList();

        var bg = objPrefab.GetComponentInChildren<UI2DSprite>();
        // Loops over 4 rows of 7 cells. The bonus list must hold at least 28 entries, one per
        // dayIndex from 0 to 27.
        int iCreateNum = 28;
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 7; x++)
            {
                var createObj = GameObject.Instantiate(objDailyCell) as GameObject;
                int dayIndex = y * 7 + x;
                createObj.name = "Day_" + dayIndex;
                createObj.transform.parent = bg.gameObject.transform;
                createObj.transform.localScale = new Vector3(1f, 1f, 1f);
                // Cells are spaced 166 units apart horizontally and 180 units vertically, starting
                // at (-500, 220). For example, dayIndex 10 is row 1, column 3, so it sits at (-2,
                // 40).
                createObj.transform.localPosition = new Vector3(-500 + x * 166, 220 - y * 180, 0);
                var labels = createObj.GetComponentsInChildren<UILabel>();
                foreach (var label in labels)
                {
                    if (label.name.Equals("RewardCount") == true)
                    {
                        label.text = Extern.GetByTheThousands(infoList[dayIndex].RewardCount);
                        // Days already received are drawn at half alpha, with an "_off" icon
                        // below.
                        if (infoList[dayIndex].IsNew == (int)NEW_TYPE.END)
                        {
                            var c = label.color;
                            c.a = 0.5f;
                            label.color = c;
                        }
                    }
                }

                var sprites = createObj.GetComponentsInChildren<UISprite>();
                foreach (var sprite in sprites)
                {
                    if (sprite.name.Equals("Icon") == true)
                    {
                        var iconIndex = (int)infoList[dayIndex].Reward;
                        if (infoList[dayIndex].IsNew == (int)NEW_TYPE.END)
                        {
                            // The icon name comes from the reward enum value, for example
                            // "icon_2_on" when the value is 2.
                            sprite.spriteName = "icon_" + iconIndex + "_off";
                        }
                        else
                        {
                            sprite.spriteName = "icon_" + iconIndex + "_on";
                        }

                        if (infoList[dayIndex].IsNew == (int)NEW_TYPE.TODAY)
                        {
                            sprTodayIcon = sprite;
                        }
                    }
                    else if (sprite.name.Equals("Stamp") == true)
                    {
                        sprite.spriteName = "stemp_ko";
                        if (infoList[dayIndex].IsNew == (int)NEW_TYPE.END)
                        {
                            sprite.enabled = true;
                            // The integer form of Random.Range leaves out the upper bound, so
                            // stamps on received days are offset by -10 to 9 on each axis.
                            var random_x = UnityEngine.Random.Range(-10, 10);
                            var random_y = UnityEngine.Random.Range(-10, 10);
                            sprite.transform.localPosition = new Vector3(random_x, random_y, 0);
                        }
                        else if (infoList[dayIndex].IsNew == (int)NEW_TYPE.TODAY)
                        {
                            // Today's stamp stays hidden until StartStampEffect shows it. Finding
                            // it here is also what marks the attendance as committed and records
                            // today's reward.
                            sprite.enabled = false;
                            sprTodayStamp = sprite;
                            //출석 처리
                            ModelManager.Instance.GetDailyData().DoCommitBonus();
                            day = dayIndex;
                            _RewardMoneyType = infoList[dayIndex].Reward;
                            iRewardCount = infoList[dayIndex].RewardCount;
                        }
                        else
                        {
                            sprite.enabled = false;
                        }
                    }
                }
            }
        }

		var buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (var button in buttons)
        {
			if (button.name.Equals("CloseBtn") == true)
            {
				button.onClick.Add(new EventDelegate(ClickClose));
                btnClose = button;
			}
		}

        {
            Dictionary<string, object> logList = new Dictionary<string, object>();

            logList.Clear();
            // Logs the 0-based dayIndex. The increment below makes the reward log's Content
            // 1-based, for example "D,5" for dayIndex 4.
            logList.Add("Day", day);
            GameLog.Instance.LogEvent("Daily Reward", logList);
        }
        day++; 
        {
            Dictionary<string, object> logList = new Dictionary<string, object>();
            logList.Clear();
            logList.Add("LogNo", "30112");
            logList.Add("UseCoin", 0);
            // Only the gain field that matches today's reward type carries the count. The other
            // gain fields are logged as 0.
            if (_RewardMoneyType == MoneyTypes.Coin)
            {
                logList.Add("GainCoin", iRewardCount);
            }
            else
            {
                logList.Add("GainCoin", 0);
            }
            logList.Add("GainpCoin", 0);
            logList.Add("UseGem", 0);
            if (_RewardMoneyType == MoneyTypes.Gem)
            {
                logList.Add("GainGem", iRewardCount);
            }
            else
            {
                logList.Add("GainGem", 0);
            }
            logList.Add("GainpGem", 0);
            logList.Add("UseVitamin", "0");
            logList.Add("GainVitamin", 0);
            logList.Add("GainpVitamin", 0);
            if (_RewardMoneyType == MoneyTypes.Tiara)
            {
                logList.Add("GainTiara", iRewardCount);
            }
            else
            {
                logList.Add("GainTiara", 0);
            }
            logList.Add("GainpTiara", 0);
            logList.Add("UseTiara", 0);
            if (_RewardMoneyType == MoneyTypes.Ticket)
            {
                logList.Add("GainTicket", iRewardCount);
            }
            else
            {
                logList.Add("GainTicket", 0);
            }
            logList.Add("UseTicket", 0);
            logList.Add("BeforeHair", string.Empty);
            logList.Add("BeforeEye", string.Empty);
            logList.Add("BeforeBody", string.Empty);
            logList.Add("BeforeShoulder", string.Empty);
            logList.Add("MailSender", string.Empty);
            logList.Add("MailMessage", string.Empty);
            logList.Add("Content", "D," + day);
            logList.Add("Product_ID", string.Empty);
            logList.Add("Result", 0);
            logList.Add("ETC", string.Empty);
            KochavaManager.Instance.SendEvent("Receive Rewards", logList);
        }
    }

	/// <summary>
	/// 닫기 버튼이 클릭 됐다.
	/// </summary>
	private void ClickClose()
	{
		// Clicks are ignored until the open animation and the reward effect are done, and after a
		// close has already started.
		if(isOpenCompleted == false)
			return;

        if(isEffectCompleted == false)
            return;

        if (isCloseStart == true)
            return;

        isCloseStart = true;

        // Hides the helper, removes the popup from the manager, and plays the close animation,
        // which calls Release when it finishes.
        GameExtern.Instance.m_Norma.HideNorma();
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");

		//자동 팝업이냐.
		if (!isUIBtn)
		{
			// The packet sends true when the popup opened automatically and false when it was
			// opened from a UI button.
			WorldManager.Instance.SendTriggerPacket(true);
		}
		else
		{
			WorldManager.Instance.SendTriggerPacket(false);
		}

        Sound.Play(SND.SELECT_BT_SND, false);
    }

	/// <summary>
	/// 소멸 시킨다.
	/// </summary>
	private void Release()
	{
		// Destroy takes effect at the end of the frame, so the comeback check below still runs.
		Destroy(objPrefab);
		Destroy(gameObject);

        // Opens the comeback reward popup after this one is released, if the daily data says it
        // should be shown.
        if (ModelManager.Instance.GetDailyData().ShowComebackBonusPopup() == true)
        {
            ComeBackRewardPopup.Instance.Init();
        }
    }
}

// A daily bonus entry's IsNew: not yet, today's, already received.
public enum NEW_TYPE
{
	NONE = 0,
	TODAY = 1,
	END = 2
}
