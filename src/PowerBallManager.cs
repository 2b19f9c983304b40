/*
 * Runs the lucky-ball spin screen as a popup over the world. It builds the background, number
 * paper, host character, prize table and heart gauge, and lets the player start a spin with coins,
 * tickets or a timed free spin, which it sends to the server. A spin then runs as a chain of Spine
 * completion callbacks. The host's OUT motion creates the ball machine, GetWinnigNumber counts
 * matches against the paper's picks and moves the prize table, and setting the IN motion pays out;
 * EndSpinGame then plays the heart-box gem animation or goes straight to SetData to ready the next
 * spin. The flags m_bSendPacket and m_bPlayLuckBall are shared by the click handlers and the reply
 * handlers, and they block new spins and exiting while a request or a spin is in progress.
 * Balances are copied from the user data at Init and then kept locally as spin results arrive.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Profiling;

public class PowerBallManager : MonoBehaviour
{
    /// <summary>
    /// Cached instance returned by Instance; OnDestroy clears it so a later access searches the
    /// scene again.
    /// </summary>
    private static PowerBallManager _instance = null;

    private GameObject m_Bg;
    private PowerBallPaper m_Paper;
    private PowerBallMachine m_Machine;
    private SkeletonAnimation m_McAni;
    private SkeletonAnimation m_BgAni;
    /// <summary>
    /// Host motion last started by SetMcMotion; EndMcMotion and SetBgMotion both switch on it to
    /// choose what comes next.
    /// </summary>
    private MC_MOTION m_CurMcMotion;
    private GameObject m_SpinControl;
    private Vector3 m_OrgPosSpinControl;
    private SkeletonAnimation m_WinningTabelAni;
    /// <summary>
    /// Prize table clip last started; GetWinnigNumber compares against it so a clip is not
    /// restarted needlessly.
    /// </summary>
    private WINNING_TABLE_MOTION m_CurTableMotion;
    /// <summary>
    /// Winning numbers from the last spin reply, in the order the server sent them; GetWinnigNumber
    /// reads it by index.
    /// </summary>
    private List<int> m_WinningNumbers = new List<int>();

    /// <summary>
    /// Each balance below is stored as a byte array written by MemEnc.SetInt and read by
    /// MemEnc.GetInt, so every property read or write goes through those calls, and += or -= on a
    /// property reads and rewrites the whole value.
    /// </summary>
    private byte[] _matchcount;
    /// <summary>
    /// Winning balls found among the paper's picks in the current spin: reset to 0 when a spin
    /// reply arrives, raised by GetWinnigNumber, and read by the IN motion to choose the reward and
    /// the GOOD or BAD host motion.
    /// </summary>
    private int m_MatchCount
    {
        get { return MemEnc.GetInt(_matchcount); }
        set { _matchcount = MemEnc.SetInt(value); }
    }

    private byte[] _coin;
    private int m_Coin
    {
        get { return MemEnc.GetInt(_coin); }
        set { _coin = MemEnc.SetInt(value); }
    }

    private byte[] _gem;
    private int m_Gem
    {
        get { return MemEnc.GetInt(_gem); }
        set { _gem = MemEnc.SetInt(value); }
    }

    private byte[] _ticket;
    private int m_Ticket
    {
        get { return MemEnc.GetInt(_ticket); }
        set { _ticket = MemEnc.SetInt(value); }
    }

    private byte[] _tiara;
    private int m_Tiara
    {
        get { return MemEnc.GetInt(_tiara); }
        set { _tiara = MemEnc.SetInt(value); }
    }

    private byte[] _energy;
    private int m_Energy
    {
        get { return MemEnc.GetInt(_energy); }
        set { _energy = MemEnc.SetInt(value); }
    }

    /// <summary>
    /// Prices of a coin spin and a ticket spin, read from the parsed price table in
    /// SetPowerBallMoney; UpdateUI colours the cost labels red when the balance is below them.
    /// </summary>
    private byte[] _coincost;
    private int m_CoinCost
    {
        get { return MemEnc.GetInt(_coincost); }
        set { _coincost = MemEnc.SetInt(value); }
    }

    private byte[] _ticketcost;
    private int m_TicketCost
    {
        get { return MemEnc.GetInt(_ticketcost); }
        set { _ticketcost = MemEnc.SetInt(value); }
    }

    /// <summary>
    /// Time the next free spin becomes available; set at Init and again after a free spin, and
    /// counted down on screen by UpdateFreeTime.
    /// </summary>
    private System.DateTime m_FreeSpinTime;
    private UILabel m_labelEnergy;
    private UILabel m_labelCoin;
    private UILabel m_labelGem;
    private UILabel m_labelTicket;

    private UILabel m_labelFreeTime;
    private UILabel m_labelCoinCost;
    private UILabel m_labelTicketCost;
    private UIButton m_btnFreeTime;

    /// <summary>
    /// Seconds since the last free-time refresh, accumulated in Update.
    /// </summary>
    private byte[] _time;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }
    /// <summary>
    /// Set while a request waits for its reply and cleared by both reply handlers; exit and new
    /// spins are refused while it is set.
    /// </summary>
    private bool m_bSendPacket;
    /// <summary>
    /// Set when a spin request goes out and cleared only by DeleteBallMachine or by a failed spin
    /// reply, so it covers the whole spin animation.
    /// </summary>
    private bool m_bPlayLuckBall;

    private Sound m_PowerBallBgm;

    private HEART_BOX_MOTION m_CurBoxMotion;
    private SkeletonAnimation m_HeartBoxAni;
    private UIProgressBar m_HeartBar;
    private UILabel m_labelHeartPoint;

    /// <summary>
    /// Gems won from the heart box in the current spin. A nonzero value makes EndSpinGame play the
    /// box animation and picks its clip names, e.g. 3 gives "1_jem_3" then "2_jem_3"; SetData
    /// resets it to 0.
    /// </summary>
    private int m_GetBoxGem;
    /// <summary>
    /// Heart points added by the last successful spin, shown as a heart effect when the host plays
    /// BAD. It is written only when the reply reports a positive amount.
    /// </summary>
    private int m_GetCount;
    private GameObject m_HeartGage;

    /// <summary>
    /// Returns the cached manager, else the first one found in the scene, else a new GameObject
    /// named PowerBallManager carrying a fresh component.
    /// </summary>
    public static PowerBallManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PowerBallManager)) as PowerBallManager;

                if (_instance == null)
                {
                    var singleton = new GameObject("PowerBallManager");
                    _instance = singleton.AddComponent(typeof(PowerBallManager)) as PowerBallManager;
                }
            }
            return _instance;
        }
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    private void Start()
    {
        // Collects garbage, then pauses the world's sound and starts this screen's background
        // track, which Release stops before resuming the world sound.
        System.GC.Collect();

        WorldObjectManager.Instance.PauseSound();
        m_PowerBallBgm = Sound.Play(SND.LUCKYBALL_SND, true, false);
    }

    void Update()
    {
        // Refreshes the free-spin countdown about once per second rather than every frame;
        // resetting to 0 drops the fraction above one second, so a 1.02 s total starts the next
        // count from 0.
        m_Time += Time.deltaTime;
        if (m_Time >= 1f)
        {
            m_Time = 0;
            UpdateFreeTime();
        }
    }

    /// <summary>
    /// Parameter dictionary reused for the spin event log and cleared before each use.
    /// </summary>
    System.Collections.Generic.Dictionary<string, object> logParams = new System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    /// Builds the whole screen and must run before the other members are used, because UpdateUI,
    /// UpdateFreeTime (called each second from Update) and the spin handlers use the labels,
    /// buttons and animations it finds or creates here.
    /// </summary>
    public void Init()
    {
        WorldMenuUI.Instance.IsShow(false);
        UserMoneyUI.Instance.Hide();

        PopupUIManager.Instance.AddPopup(this.gameObject);

        // The heart gauge and background are parented to the scene's "UI Root" with unit scale so
        // they lay out in UI space.
        GameObject goUIRoot = GameObject.Find("UI Root");

        GameObject goSrc = MyAssetBundle.LoadPrefab("interface", "BackGround");

        m_HeartGage = Instantiate(Resources.Load("Over100/WorldUI/PowerBall_HeartGage")) as GameObject;
        m_HeartGage.transform.parent = goUIRoot.transform;
        m_HeartGage.transform.localScale = new Vector3(1, 1, 1);

        m_Bg = GameObject.Instantiate<GameObject>(goSrc);
        MyAssetBundle.ChangeShader(m_Bg);
        m_Bg.transform.parent = goUIRoot.transform;
        m_Bg.transform.localScale = new Vector3(1, 1, 1);
        m_BgAni = m_Bg.GetComponentInChildren<SkeletonAnimation>();

        m_SpinControl = GameObject.Find("SpinControl");
        // Remembered so the slide-in and slide-out tweens aim at fixed offsets from this position,
        // wherever the controls happen to be when a tween starts.
        m_OrgPosSpinControl = m_SpinControl.transform.localPosition;

        // Balances and prices must be loaded before the cost labels below are filled.
        SetPowerBallMoney();

        CreatePaper();
        CreateMc();
        CreateWinningTable();
        // Slides the spin controls into their shown position.
        GetInSpinControl();

        // Buttons are matched by object name in the background prefab, so a button with any other
        // name gets no handler. The free button is kept so UpdateFreeTime can swap its sprite.
        UIButton[] btns = m_Bg.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btns)
        {
            if (btn.name.Equals("ExitBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickExit));
            }
            if (btn.name.Equals("CoinBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickCoinSpin));
            }
            if (btn.name.Equals("TicketBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickTicketSpin));
            }
            if (btn.name.Equals("FreeBtn"))
            {
                m_btnFreeTime = btn;
                btn.onClick.Add(new EventDelegate(ClickFreeSpin));
            }
        }


        // Labels are also found by name. The cost labels get their text once here, while the
        // balance labels are written later by UpdateUI.
        UILabel[] labels = m_Bg.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("CoinLabel"))
            {
                m_labelCoinCost = label;
                label.text = Extern.GetByTheThousands(m_CoinCost);
            }
            if (label.name.Equals("TicketLabel"))
            {
                m_labelTicketCost = label;
                label.text = Extern.GetByTheThousands(m_TicketCost);
            }
            if (label.name.Equals("FreeLabel"))
            {
                m_labelFreeTime = label;
            }
            if (label.name.Equals("CoinCnt"))
            {
                m_labelCoin = label;
            }
            if (label.name.Equals("GemCnt"))
            {
                m_labelGem = label;
            }
            if (label.name.Equals("TicketCnt"))
            {
                m_labelTicket = label;
            }
            if (label.name.Equals("EnergyCnt"))
            {
                m_labelEnergy = label;
            }
        }

        labels = m_HeartGage.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("GageCnt"))
            {
                m_labelHeartPoint = label;
            }
        }

        m_HeartBar = m_HeartGage.GetComponentInChildren<UIProgressBar>();
        m_HeartBoxAni = m_HeartGage.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // Completion of the box animation drives the START, PLAY, COMPLETE chain in
        // EndHeartBoxMotion; the box stays hidden until EndSpinGame shows it.
        m_HeartBoxAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndHeartBoxMotion);
        m_HeartBoxAni.gameObject.SetActive(false);
        UpdateHeartPoint(ModelManager.Instance.GetUserData().Heart);

        UpdateUI();
        UpdateFreeTime();

        GameAnalyticsManager.Instance.GAPopupLog("3. luckyball page show");
    }

    /// <summary>
    /// Writes the four balances with thousands grouping and marks each spin price red when the
    /// matching balance cannot pay it, e.g. 900 coins against a 1,000 price. It also refreshes the
    /// shared money bar.
    /// </summary>
    private void UpdateUI()
    {
        m_labelCoin.text = Extern.GetByTheThousands(m_Coin);
        m_labelGem.text = Extern.GetByTheThousands(m_Gem);
        m_labelTicket.text = Extern.GetByTheThousands(m_Ticket);
        m_labelEnergy.text = Extern.GetByTheThousands(m_Energy);

        if (m_Coin < m_CoinCost)
        {
            m_labelCoinCost.color = Color.red;
        }
        else
        {
            m_labelCoinCost.color = Color.white;
        }

        if (m_Ticket < m_TicketCost)
        {
            m_labelTicketCost.color = Color.red;
        }
        else
        {
            m_labelTicketCost.color = Color.white;
        }

        UserMoneyUI.Instance.UpdateUserMoney(true);
    }

    /// <summary>
    /// While time is left, shows the remaining wait on the free button with sprite "btn_2"; once
    /// the free spin is available it shows sprite "btn_3" with no text.
    /// </summary>
    private void UpdateFreeTime()
    {
        if (Extern.GetRemainderTimeFromSecond(m_FreeSpinTime) > 0)
        {
            m_btnFreeTime.normalSprite = "btn_2";
            m_labelFreeTime.text = Extern.GetRemainderTimeFromString(m_FreeSpinTime, false);
        }
        else
        {
            m_btnFreeTime.normalSprite = "btn_3";
            m_labelFreeTime.text = string.Empty;
        }
    }
    /// <summary>
    /// Copies the balances and the free-spin time from the user data and looks up both spin prices.
    /// It runs once from Init, and after that the local copies change only through spin replies.
    /// </summary>
    private void SetPowerBallMoney()
    {
        m_Coin = ModelManager.Instance.GetUserData().Coin;
        m_Gem = ModelManager.Instance.GetUserData().Gem;
        m_Ticket = ModelManager.Instance.GetUserData().Ticket;
        m_Energy = ModelManager.Instance.GetUserData().Energy;
        m_FreeSpinTime = ModelManager.Instance.GetUserData().PowerBallSpinTime;

        m_CoinCost = JsonParse.Instance.GetPowerBallV2Price(PowerBallItems.SPIN_COIN);
        m_TicketCost = JsonParse.Instance.GetPowerBallV2Price(PowerBallItems.SPIN_TICKET);
    }

    /// <summary>
    /// Applies the cost of a confirmed spin to the local balances. A free spin only re-reads the
    /// next free time from the user data, while coin and ticket spins subtract the price here, e.g.
    /// 5,000 coins minus a 1,000 price leaves 4,000.
    /// </summary>
    private void SetCostMoeny(SPIN_KIND kind)
    {
        switch (kind)
        {
            case SPIN_KIND.FREE:
                m_FreeSpinTime = ModelManager.Instance.GetUserData().PowerBallSpinTime;
                break;
            case SPIN_KIND.COIN:
                m_Coin -= m_CoinCost;
                break;
            case SPIN_KIND.TICKET:
                m_Ticket -= m_TicketCost;
                break;
        }

        UpdateUI();
    }

    /// <summary>
    /// Ignored while a request is pending or a spin is still playing, so the screen is not torn
    /// down mid-spin.
    /// </summary>
    private void ClickExit()
    {
        if (m_bPlayLuckBall || m_bSendPacket)
        {
            return;
        }
        Release();
    }

    private void ClickClose()
    {
        ClickExit();
    }

    /// <summary>
    /// Undoes Init: restores the world menu and money bar, unregisters the popup, stops the
    /// background track and resumes the world sound, then destroys the gauge, the background with
    /// its children, and this object.
    /// </summary>
    private void Release()
    {
        UserMoneyUI.Instance.UpdateUserMoney(true);
        WorldMenuUI.Instance.IsShow(true);
        UserMoneyUI.Instance.Show();

        PopupUIManager.Instance.RemoveObject(this.gameObject);
        if (m_PowerBallBgm)
            m_PowerBallBgm.Stop();

        WorldObjectManager.Instance.ResumeSound();
        WorldManager.Instance.SendTriggerPacket(false);

        Destroy(m_HeartGage);
        Destroy(m_Bg);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A spin needs enough coins and four picked numbers; with fewer than four picks the click
    /// opens the paper instead of spending. This price check is local, and the server can still
    /// reject the spin with NOT_ENOUGHT_COIN.
    /// </summary>
    private void ClickCoinSpin()
    {
        if (m_Coin >= m_CoinCost)
        {
            if (m_Paper.GetChoiceNumberList().Count >= 4)
                SendPowerBallSpinPacket(SPIN_KIND.COIN);
            else
                m_Paper.ClickPaper();
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
        }
    }

    /// <summary>
    /// Same flow as the coin spin, checked against the ticket balance and price.
    /// </summary>
    private void ClickTicketSpin()
    {
        if (m_Ticket >= m_TicketCost)
        {
            if (m_Paper.GetChoiceNumberList().Count >= 4)
                SendPowerBallSpinPacket(SPIN_KIND.TICKET);
            else
                m_Paper.ClickPaper();
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TICKET"), null);
        }
    }

    /// <summary>
    /// Allowed only once the free-spin wait has run out, that is, when the remaining seconds are
    /// zero or less.
    /// </summary>
    private void ClickFreeSpin()
    {
        if (Extern.GetRemainderTimeFromSecond(m_FreeSpinTime) <= 0)
        {
            if (m_Paper.GetChoiceNumberList().Count >= 4)
                SendPowerBallSpinPacket(SPIN_KIND.FREE);
            else
                m_Paper.ClickPaper();
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TIME"), null);
        }
    }

    /// <summary>
    /// Adds a new position tween that moves the controls from where they are now to 300 units above
    /// the remembered origin over 0.2 s; e.g. an origin y of -400 gives a target y of -100.
    /// </summary>
    public void GetInSpinControl()
    {
        TweenPosition spinControlTween = m_SpinControl.AddComponent<TweenPosition>();
        spinControlTween.from = m_SpinControl.transform.localPosition;
        Vector3 to = m_OrgPosSpinControl;
        to.y += 300f;
        spinControlTween.to = to;
        spinControlTween.duration = 0.2f;
        spinControlTween.style = UITweener.Style.Once;
        spinControlTween.method = UITweener.Method.Linear;
    }

    /// <summary>
    /// Mirror of GetInSpinControl that slides to 300 units below the origin, e.g. -400 to -700,
    /// moving the controls away during a spin.
    /// </summary>
    public void GetOutSpinControl()
    {
        TweenPosition spinControlTween = m_SpinControl.AddComponent<TweenPosition>();
        spinControlTween.from = m_SpinControl.transform.localPosition;
        Vector3 to = m_OrgPosSpinControl;
        to.y -= 300f;
        spinControlTween.to = to;
        spinControlTween.duration = 0.2f;
        spinControlTween.style = UITweener.Style.Once;
        spinControlTween.method = UITweener.Method.Linear;
    }

    /// <summary>
    /// The paper component is attached at runtime and given the background; its picks feed the spin
    /// request and the match count.
    /// </summary>
    private void CreatePaper()
    {
        GameObject goSrc = MyAssetBundle.LoadPrefab("interface", "Paper");
        GameObject goPaper = GameObject.Instantiate<GameObject>(goSrc);
        MyAssetBundle.ChangeShader(goPaper);
        m_Paper = goPaper.AddComponent<PowerBallPaper>();
        m_Paper.Init(m_Bg);
    }

    /// <summary>
    /// Places the host under the background and hooks its completion events to EndMcMotion.
    /// Starting with HI_1 begins the greeting chain HI_1, HI_2 and then the idle loop.
    /// </summary>
    private void CreateMc()
    {
        GameObject goSrc = MyAssetBundle.LoadPrefab("interface", "Mc");
        GameObject goMc = GameObject.Instantiate<GameObject>(goSrc);
        MyAssetBundle.ChangeShader(goMc);
        goMc.transform.parent = m_Bg.transform;
        goMc.transform.localScale = new Vector3(1, 1, 1);
        goMc.transform.localPosition = new Vector3(-590f, -510f, -10f);
        m_McAni = goMc.GetComponentInChildren<SkeletonAnimation>();
        m_McAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndMcMotion);
        SetMcMotion(MC_MOTION.HI_1);
    }

    /// <summary>
    /// Same pattern for the prize table, whose greeting runs HI_1, HI_2 and then WAIT.
    /// </summary>
    private void CreateWinningTable()
    {
        GameObject goSrc = MyAssetBundle.LoadPrefab("interface", "WinningTable");
        GameObject goTable = GameObject.Instantiate<GameObject>(goSrc);
        MyAssetBundle.ChangeShader(goTable);
        goTable.transform.parent = m_Bg.transform;
        goTable.transform.localScale = new Vector3(1, 1, 1);
        goTable.transform.localPosition = new Vector3(630f, 40f, -110f);
        m_WinningTabelAni = goTable.GetComponentInChildren<SkeletonAnimation>();
        m_WinningTabelAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndWinningTabelMotion);
        SetWinningTabelMotion(WINNING_TABLE_MOTION.HI_1);
    }

    /// <summary>
    /// Runs when the host's OUT motion ends; the machine is given the background in its Init.
    /// </summary>
    private void CreateBallMachine()
    {
        GameObject goSrc = MyAssetBundle.LoadPrefab("interface", "PowerBall_Machine");
        GameObject goMachine = GameObject.Instantiate<GameObject>(goSrc);
        MyAssetBundle.ChangeShader(goMachine);
        m_Machine = goMachine.AddComponent<PowerBallMachine>();
        m_Machine.Init(m_Bg);
    }

    /// <summary>
    /// Clears the playing flag, which re-enables spins and exit, and destroys the PowerBallMachine
    /// component.
    /// </summary>
    public void DeleteBallMachine()
    {
        m_bPlayLuckBall = false;
        GameObject.Destroy(m_Machine);
    }

    /// <summary>
    /// Plays the background clip that matches the host's motion. It switches on m_CurMcMotion, so
    /// it follows whatever SetMcMotion stored just before calling it. Only TOUCH_WAIT loops.
    /// </summary>
    public void SetBgMotion(MC_MOTION motion)
    {
        m_BgAni.skeleton.SetToSetupPose();
        switch (m_CurMcMotion)
        {
            case MC_MOTION.HI_1:
                m_BgAni.state.SetAnimation(0, "0_hi_1", false);
                break;
            case MC_MOTION.HI_2:
                m_BgAni.state.SetAnimation(0, "0_hi_2", false);
                break;
            case MC_MOTION.WAIT_0:
                m_BgAni.state.SetAnimation(0, "1_wait_1", false);
                break;
            case MC_MOTION.WAIT_1:
                m_BgAni.state.SetAnimation(0, "1_wait_2", false);
                break;
            case MC_MOTION.WAIT_2:
                m_BgAni.state.SetAnimation(0, "1_wait_3", false);
                break;
            case MC_MOTION.TOUCH:
                m_BgAni.state.SetAnimation(0, "2_touch", false);
                break;
            case MC_MOTION.TOUCH_WAIT:
                m_BgAni.state.SetAnimation(0, "2_touch_wait", true);
                break;
            case MC_MOTION.IN:
                m_BgAni.state.SetAnimation(0, "3_in", false);
                break;
            case MC_MOTION.OUT:
                m_BgAni.state.SetAnimation(0, "3_out", false);
                break;
            case MC_MOTION.GOOD:
                m_BgAni.state.SetAnimation(0, "4_good", false);
                break;
            case MC_MOTION.BAD:
                m_BgAni.state.SetAnimation(0, "5_bad", false);
                break;
        }
    }

    /// <summary>
    /// Stores the motion, mirrors it on the background and plays the host clip on track 0,
    /// resetting to the setup pose first so bones left posed by the previous clip do not carry
    /// over. Two motions carry spin logic: OUT resets the table to its looping 0-of-4 clip and
    /// starts the paper's ball play, and IN pays out for m_MatchCount.
    /// </summary>
    public void SetMcMotion(MC_MOTION motion)
    {

        m_McAni.skeleton.SetToSetupPose();
        m_CurMcMotion = motion;
        SetBgMotion(motion);
        switch (m_CurMcMotion)
        {
            case MC_MOTION.HI_1:
                m_McAni.state.SetAnimation(0, "0_hi_1", false);
                break;
            case MC_MOTION.HI_2:
                m_McAni.state.SetAnimation(0, "0_hi_2", false);
                break;
            case MC_MOTION.WAIT_0:
                m_McAni.state.SetAnimation(0, "1_wait_1", false);
                break;
            case MC_MOTION.WAIT_1:
                m_McAni.state.SetAnimation(0, "1_wait_2", false);
                break;
            case MC_MOTION.WAIT_2:
                m_McAni.state.SetAnimation(0, "1_wait_3", false);
                break;
            case MC_MOTION.TOUCH:
                m_McAni.state.SetAnimation(0, "2_touch", false);
                break;
            case MC_MOTION.TOUCH_WAIT:
                m_McAni.state.SetAnimation(0, "2_touch_wait", true);
                break;
            case MC_MOTION.IN:
                // The reward and the table's return to its wait clip happen as the host comes back
                // in, before EndMcMotion picks GOOD or BAD.
                CheckReward(m_MatchCount);
                SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT);
                m_McAni.state.SetAnimation(0, "3_in", false);
                break;
            case MC_MOTION.OUT:
                SetWinningTabelMotion(WINNING_TABLE_MOTION.ZERO);
                m_Paper.PlayBall();
                m_McAni.state.SetAnimation(0, "3_out", false);
                break;
            case MC_MOTION.GOOD:
                m_McAni.state.SetAnimation(0, "4_good", false);
                break;
            case MC_MOTION.BAD:
                // A losing spin still shows the heart points earned, using m_GetCount.
                GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Heart, m_GetCount, new Vector3(-615, -150, 0), null);
                Sound.Play(SND.LUCKYBALL_SORRY_SND, false, false);

                m_McAni.state.SetAnimation(0, "5_bad", false);

                break;
        }
    }

    /// <summary>
    /// Chains host motions on each clip completion. Greetings, GOOD and BAD lead to idle; TOUCH
    /// leads to its looping wait; IN picks GOOD when at least one number matched and BAD otherwise;
    /// and OUT creates the ball machine.
    /// </summary>
    private void EndMcMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMcMotion)
        {
            case MC_MOTION.HI_1:
                SetMcMotion(MC_MOTION.HI_2);
                break;
            case MC_MOTION.HI_2:
            case MC_MOTION.WAIT_1:
            case MC_MOTION.WAIT_2:
            case MC_MOTION.GOOD:
            case MC_MOTION.BAD:
                SetMcMotion(MC_MOTION.WAIT_0);
                break;
            case MC_MOTION.WAIT_0:
                // Random.Range with ints excludes 100, so 0–49 repeats WAIT_0 (50%), 50–74 plays
                // WAIT_1 (25%) and 75–99 plays WAIT_2 (25%).
                int rand = UnityEngine.Random.Range(0, 100);
                if (rand < 50)
                {
                    SetMcMotion(MC_MOTION.WAIT_0);
                }
                else if (rand >= 50 && rand < 75)
                {
                    SetMcMotion(MC_MOTION.WAIT_1);
                }
                else
                {
                    SetMcMotion(MC_MOTION.WAIT_2);
                }
                break;
            case MC_MOTION.TOUCH:
                SetMcMotion(MC_MOTION.TOUCH_WAIT);
                break;
            case MC_MOTION.IN:
                if (m_MatchCount > 0)
                {
                    SetMcMotion(MC_MOTION.GOOD);
                }
                else
                {
                    SetMcMotion(MC_MOTION.BAD);
                }
                break;
            case MC_MOTION.OUT:
                CreateBallMachine();
                break;
        }
    }

    /// <summary>
    /// HI and WAIT clips play once and ZERO loops. ONE to FOUR play once with the prize sound,
    /// showing how many of the four numbers matched.
    /// </summary>
    private void SetWinningTabelMotion(WINNING_TABLE_MOTION motion)
    {
        m_WinningTabelAni.skeleton.SetToSetupPose();

        m_CurTableMotion = motion;
        switch (m_CurTableMotion)
        {
            case WINNING_TABLE_MOTION.HI_1:
                m_WinningTabelAni.state.SetAnimation(0, "0_hi_1", false);
                break;
            case WINNING_TABLE_MOTION.HI_2:
                m_WinningTabelAni.state.SetAnimation(0, "0_hi_2", false);
                break;
            case WINNING_TABLE_MOTION.WAIT:
                m_WinningTabelAni.state.SetAnimation(0, "1_wait", false);
                break;
            case WINNING_TABLE_MOTION.ZERO:
                m_WinningTabelAni.state.SetAnimation(0, "2_0of4", true);
                break;
            case WINNING_TABLE_MOTION.ONE:
                Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);
                m_WinningTabelAni.state.SetAnimation(0, "2_1of4", false);
                break;
            case WINNING_TABLE_MOTION.TWO:
                Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);
                m_WinningTabelAni.state.SetAnimation(0, "2_2of4", false);
                break;
            case WINNING_TABLE_MOTION.THREE:
                Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);
                m_WinningTabelAni.state.SetAnimation(0, "2_3of4", false);
                break;
            case WINNING_TABLE_MOTION.FOUR:
                Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);
                m_WinningTabelAni.state.SetAnimation(0, "2_4of4", false);
                break;
        }
    }

    /// <summary>
    /// Only the greeting and wait clips chain, and WAIT restarts itself on each completion so it
    /// acts as a loop. After ONE to FOUR nothing follows, so the table holds until the OUT or IN
    /// motion sets it again.
    /// </summary>
    private void EndWinningTabelMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurTableMotion)
        {
            case WINNING_TABLE_MOTION.HI_1:
                SetWinningTabelMotion(WINNING_TABLE_MOTION.HI_2);
                break;
            case WINNING_TABLE_MOTION.HI_2:
                SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT);
                break;
            case WINNING_TABLE_MOTION.WAIT:
                SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT);
                break;
        }
    }

    /// <summary>
    /// Looks up the prize for 1 to 4 matches; any other count leaves the default pair. With no
    /// match it only schedules EndSpinGame. Otherwise it asks the server for social gifts and plays
    /// the reward effect at a height that rises 80 units per match, e.g. 3 matches give y = -250 +
    /// 240 = -10.
    /// </summary>
    private void CheckReward(int match)
    {
        KeyValuePair<MoneyTypes, int> reward = new KeyValuePair<MoneyTypes, int>();
        switch (match)
        {
            case 1:
                reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_1);
                break;
            case 2:
                reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_2);
                break;
            case 3:
                reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_3);
                break;
            case 4:
                reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_4);
                break;
        }

        if (match == 0)
        {
            // Invoke finds EndSpinGame by its name string, so renaming that method breaks this
            // call without a compile error. Both paths wait 1 s.
            Invoke("EndSpinGame", 1f);
            return;
        }

        SendSocialPacket();

        GameExtern.Instance.CreateInGameMoneyEffect(reward.Key, reward.Value, new Vector3(660, -250 + (match * 80), 0), null);
        Invoke("EndSpinGame", 1f);
    }

    /// <summary>
    /// When gems came from the heart box, the gauge is shown full at 1000/1000 and the box
    /// animation runs, and SetData waits until that animation completes; otherwise the screen is
    /// readied at once.
    /// </summary>
    private void EndSpinGame()
    {
        if (m_GetBoxGem > 0)
        {
            UpdateHeartPoint(1000);
            m_HeartBoxAni.gameObject.SetActive(true);
            SetHeartBoxMotion(HEART_BOX_MOTION.START);
        }
        else
        {
            SetData();
        }
    }

    /// <summary>
    /// Resets the screen for the next spin: clears the box gems, redraws the balances, readies the
    /// paper, slides the controls back in and shows the heart gauge from the user data.
    /// </summary>
    private void SetData()
    {
        m_GetBoxGem = 0;
        UpdateUI();

        m_Paper.ReadyBall();

        GetInSpinControl();

        UpdateUI();
        UpdateHeartPoint(ModelManager.Instance.GetUserData().Heart);
    }

    /// <summary>
    /// Returns the winning number at index cnt, which must be within m_WinningNumbers. If the
    /// number is among the picks, it counts a match and moves the table to the matching clip; e.g.
    /// picks {3, 7, 12, 20} with a winning list starting [7, 15] give a match on cnt 0 and the ONE
    /// clip.
    /// </summary>
    public int GetWinnigNumber(int cnt)
    {
        int i = m_WinningNumbers[cnt];

        if (m_Paper.GetChoiceNumberList().Contains(i) == true)
            m_MatchCount += 1;

        switch (m_MatchCount)
        {
            case 1:
                // The clip is set only when the count changes, so a ball that does not match does
                // not replay the prize sound.
                if (m_CurTableMotion != WINNING_TABLE_MOTION.ONE)
                    SetWinningTabelMotion(WINNING_TABLE_MOTION.ONE);
                break;
            case 2:
                if (m_CurTableMotion != WINNING_TABLE_MOTION.TWO)
                    SetWinningTabelMotion(WINNING_TABLE_MOTION.TWO);
                break;
            case 3:
                if (m_CurTableMotion != WINNING_TABLE_MOTION.THREE)
                    SetWinningTabelMotion(WINNING_TABLE_MOTION.THREE);
                break;
            case 4:
                if (m_CurTableMotion != WINNING_TABLE_MOTION.FOUR)
                    SetWinningTabelMotion(WINNING_TABLE_MOTION.FOUR);
                break;
        }

        return i;
    }

    /// <summary>
    /// Sends the session key, the spin kind as its integer value, the paper's picks as a string and
    /// the current in-game event IDs. Both flags are set first so repeated clicks do nothing until
    /// the reply arrives. Only the reply applies the cost and the results.
    /// </summary>
    private void SendPowerBallSpinPacket(SPIN_KIND kind)
    {
        if (m_bSendPacket || m_bPlayLuckBall)
            return;

        m_bSendPacket = true;
        m_bPlayLuckBall = true;

        GameObject goRequest = new GameObject("Request");
        Request request = goRequest.AddComponent<Request>();

        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertInt((int)kind, "kind");
        request.JsonInsertString(m_Paper.GetChoiceNumber(), "numbers");
        request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");

        // The reply is handled in RecvPowerBallSpinPacket.
        request.DoneFun = RecvPowerBallSpinPacket;
        request.m_nCmd = Cmds.POWERBALL_SPIN;

        VirtualServer.Instance.PushPacket(request);
    }

    /// <summary>
    /// On success the controls slide out and the host's OUT motion starts the spin animation. The
    /// cost is applied for the kind the server reports, the winning numbers are reloaded, heart and
    /// gem gains are recorded, and quest progress, analytics and logs follow. On any error the
    /// playing flag is cleared so a new spin can be tried.
    /// </summary>
    private void RecvPowerBallSpinPacket(SimpleJSON.JSONNode response, Errors error)
    {
        m_bSendPacket = false;
        switch (error)
        {
            case Errors.NO_ERROR:
                int addHeartPoint = 0;
                GetOutSpinControl();
                SetMcMotion(MC_MOTION.OUT);

                // The kind in the reply, not the one sent, decides which cost is taken.
                SPIN_KIND spinKind = (SPIN_KIND)response["spin"]["kind"].AsInt;
                int match = response["spin"]["match"].AsInt;

                SetCostMoeny(spinKind);

                // The on-screen match count restarts at 0 and is rebuilt by GetWinnigNumber; the
                // reply's own match value feeds only the quests, achievements and logs below.
                m_MatchCount = 0;
                m_WinningNumbers.Clear();
                SimpleJSON.JSONNode numberNode = response["spin"]["result"];
                for (int i = 0; i < numberNode.Count; i++)
                {
                    m_WinningNumbers.Add(numberNode[i].AsInt);
                }

                // Heart points are kept in m_GetCount for the BAD motion's effect and logged below
                // as the gained amount.
                if (response["user"]["add_heart_point"].AsInt > 0)
                {
                    addHeartPoint = m_GetCount = response["user"]["add_heart_point"].AsInt;
                }

                // Box gems are added to the local gem balance now, and m_GetBoxGem makes
                // EndSpinGame play the gem box later.
                if (response["user"]["box_gem"].AsInt > 0)
                {
                    m_GetBoxGem = response["user"]["box_gem"].AsInt;
                    m_Gem += m_GetBoxGem;
                }

                // Every successful spin counts toward the trigger. Free spins and results of 0 or
                // 1 match also advance their quests, and then quest progress is sent.
                ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_2004, 1);
                if (spinKind == SPIN_KIND.FREE)
                {
                    ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1022, 1);
                }
                switch (match)
                {
                    case 0:
                        ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1021, 1);
                        break;
                    case 1:
                        ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1020, 1);
                        break;
                }

                WorldManager.Instance.SendQuestPacket(false);

                switch (spinKind)
                {
                    case SPIN_KIND.COIN:
                        // Coin spins log the coin price and ticket spins a count of 1; free spins
                        // log no spending.
                        GameAnalyticsManager.Instance.GAMoenyUseLog("luckball", "Luckball", "Conys", System.Math.Abs(m_CoinCost));
                        break;
                    case SPIN_KIND.TICKET:
                        GameAnalyticsManager.Instance.GAMoenyUseLog("luckball", "Luckball", "Ticket", 1);
                        break;
                }

                // Only 4 and 3 matches unlock achievements.
                if (match == 4)
                {
                    GooglePlayManager.Instance.Achievements("YOUR_ACHIEVEMENT_ID_MATCH_4");
                }
                else if (match == 3)
                {
                    GooglePlayManager.Instance.Achievements("YOUR_ACHIEVEMENT_ID_MATCH_3");
                }

                logParams.Clear();
                logParams.Add("SpinType", spinKind.ToString());
                // Ranking inverts the match count: 4 matches give 1 and 0 matches give 5.
                logParams.Add("Ranking", 5 - match);
                GameLog.Instance.LogEvent("LuckBall", logParams);

                // Event record with a fixed log number. Only the coins or tickets used, the heart
                // content and the result vary; every other field is zero or empty.
                Dictionary<string, object> LogData = new Dictionary<string, object>();
                LogData.Clear();

                LogData.Add("LogNo", "30110");

                if (spinKind == SPIN_KIND.COIN)
                    LogData.Add("UseCoin", m_CoinCost);
                else
                    LogData.Add("UseCoin", 0);

                LogData.Add("GainCoin", 0);
                LogData.Add("GainpCoin", 0);
                LogData.Add("UseGem", 0);
                LogData.Add("GainGem", 0);
                LogData.Add("GainpGem", 0);
                LogData.Add("UseVitamin", "0");
                LogData.Add("GainVitamin", 0);
                LogData.Add("GainpVitamin", 0);
                LogData.Add("GainTiara", 0);
                LogData.Add("GainpTiara", 0);
                LogData.Add("UseTiara", 0);
                LogData.Add("GainTicket", 0);

                if (spinKind == SPIN_KIND.TICKET)
                    LogData.Add("UseTicket", m_TicketCost);
                else
                    LogData.Add("UseTicket", 0);

                LogData.Add("BeforeHair", string.Empty);
                LogData.Add("BeforeEye", string.Empty);
                LogData.Add("BeforeBody", string.Empty);
                LogData.Add("BeforeShoulder", string.Empty);

                LogData.Add("MailSender", string.Empty);
                LogData.Add("MailMessage", string.Empty);

                // Reads as gained hearts then the user's heart total, e.g. "G:30, T:450".
                LogData.Add("Content", string.Format("G:{0}, T:{1}", addHeartPoint, ModelManager.Instance.GetUserData().Heart));
                LogData.Add("Product_ID", string.Empty);
                LogData.Add("Result", match);

                LogData.Add("ETC", spinKind.ToString());
                KochavaManager.Instance.SendEvent("Lucky Ball", LogData);

                break;

            // An unstable network sends the player back to the title scene once the message box is
            // dismissed.
            case Errors.UNSTABLE_NETWORK:
                m_bPlayLuckBall = false;
                GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"), ExitApp);
                break;

            // Server-side balance rejections show the same message as the local check.
            case Errors.NOT_ENOUGHT_COIN:
                m_bPlayLuckBall = false;
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
                break;

            case Errors.NOT_ENOUGHT_TICKET:
                m_bPlayLuckBall = false;
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TICKET"), null);
                break;

            default:
                m_bPlayLuckBall = false;
                break;
        }
    }

    private void ExitApp()
    {
        Extern.GoTitleScene();
    }

    /// <summary>
    /// Requests the gifts for a winning spin; setting m_bSendPacket keeps exit blocked until
    /// RecvSocialPacket clears it.
    /// </summary>
    private void SendSocialPacket()
    {
        m_bSendPacket = true;

        ModelManager modelmanager = ModelManager.Instance;

        GameObject goRequest = new GameObject("Request");
        Request request = goRequest.AddComponent<Request>();

        request.JsonInsertString(modelmanager.GetSessionKey(), "session_key");
        request.JsonInsertString(ObnenixSDKManager.Instance.ObnenixID, "social_id");

        request.DoneFun = RecvSocialPacket;
        request.m_nCmd = Cmds.SOCIAL;
        VirtualServer.Instance.PushPacket(request);
    }

    /// <summary>
    /// On success, shows the reward toast, loads the returned post list into the mail manager and,
    /// only in a world scene with the world menu created, lets the menu check for new mail. Any
    /// error only clears the pending flag.
    /// </summary>
    private void RecvSocialPacket(SimpleJSON.JSONNode response, Errors error)
    {
        m_bSendPacket = false;
        switch (error)
        {
            case Errors.NO_ERROR:
                DefaultToast.Instance.Init(Extern.GetMsg("LUCKYBALL_REWARD_INFO"), 3f, 0, 0);
                OperaterMailManager.Instance.Init(response["gift"]["post_list"] as SimpleJSON.JSONArray);
                if ((Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD) && WorldMenuUI.IsCreatedInstance())
                {
                    WorldMenuUI.Instance.CheckNewMail();
                }
                break;
        }
    }

    /// <summary>
    /// The gauge is out of 1000: e.g. 250 gives a bar value of 0.25 and the text "250/1000".
    /// </summary>
    private void UpdateHeartPoint(int point)
    {
        m_HeartBar.value = point / 1000f;
        m_labelHeartPoint.text = point.ToString() + "/1000";
    }

    /// <summary>
    /// Clearing track 0 and resetting the pose before each clip starts it from a clean state. START
    /// and WAIT share the "0_wait" clip, while PLAY and COMPLETE append m_GetBoxGem to the clip
    /// name, so a clip must exist for each gem amount the server can give.
    /// </summary>
    private void SetHeartBoxMotion(HEART_BOX_MOTION motion)
    {
        m_CurBoxMotion = motion;

        m_HeartBoxAni.state.ClearTrack(0);
        m_HeartBoxAni.skeleton.SetToSetupPose();
        switch (m_CurBoxMotion)
        {
            case HEART_BOX_MOTION.WAIT:
            case HEART_BOX_MOTION.START:
                m_HeartBoxAni.state.SetAnimation(0, "0_wait", false);
                break;
            case HEART_BOX_MOTION.PLAY:
                Sound.Play(SND.GIFT_GET_SND, false, false);
                m_HeartBoxAni.state.SetAnimation(0, "1_jem_" + m_GetBoxGem, false);
                break;
            case HEART_BOX_MOTION.COMPLETE:
                m_HeartBoxAni.state.SetAnimation(0, "2_jem_" + m_GetBoxGem, false);
                break;
        }
    }

    /// <summary>
    /// Runs the box sequence START, PLAY, COMPLETE. After COMPLETE it parks on WAIT, hides the box
    /// and calls SetData, which ends the spin; completion of WAIT does nothing.
    /// </summary>
    private void EndHeartBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurBoxMotion)
        {
            case HEART_BOX_MOTION.START:
                SetHeartBoxMotion(HEART_BOX_MOTION.PLAY);
                break;
            case HEART_BOX_MOTION.PLAY:
                SetHeartBoxMotion(HEART_BOX_MOTION.COMPLETE);
                break;
            case HEART_BOX_MOTION.COMPLETE:
                SetHeartBoxMotion(HEART_BOX_MOTION.WAIT);
                m_HeartBoxAni.gameObject.SetActive(false);
                SetData();
                break;
        }
    }
}

/// <summary>
/// Prize table states. ZERO to FOUR are the match-count clips, set by the OUT motion and by
/// GetWinnigNumber.
/// </summary>
public enum WINNING_TABLE_MOTION
{
	HI_1,
	HI_2,
	WAIT,
	ZERO,
	ONE,
	TWO,
	THREE,
	FOUR
}

// Sent to the server as the spin "kind" and read back from its reply.
public enum SPIN_KIND
{
	/// <summary>
	/// Values are implicit, so FREE is 0, COIN 1 and TICKET 2 in the request and reply; reordering
	/// the members changes what the server receives.
	/// </summary>
	FREE,
	COIN,
	TICKET
}
