/*
 * Runs the in-game HUD for a shop stage. It loads the stage's time limit, coin goal and star
 * thresholds, counts play time, shows remaining time, the coin bar and the stars, and paces
 * customer arrivals. Update calls CheckPlayTime until game over and TimeBonusEffect after it, and
 * calls CheckAddCustomer on every unpaused frame. EnterShop, DoneEnterShop and AddNextCustomerIcon
 * pass the next-customer icon queue along through iTween and Invoke callbacks. InitGameInterface
 * must run before Update, because it finds the labels, bars and sprites and fills the icon queue
 * that those calls use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// [ゲームインターフェイス]
public class GameInterface : MonoBehaviour
{
    private const int MAX_NEXT_ICON = 4;    // 次の客アイコンの最大表示数
    private const int MAX_STAR = 5;         // お星様の最大表示数
	
	// プレイ時間
	private byte[] _playtime;
	/// <summary>
	/// Elapsed seconds, counting up from zero. Remaining time is always m_MaxPlayTime minus this
	/// value, so lowering it grants extra time. Every get and set goes through MemEnc, so the value
	/// is held only as the byte array.
	/// </summary>
	public float m_PlayTime {
		get { return MemEnc.GetFloat(_playtime); }
		set { _playtime = MemEnc.SetFloat(value); }
	}
	
    UILabel m_labelPlayTime;    // プレイ時間表示
    UILabel m_labelMaxPlayer;   // 来店人数表示
    UILabel m_labelCoin;        // 獲得金額

    /// <summary>
    /// Coin threshold for each star, taken from the stage settings. Index i pairs with m_StarImg[i]
    /// and m_StarPos[i].
    /// </summary>
    List<int> m_StarPoint = new List<int>();        // 星取得ポイント
    List<float> m_StarPos = new List<float>();      // 星座標

    UIProgressBar m_CoinBar;    // 金額パーセンテージ

    UIProgressBar m_CheckBar;       // チェックメーターパーセンテージ
    UIProgressBar m_CallTimeBar;    // 次の客メーターパーセンテージ
    UISprite m_ShopIcon;            // 次の客アイコン出現ポイント
    UISprite[] m_StarImg = new UISprite[MAX_STAR];  // お星様画像
    
    private byte[] _maxplaytime;
	public float m_MaxPlayTime {
		get { return MemEnc.GetFloat(_maxplaytime); }
		set { _maxplaytime = MemEnc.SetFloat(value); }
	}

	// 稼げられる最大金額
	private byte[] _maxcoin;	
	public int m_MaxCoin {
		get { return MemEnc.GetInt(_maxcoin); }
		set { _maxcoin = MemEnc.SetInt(value); }
	}

    /// <summary>
    /// Pixel width of the CoinBar_Front sprite, used to map coin thresholds onto positions along
    /// the bar.
    /// </summary>
    int m_MaxBarLen;    // 最大Barの長さ

	// 新しい客が来るまでの時間
	private byte[] _addcustomertime;
	/// <summary>
	/// Seconds accumulated toward the next arrival. It is reset to zero only when EnterShop
	/// succeeds.
	/// </summary>
	public float m_AddCustomerTime {
		get { return MemEnc.GetFloat(_addcustomertime); }
		set { _addcustomertime = MemEnc.SetFloat(value); }
	}
	
	// 客を生成するまでの時間
	private byte[] _customergentime;
	/// <summary>
	/// Seconds between arrivals on the normal pacing path of CheckAddCustomer.
	/// </summary>
	public int m_CustomerGenTime {
		get { return MemEnc.GetInt(_customergentime); }
		set { _customergentime = MemEnc.SetInt(value); }
	}	

    private const int WARNING_TIME = 10;    // 警告開始時間
    bool m_bWarning;                        // 警告中ならtrue
    GameObject m_WarningObj;                // 警告オブジェクト
    Sound m_WarningSnd;                     // 警告サウンド

    List<GameObject> m_NextCustomerIcon = new List<GameObject>();   // 次の客アイコン

	// Update is called once per frame
	void Update ()
    {
        // Both the pause flag and the image tutorial freeze the clock and customer pacing.
        if (GameManager.Instance.m_bPause)
            return;

        if (ImageTutorialManager.Instance.m_IsTutorial)
            return;

        // After game over, each frame turns one second of remaining time into coins instead of
        // advancing the clock.
        if (!GameManager.Instance.m_bGameOver) {
            CheckPlayTime();
        } else {
            TimeBonusEffect(1);
        }
        CheckAddCustomer();
    }

    /// <summary>
    /// 客の追加
    /// </summary>
    void CheckAddCustomer()
    {
		if (TutorialManager.Instance.m_IsTutorial) {
			// チュートリアル用処理
			if (CustomerManager.Instance.m_CustomerCnt == 1) {
				// 一人目を入店させるまでは客は出さない
				return;
			}
		}
		
		if (GameManager.Instance.m_bGameOver	// ゲーム終了中
		 || GameManager.Instance.m_bTimeOver) {	// 時間切れ
			// ゲームオーバー中は客を呼ばない
			return;
		}
		
		// Customers other than GuestItems.C_2008 wait m_CustomerGenTime seconds, and the customer
		// after that one arrives 0.7 s later. Example: with a gen time of 5 and 2.5 s accumulated,
		// per is 0.5 and the call bar shows half full.
		if (CustomerManager.Instance.GetNowCustomer() != GuestItems.C_2008) {	    // 幸運菓子パンを受け取る客じゃない
            // 呼び出すまでの時間をカウント
            m_AddCustomerTime += Time.deltaTime;
            float per = m_AddCustomerTime / m_CustomerGenTime;
            if (per >= 1f) {
                // 呼び出し時間になったので客を呼び出す
                per = 1f;
                // If EnterShop fails because no icon is queued or no chair is free, the timer is
                // not reset. The bar stays full and the call is retried every frame.
                if (EnterShop()) {
                    m_AddCustomerTime = 0f;
                }
            }
            m_CallTimeBar.value = per;
        } else {	// 幸運菓子パンを受け取る客
            // 0.7秒後に次の客を来店させる
            m_AddCustomerTime += Time.deltaTime;
            float per = m_AddCustomerTime / 0.7f;
            if (per >= 1f) {
                // 呼び出し時間になったので客を呼び出す
                per = 1f;
                if (EnterShop()) {
                    m_AddCustomerTime = 0f;
                }
            }
            m_CallTimeBar.value = per;
        }
    }

    /// <summary>
    /// ゲームインターフェイス初期化
    /// </summary>
    /// <param name="model">ModelManager.</param>
    public void InitGameInterface(ModelManager model)
    {
        int play_time = 0;    // 遊べる時間

        // 通常ステージの客入れ時間情報を取得しておく
        switch (GameExtern.Instance.m_GameMode)
        {
            // Each mode fills the same four values. For any other mode, play_time stays 0 and the
            // settings keep their defaults.
            case GameMode.NORMAL:
                m_CustomerGenTime = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).NextGenTime;
                m_StarPoint = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).Stars;
                m_MaxCoin = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).MaxCoin;
                play_time = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).Playtime;
                break;
            case GameMode.MASTER:
                m_CustomerGenTime = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).NextGenTime;
                m_StarPoint = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).Stars;
                m_MaxCoin = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).MaxCoin;
                play_time = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).Playtime;
                break;
            case GameMode.RANKING:
                m_CustomerGenTime = CustomerManager.Instance.GetIncomtime();
                m_StarPoint = RankingEvent.Instance.GetCurrentRankingStage().GoalScore;
                m_MaxCoin = RankingEvent.Instance.GetCurrentRankingStage().GoalScore[4];    // 最大値+α分多めにしておく
                play_time = RankingEvent.Instance.GetCurrentRankingStage().PlayTime;
                break;
            default:
                break;
        }
        GameObject parent = GameObject.Find("UI Root");
        // The HUD is re-parented under the object named "UI Root" at unit scale before its
        // children are searched.
        transform.parent = parent.transform;
        transform.localScale = new Vector3(1f, 1f, 1f);
        
		// コスチューム効果値取得
		int costume_effect = ModelManager.Instance.GetCostumeData().GetTotalValue(UpgradeAttribute.PlayTime, GameExtern.Instance.AreaItem);
		// 設定情報に小数点以下数値が入っていると正規化しているので元に戻す
		int original_play_time = JsonParse.Instance.PlayTimeCorrection(GameExtern.Instance.AreaItem, play_time);
		// The total limit is the corrected stage time plus the interior bonus plus the costume
		// bonus. For example, 60 + 10 + 5 gives 75 seconds.
		m_MaxPlayTime = original_play_time + GameManager.Instance.GetInteirorValue(UpgradeAttribute.PlayTime);
		m_MaxPlayTime += costume_effect;
		
        // UIラベルの取得
        UILabel[] Labels = gameObject.GetComponentsInChildren<UILabel>();
        // Labels are matched by exact object name. A name that is not found leaves its field null.
        foreach (UILabel label in Labels) {
            if (label.name.Equals("PlayTime"))
            {
                m_labelPlayTime = label;
            }
            if (label.name.Equals("MaxPlayer"))
            {
                m_labelMaxPlayer = label;
                if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
                    m_labelMaxPlayer.GetComponentInChildren<UIWidget>().pivot = UIWidget.Pivot.Center;
            }
            if (label.name.Equals("Coin"))
            {
                m_labelCoin = label;
            }
        }

        // UISpriteの取得
        UISprite[] Sprites = gameObject.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in Sprites)
        {
            // A sprite named Star_N is stored at index N, so N must lie between 0 and MAX_STAR-1.
            if (sprite.name.Contains("Star_"))
            {
                int idx = System.Convert.ToInt32(sprite.name.Replace("Star_", string.Empty));
                m_StarImg[idx] = sprite;
            }
            if (sprite.name.Equals("CoinBar_Front"))
            {
                // The bar width must be read here, before the star positions below are computed
                // from it.
                m_MaxBarLen = sprite.width;
            }
            if (sprite.name.Equals("ShopIcon"))
            {
                m_ShopIcon = sprite;
                m_ShopIcon.spriteName = "thema_" + GameExtern.Instance.GetAreaString();
            }
        }

        // ボタンの初期化
        UIButton[] Buttons = gameObject.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in Buttons)
        {
            if (button.name.Equals("PauseBtn"))
            {
                EventDelegate ev = new EventDelegate(ClickPauseBtn);
                EventDelegate.Add(button.onClick, ev);
            }
        }

        // ProgressBarの取得
        UIProgressBar[] ProgressBar = gameObject.GetComponentsInChildren<UIProgressBar>();
        foreach (UIProgressBar bar in ProgressBar)
        {
            if (bar.name.Equals("CoinBg"))
            {
                m_CoinBar = bar;
            }
            if (bar.name.Equals("CallTimeBg"))
            {
                m_CallTimeBar = bar;
            }
            if (bar.name.Equals("CheckBg"))
            {
                // The check meter is hidden in NORMAL and RANKING, which leaves m_CheckBar null;
                // UpdatePlayTimeUI tests for that.
                switch (GameExtern.Instance.m_GameMode)
                {
                    case GameMode.NORMAL:
                    case GameMode.RANKING:
                        bar.gameObject.SetActive(false);    // 非表示
                        break;
                    case GameMode.MASTER:
                        m_CheckBar = bar;
                        break;
                }
            }
        }
        
        // 星のポイント位置計算
        float max_coin = (float)m_MaxCoin;
        for (int i = 0; i < m_StarPoint.Count; ++i)
        {
            // バーを基準とした位置計算
            float per = ((float)m_StarPoint[i] / max_coin);
            m_StarPos.Add(m_MaxBarLen * per);

            // 星位置修正
            SetStarReposition(i, (int)m_StarPos[i]);
        }

        // Draws the time and coin display once; this needs the labels and bars found above.
        UpdatePlayTimeUI();
        UpdateCoin();

        // Fills one icon per slot, taking sprite names from the front of CustomerManager's icon
        // list.
        for (int i = 0; i < GetNextIconMaxCount(); ++i)
        {
            CreateNextCustomerIcon(i, new Vector3(1f, 1f, 1f));
        }
    }

    /// <summary>
    /// Gives the number of icon slots: the maximum customer count capped at MAX_NEXT_ICON. A count
    /// of 6 gives 4, and 3 gives 3.
    /// </summary>
    int GetNextIconMaxCount() 
    {
        int max_cnt = CustomerManager.Instance.GetMaxCustomerCount();
        if (max_cnt < MAX_NEXT_ICON) {
            return max_cnt;
        }
        return MAX_NEXT_ICON;
    }

    /// <summary>
    /// ポーズボタンの処理
    /// </summary>
    public void ClickPauseBtn()
    {
        if (GameManager.Instance.m_bPause)
            return;
        // Pausing is refused once less than one whole second remains, because CheckTimeOver
        // truncates.
        if (CheckTimeOver())
            return;
        // Update returns early while this flag is set. The shop object and the customers are then
        // paused through their own calls.
        GameManager.Instance.m_bPause = true;
        ThemeManager.Instance.m_ObjShop.SendMessage("PauseGame");
        CustomerManager.Instance.Pause();
        PausePopup.Instance.Init();
    }
    /// <summary>
    /// ゲーム再開
    /// </summary>
    public void ResumeGame()
    {
        // Undoes the flag, shop and customer steps of ClickPauseBtn. The popup is not touched
        // here.
        GameManager.Instance.m_bPause = false;
        ThemeManager.Instance.m_ObjShop.SendMessage("ResumeGame");
		CustomerManager.Instance.Resume();
    }

    /// <summary>
    /// お星様の位置移動
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="pos"></param>
    void SetStarReposition(int idx, int pos)
    {
        Vector3 star_pos = m_StarImg[idx].transform.localPosition;
        // Star x is measured from the bar's center, so the left edge is -width/2 (integer
        // division). Continuing the example, 400 wide and pos 100 give x = -100.
        star_pos.x = -(m_MaxBarLen / 2) + pos;
        m_StarImg[idx].transform.localPosition = star_pos;
    }

    /// <summary>
    /// プレイ時間を確認し、来店人数を増やす処理
    /// </summary>
    protected void CheckPlayTime()
    {
        if (TutorialManager.Instance.m_IsTutorial)
            return;
		
		// The clock does not run in the text tutorial. On reaching the limit it is clamped so the
		// display never shows negative time, and GameManager.TimeOver is called.
		m_PlayTime += Time.deltaTime;
		
        UpdatePlayTimeUI();

        if (m_PlayTime >= m_MaxPlayTime)
        {
            m_PlayTime = m_MaxPlayTime;
            GameManager.Instance.TimeOver();
        }

    }
	
	/// <summary>
	/// ゲームオーバー判定
	/// </summary>
	/// <returns>true：ゲームオーバー false：折り返し</returns>
	public bool CheckTimeOver()
	{
		// Truncation means 0.9 s remaining becomes 0 and counts as over.
		int rest_time = (int)(m_MaxPlayTime - m_PlayTime);
		if (rest_time <= 0) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// 残り時間に応じたコイン加算
	/// </summary>
	/// <param name="sec">時間</param>
	public void TimeBonusEffect(int sec)
	{
		// Nothing is paid once the clock is full, including after ZeroTimeBonus.
		if (m_PlayTime >= m_MaxPlayTime) {
			return;
		}
		
		// コイン加算の情報を取得
		AreaStruct area = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
		
		// Each call pays for one second before checking the limit. Example: elapsed 58 of 60
		// becomes 59 and pays the bonus; the next call reaches 60, clamps and ends the effect
		// without paying.
		int remain_coin_bonus = sec * area.TimeBonus;
		
		m_PlayTime += sec;
		UpdatePlayTimeUI();
		
		if (m_PlayTime >= m_MaxPlayTime)
		{
			m_PlayTime = m_MaxPlayTime;
			GameManager.Instance.EndTimeBonusEffect();
		}
		else
		{
			GameManager.Instance.m_TotalCoin += remain_coin_bonus;
			GameManager.Instance.UpdateUI();
		}
	}
	
	/// <summary>
	/// 残り時間を秒で返す
	/// </summary>
	/// <returns></returns>
    public int GetRemainingTime()
    {
        return (int)(m_MaxPlayTime - m_PlayTime);
    }

    /// <summary>
    /// プレイ時間加算
    /// </summary>
    /// <param name="sec">Sec.</param>
    public void AddPlayTime(int sec)
    {
		// 加算時間表示に使用する
		int add_time = sec;
		
        // Subtracting from elapsed time adds to remaining time. Elapsed time is clamped at zero,
        // so remaining time cannot exceed m_MaxPlayTime.
        m_PlayTime -= sec;
        if (m_PlayTime <= 0)
        {
			add_time -= (int)m_PlayTime;
            m_PlayTime = 0;
        }
        m_labelPlayTime.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        m_labelPlayTime.color = Color.green;
		// The label stays enlarged and green for add_time seconds before OrgColor restores it.
		Invoke("OrgColor", (float)(add_time));

        // 残り時間が10秒を超えた場合は警告を消す
        float rest_time = m_MaxPlayTime - m_PlayTime;
        // The warning is removed only when the bonus lifts remaining time above WARNING_TIME.
        if (rest_time > WARNING_TIME)
        {
            DeleteWarning();
        }
    }

    void OrgColor()
    {
        m_labelPlayTime.transform.localScale = new Vector3(1f, 1f, 1f);
        m_labelPlayTime.color = Color.white;
    }

    void UpdatePlayTimeUI()
    {
        float rest_time = m_MaxPlayTime - m_PlayTime;
        // Example: 75.4 s remaining shows as 01:15.
        int minute = (int)(rest_time / 60);
        int second = (int)(rest_time % 60);

        m_labelPlayTime.text = string.Format("{0:00}:{1:00}", minute, second);

        // The visitor count is refreshed on every time update, not only when a customer arrives.
        m_labelMaxPlayer.text = CustomerManager.Instance.GetCurrentCustomerCount();

        // 警告
        if (rest_time >= WARNING_TIME-1 && rest_time <= WARNING_TIME)
        {
            // ゲーム中なら警告を出す
            CreateWarning();
			
			// テーマ毎、残り時間での処理を追加
			switch (GameExtern.Instance.AreaItem) {
			case AreaItems.A_0016:		// パン屋さん
				// カーテンを閉める
				BakeryCurtain.Instance.CurtainClose();
				break;
			case AreaItems.A_0017:		// 花火屋さん
				// 乱れ打ち開始
				FireworkManager.Instance.Finale();
				break;
			}
        }
        
		// チェックメーターランニング時間
        if (m_CheckBar != null) {
        	m_CheckBar.value = GameManager.Instance.GetCheckScorePercent();
        }
    }

    /// <summary>
    /// 警告
    /// </summary>
    void CreateWarning()
    {
        // No warning is shown once time-over or game-over is set.
        if (m_bWarning || GameManager.Instance.m_bTimeOver || GameManager.Instance.m_bGameOver)
        {
            return;
        }
        m_bWarning = true;
        m_WarningObj = Instantiate(Resources.Load("Prefabs/Box/Warning")) as GameObject;
        m_WarningSnd = Sound.Play(SND.CLOSE_ALARM_SND, false, false);
    }
    public void DeleteWarning()
    {
        // DeleteWarning can be called when no warning is active; the sound stop is guarded by a
        // check.
        if (m_WarningSnd) {
            m_WarningSnd.Stop();
        }
        m_bWarning = false;
        Destroy(m_WarningObj);
    }

    //--------------------------------

    /// <summary>
    /// 金額を取得
    /// </summary>
    public void UpdateCoin()
    {
        // Example: 600 coins against a MaxCoin of 1000 fills the bar to 0.6.
        m_CoinBar.value = (float)GameManager.Instance.m_TotalCoin / (float)m_MaxCoin;
        m_labelCoin.text = string.Format("{0:#,0}", GameManager.Instance.m_TotalCoin);

        // お星様の拡縮
        for (int i = 0; i < m_StarPoint.Count; ++i)
        {
            // Each star whose threshold is met is lit. m_StarAni makes its pop animation play only
            // once, since nothing here clears it.
            if (GameManager.Instance.m_TotalCoin >= m_StarPoint[i])
            {
                if (m_StarAni[i] == false)
                {
                    m_StarAni[i] = true;
                    StarScaleAni(m_StarImg[i].gameObject);
                }
                if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
                    m_StarImg[i].spriteName = "ui_18";      // ランキング用のオン
                else
                    m_StarImg[i].spriteName = "ui_11";      // オン
            }
            else
            {
                if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
                    m_StarImg[i].spriteName = "ui_17";      // ランキング用のオフ
                else
                    m_StarImg[i].spriteName = "ui_10";      // オフ
            }
        }
    }

    // Starのアニメーション
    bool[] m_StarAni = new bool[MAX_STAR];
    /// <summary>
    /// Doubles the star's scale over 0.2 s. DoneStarScaleAni then halves it, which returns the star
    /// to its original size.
    /// </summary>
    void StarScaleAni(GameObject obj)
    {
        Hashtable args = new Hashtable();
        args.Add("x", 2);
        args.Add("y", 2);
        args.Add("time", 0.2f);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("oncomplete", "DoneStarScaleAni");
        args.Add("oncompletetarget", gameObject);
        args.Add("oncompleteparams", obj);
        iTween.ScaleBy(obj, args);
    }
    void DoneStarScaleAni(GameObject obj)
    {
        Hashtable args = new Hashtable();
        args.Add("x", 0.5f);
        args.Add("y", 0.5f);
        args.Add("time", 0.2f);
        args.Add("easetype", iTween.EaseType.linear);
        iTween.ScaleBy(obj, args);
    }

    /// <summary>
    /// 表示用の次の来客アイコン生成
    /// </summary>
    /// <param name="idx"></param>
    void CreateNextCustomerIcon(int idx, Vector3 scale)
    {
        string icon_path = "Prefabs/UI/NextCustomerIcon";
        GameObject obj = Instantiate(Resources.Load(icon_path)) as GameObject;
        UISprite sprite = obj.GetComponent<UISprite>();
        obj.transform.parent = m_ShopIcon.transform;
        obj.transform.localScale = scale;
        // Slots are 100 local units apart from x 113, so idx 0 sits at 113 and idx 3 at 413,
        // slightly in front at z -1.
        obj.transform.localPosition = new Vector3(113 + idx*100, 0f, -1f);

        // Takes and removes the front name, so the list works as a queue shared with
        // CustomerManager.
        string num = CustomerManager.Instance.m_CustomerIconList[0];
        sprite.spriteName = num;
        CustomerManager.Instance.m_CustomerIconList.Remove(num);
        
        // リストに入れておく
        m_NextCustomerIcon.Add(obj);
    }

    /// <summary>
    /// お客さんを入店させる処理
    /// </summary>
    bool EnterShop()
    {
        // Returns false when no icon is queued or no chair is empty, and CheckAddCustomer then
        // retries.
        if (m_NextCustomerIcon.Count <= 0)
        {
            return false;
        }

        // 空いているイスを取得
        int idx = ChairManager.Instance.GetEmptyChairIndex();
        if (idx == -1) {
            // 空いているイスがなければリトライ
            return false;
        }

        // The front icon slides 0.2 to the left and shrinks to a fifth over 0.3 s. The customer is
        // created at once, and DoneEnterShop gets the icon's starting x.
        GameObject obj = m_NextCustomerIcon[0];
        Hashtable args = new Hashtable();
        args.Add("x", obj.transform.position.x - 0.2f);
        args.Add("time", 0.3f);
        args.Add("easetype", iTween.EaseType.linear);
        args.Add("oncomplete", "DoneEnterShop");
        args.Add("oncompletetarget", gameObject);
        args.Add("oncompleteparams", obj.transform.position.x);
        iTween.MoveTo(obj, args);

        Hashtable args2 = new Hashtable();
        args2.Add("x", 0.2f);
        args2.Add("y", 0.2f);
        args2.Add("time", 0.3f);
        args2.Add("easetype", iTween.EaseType.linear);
        iTween.ScaleBy(obj, args2);

        CustomerManager.Instance.CreateCustomer(idx);     //お客さんの生成

        return true;
    }
    void DoneEnterShop(float pos)
    {
        // Removes the front icon. Each remaining icon then moves to the x of the icon ahead of it,
        // starting with the removed icon's starting x.
        Destroy(m_NextCustomerIcon[0]);
        m_NextCustomerIcon.Remove(m_NextCustomerIcon[0]);

        float x = pos;
        for (int i = 0; i < m_NextCustomerIcon.Count; ++i) {
            iTween.MoveTo(m_NextCustomerIcon[i], iTween.Hash("x", x, "time", 0.5f));
            x = m_NextCustomerIcon[i].transform.position.x;
        }
			
        // Waits for the 0.5 s shift to finish before adding a new icon at the back.
        Invoke ("AddNextCustomerIcon", 0.5f);

        // ランキング時の来店人数カウント
        if (GameExtern.Instance.m_GameMode == GameMode.RANKING) {
            CustomerManager.Instance.AddRankingCustomer();
		}
    }

    void AddNextCustomerIcon() {
        if (CustomerManager.Instance.m_CustomerIconList.Count <= 0) {
            return;
        }

        // 次の客を追加する処理
        int last_idx = GetNextIconMaxCount() - 1;
        CreateNextCustomerIcon(last_idx, new Vector3(0.2f, 0.2f, 1f));
        
        // サイズアニメーション
        GameObject obj = m_NextCustomerIcon[last_idx];
        Hashtable args = new Hashtable();
        args.Add("x", 5);
        args.Add("y", 5);
        args.Add("time", 0.2f);
        args.Add("easetype", iTween.EaseType.linear);
        iTween.ScaleBy(obj, args);
    }

    /// <summary>
    /// コインが0のときタイムボーナスの部分を0にして表示する
    /// </summary>
    public void ZeroTimeBonus() {
        // A full clock makes TimeBonusEffect return early, and the display shows 00:00.
        m_PlayTime = m_MaxPlayTime;
    }
}
