/*
 * Builds and runs a bar that shows energy, coin, gem and tiara counts, reached through a singleton
 * that is found or created on first use. Init must run first: it instantiates the prefab under "UI
 * Root", finds labels, buttons, Spine icons and sprites by child name, and seeds the counters from
 * user data; until then Update returns at once. Each frame Update may play an idle icon animation,
 * advances the rolling number animations and, once a second, refreshes the energy timer, which can
 * also grant a charged energy. UpdateUserMoney compares the shown values with user data and starts
 * rolling animations. The draw-order and position methods let popups such as the store sit above
 * or beneath the bar.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;

public class UserMoneyUI : MonoBehaviour
{
    /// <summary>
    /// There is one rolling-number animator per currency; UpdateNumberAni reads curNumber from each
    /// while IsUpdate is true and writes it to the label.
    /// </summary>
    private NumberRollingAni _NumberEnergy = new NumberRollingAni();
    private NumberRollingAni _NumberCoin   = new NumberRollingAni();
    private NumberRollingAni _NumberGem    = new NumberRollingAni();
    private NumberRollingAni _NumberTiara = new NumberRollingAni();

    private GameObject objPrefab            = null;     //! 프리팹
    private GameObject objMoneyEffect       = null;

// Spine 애니메이션
    private SkeletonAnimation   skaniEnergy     = null;
    private SkeletonAnimation   skaniCoin       = null;
    private SkeletonAnimation   skaniGem        = null;
    private SkeletonAnimation   skaniTiara      = null;
    private ENERGY_MOTION       _EnergyMotion   = ENERGY_MOTION.wait;

    private UILabel             labelEnergyCount= null;
    private UILabel             labelRefreshTime= null;
    private UILabel             labelCoinCount  = null;
    private UILabel             labelGemCount   = null;
    private UILabel             labelTiaraCount = null;
    private UISprite            sprEnergyBg     = null;
    private UISprite            sprGemBg        = null;
    private UISprite            sprCoinBg       = null;
    private UISprite            sprTiaraBg      = null;
    private UISprite            sprEnergyTime   = null;
    private UISprite            sprFree         = null;
    private UIProgressBar       progressbarEnergy=null;
    private UIPanel             _UIPanel        = null;
    private UIWidget            _UIWidget       = null;
    private bool                isEnabledButton = true;
    /// <summary>
    /// These hold the values last written to the labels; UpdateUserMoney compares them with user
    /// data to decide whether a currency changed.
    /// </summary>
    private int                 curEnergyCount  = 0;
    private int                 curCoinCount    = 0;
    private int                 curGemCount     = 0;
    private int                 curTiaraCount   = 0;

    /// <summary>
    /// Seconds since the last idle icon animation; it resets each time it passes 5.
    /// </summary>
    private float               startButtonEffectAniTime    = 0f;

    /// <summary>
    /// Targets of the current rolling animations, held as byte arrays through MemEnc and read back
    /// as ints by the properties below.
    /// </summary>
    private byte[]              _originEnergy   = null;
    private byte[]              _originCoin     = null;
    private byte[]              _originGem      = null;
    private byte[]              _originTiara = null;

    private int                 originEnergy
    {
        get { return MemEnc.GetInt(_originEnergy); }
        set { _originEnergy = MemEnc.SetInt(value); }
    }
    private int                 originCoin
    {
        get { return MemEnc.GetInt(_originCoin); }
        set { _originCoin = MemEnc.SetInt(value); }
    }
    private int                 originGem
    {
        get { return MemEnc.GetInt(_originGem); }
        set { _originGem = MemEnc.SetInt(value); }
    }
    private int originTiara
    {
        get { return MemEnc.GetInt(_originTiara); }
        set { _originTiara = MemEnc.SetInt(value); }
    }
    /// <summary>
    /// Sorting orders captured at the end of Init and restored by ResetDrawOrder.
    /// </summary>
    private int orderUIPanel    = 0;
    private int orderSpineIcon  = 0;

    /// <summary>
    /// Seconds accumulated toward the next once-per-second energy timer refresh.
    /// </summary>
    private float refreshDuration   = 0f;

    static private UserMoneyUI _instance = null;
    /// <summary>
    /// Returns the cached instance, else any UserMoneyUI in the scene, else a new GameObject named
    /// UserMoneyUI with the component added; a created one has no prefab until Init is called.
    /// </summary>
    static public UserMoneyUI Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(UserMoneyUI)) as UserMoneyUI;
                if (!_instance)
                {
                    GameObject container = new GameObject("UserMoneyUI");
                    _instance = container.AddComponent(typeof(UserMoneyUI)) as UserMoneyUI;
                }
            }
            return _instance;
        }
    }


    /// <summary>
    /// Clearing _instance lets the next Instance access search or create again instead of returning
    /// a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        // 인스턴스를 제거해준다
        _instance   = null;
        objPrefab   = null;
        objMoneyEffect = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing is built before Init, so every per-frame step is skipped until objPrefab exists.
        if (objPrefab == null) { return; }

        UpdateButtonPlayAnimation();
        UpdateNumberAni();
        UpdateEnergyRefreshTime();
    }

    /// <summary>
    /// Show and Hide toggle the instantiated prefab, so they need Init to have run.
    /// </summary>
    public void Show()
    {
        objPrefab.SetActive(true);
    }

    public void Hide()
    {
        objPrefab.SetActive(false);
    }

    public void Init()
    {
        isEnabledButton = true;
        refreshDuration = 0f;
        // 프리팹을 가져와서 Gui 오브젝트를 생성한다. --------------------------------------------
        objPrefab = Instantiate(Resources.Load("Over100/UI/UserMoneyUI"))   as GameObject;
        objMoneyEffect = Resources.Load("Over100/UI/UserMoneyEffect") as GameObject;

        // 유저 머니를 생성한 캔버스와 연결한다. --------------------------------------------
        GameObject canvasObj = GameObject.Find("UI Root");
        // The bar is parented to the object named "UI Root" at unit scale, so Init needs that
        // object to exist in the scene.
        objPrefab.transform.parent = canvasObj.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        _UIPanel = objPrefab.GetComponent<UIPanel>();
        UIWidget[] test = objPrefab.GetComponentsInChildren<UIWidget>();
        // MoveStorePosition and ResetPosition move the first child widget named MoneyWidget; if
        // there is none, _UIWidget stays null.
        var find = Array.Find(test, a => a.name.Equals("MoneyWidget"));
        if (find != null)
        {
            _UIWidget = find;
        }
		// ----------------------------------------------------------------------------------
        // UI Child Objects---------------------------------------------------
        UILabel[]   labelChild = objPrefab.GetComponentsInChildren<UILabel>();
        // Children are matched by exact name; if a name appears twice, the last match is kept.
        foreach (UILabel iter in labelChild)
        {
            if      (iter.name.Equals("CoinCount"))     { labelCoinCount = iter; }
            else if (iter.name.Equals("GemCount"))      { labelGemCount  = iter; }
            else if (iter.name.Equals("TiaraCount"))    { labelTiaraCount = iter; }
            else if (iter.name.Equals("EnergyCount"))   { labelEnergyCount = iter; }
            else if (iter.name.Equals("RefreshTime"))   { labelRefreshTime = iter; }
        }
        progressbarEnergy = objPrefab.GetComponentInChildren<UIProgressBar>();
        // Only the first progress bar found is used, and it starts empty until SetEnergyCount
        // fills it.
        progressbarEnergy.value = 0f;

        UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
        // Each currency button opens the store or switches its tab through its Click handler.
        foreach ( UIButton iter in buttons)
        {
            if      (iter.name.Equals("Coin"))  { iter.onClick.Add(new EventDelegate(ClickCoin)); }
            else if (iter.name.Equals("Gem"))   { iter.onClick.Add(new EventDelegate(ClickGem));  }
            else if (iter.name.Equals("Energy")){ iter.onClick.Add(new EventDelegate(ClickEnergy)); }
            else if (iter.name.Equals("Tiara")) { iter.onClick.Add(new EventDelegate(ClickTiara)); }
        }

        // Spine 가져오기
        SkeletonAnimation[] spineAni = objPrefab.GetComponentsInChildren<SkeletonAnimation>();
        foreach(SkeletonAnimation iter in spineAni)
        {
            if      (iter.name.Equals("EnergySpine"))
            {
                skaniEnergy = iter;
                // The energy icon starts with the normal skin; SetEnergyRefreshTime later switches
                // between the free and normal skins.
                skaniEnergy.skeleton.SetSkin("normal");
                SetEnergyAnimation(ENERGY_MOTION.wait);
            }
            else if (iter.name.Equals("CoinSpine"))
            {
                skaniCoin   = iter;
                skaniCoin.skeleton.SetToSetupPose();
                skaniCoin.state.SetAnimation(0, "0_wait", true);
            }
            else if (iter.name.Equals("GemSpine"))
            {
                skaniGem    = iter;
                skaniGem.skeleton.SetToSetupPose();
                skaniGem.state.SetAnimation(0, "0_wait", true);
            }
            else if (iter.name.Equals("TiaraSpine"))
            {
                skaniTiara = iter;
                skaniTiara.skeleton.SetToSetupPose();
                skaniTiara.state.SetAnimation(0, "0_wait", true);
            }
        }

        // Sprite 가져오기
        UISprite[]  sprites = objPrefab.GetComponentsInChildren<UISprite>();
        foreach(UISprite iter in sprites)
        {
            if      (iter.name.Equals("EnergyBg"))      { sprEnergyBg = iter; }
            else if (iter.name.Equals("GemBg"))         { sprGemBg    = iter; }
            else if (iter.name.Equals("CoinBg"))         { sprCoinBg    = iter; }
            else if (iter.name.Equals("TiaraBg")) { sprTiaraBg = iter; }
            else if (iter.name.Equals("TimeBg"))        { sprEnergyTime = iter; }
            else if (iter.name.Equals("FreeIcon"))      { sprFree       = iter; }
        }

        // Counts are set only after the child lookups above, because each setter returns early
        // while its label is still null; the rolling animators are seeded with the same values.
        SetEnergyCount(ModelManager.Instance.GetUserData().Energy);
        _NumberEnergy.Init(ModelManager.Instance.GetUserData().Energy);
        
        SetCoinCount(ModelManager.Instance.GetUserData().Coin);
        _NumberCoin.Init(ModelManager.Instance.GetUserData().Coin);

        SetGemCount(ModelManager.Instance.GetUserData().Gem);
        _NumberGem.Init(ModelManager.Instance.GetUserData().Gem);
        SetTiaraCount(ModelManager.Instance.GetUserData().Tiara);
        _NumberTiara.Init(ModelManager.Instance.GetUserData().Tiara);

        // Shows the energy timer or free-time state at once, instead of waiting for the first
        // one-second tick.
        SetEnergyRefreshTime();

        // Captured last so ResetDrawOrder returns to the prefab's orders; all four icons later
        // share the energy icon's original order.
        orderUIPanel    = _UIPanel.sortingOrder;
        orderSpineIcon  = skaniEnergy.GetComponent<MeshRenderer>().sortingOrder;
    }

    /// <summary>
    /// The label and the progress bar both assume a scale of 100: a count of 45 shows "45/100" and
    /// a bar value of 0.45, and counts above 100 give a value above 1.
    /// </summary>
    public void SetEnergyCount( int Count )
    {
        if ( labelEnergyCount == null ) { return; }
        curEnergyCount = Count;
        labelEnergyCount.text = Count.ToString() + "/100";
        progressbarEnergy.value = (float)Count / 100f;
    }

    public void SetEnergyRefreshTime()
    {
        // During free time the count is hidden, the free icon and the timer are shown, and the
        // timer counts down FreeEnergyTime.
        if (ModelManager.Instance.GetUserData().IsFreeTime)
        {
            sprFree.gameObject.SetActive(true);
            labelEnergyCount.gameObject.SetActive(false);
            sprEnergyTime.gameObject.SetActive(true);
            labelRefreshTime.text = Extern.GetRemainderTimeFromString(ModelManager.Instance.GetUserData().FreeEnergyTime, true);

            // 자리 시간이 5자리 넘어가면 위치 조정
            Vector3 tempV3 = sprEnergyTime.transform.localPosition;
            // A time text longer than five characters shifts the timer sprite to x = -50;
            // otherwise it sits at x = 0.
            if ( labelRefreshTime.text.Length > 5 ) { tempV3.x = -50; }
            else                                    { tempV3.x = 0; }
            sprEnergyTime.transform.localPosition = tempV3;

            skaniEnergy.skeleton.SetSkin("free");
        }
        else
        {
            sprFree.gameObject.SetActive(false);
            labelEnergyCount.gameObject.SetActive(true);

            // 실제로 에너지 회복하고 프리타임이 추가될 수 있는 경우(Calculate time이 아니라 calDeltaTime을 이용했기 때문)
            int remain = Extern.GetRemainderTimeFromSecond(ModelManager.Instance.GetUserData().EnergyNextChargeTime);
            // This method runs once a second, so each call grants at most one energy, and only
            // when the next charge time has passed and energy is below MaxEnergy; it then
            // refreshes the counters with a rolling animation.
            if (remain <= 0 && ModelManager.Instance.GetUserData().Energy < JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy))
            {
                ModelManager.Instance.GetUserData().AddEnergy();
                UpdateUserMoney(true);
            }

            labelRefreshTime.text = Extern.GetRemainderTimeFromString(ModelManager.Instance.GetUserData().EnergyNextChargeTime);
            int nMaxEnergy = JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy);
            // At or above MaxEnergy the timer sprite is hidden, because there is no next charge to
            // count down.
            if (ModelManager.Instance.GetUserData().Energy >= nMaxEnergy)
            {
                sprEnergyTime.gameObject.SetActive(false);
            }
            else
            {
                sprEnergyTime.gameObject.SetActive(true);
            }
            skaniEnergy.skeleton.SetSkin("normal");
        }
    }

    public void SetCoinCount( int Count )
    {
        if ( labelCoinCount == null ) { return; }
        curCoinCount = Count;
        // The coin, gem and tiara labels use GetByTheThousands formatting instead of the energy
        // label's count over 100.
        labelCoinCount.text = Extern.GetByTheThousands(Count);
    }

    public void SetGemCount( int Count )
    {
        if ( labelGemCount == null ) { return; }
        curGemCount = Count;
        labelGemCount.text = Extern.GetByTheThousands(Count);
    }
    public void SetTiaraCount(int Count)
    {
        if (labelTiaraCount == null) { return; }
        curTiaraCount = Count;
        labelTiaraCount.text = Extern.GetByTheThousands(Count);
    }
    private void UpdateButtonPlayAnimation()
    {

        // EnableButton(false) also pauses these idle animations.
        if (!isEnabledButton) { return; }

        startButtonEffectAniTime += Time.deltaTime;
        // Every five seconds a remainder derived from Time.time picks one icon: 0 gem, 1 coin, 3
        // energy, 4 tiara; any other remainder plays nothing.
        if( startButtonEffectAniTime > 5f)
        {
            startButtonEffectAniTime = 0f;
            switch ( (int)(Time.time*100000)%5 )
            {
                case 3: SetEnergyAnimation(ENERGY_MOTION.play);
                        break;
                case 1: SetCoinAnimation("1_play");
                        break;
                case 0: SetGemAnimation("1_play");
                        break;
                case 4: SetTiaraAnimation("1_play");
                    break;
            }
        }
    }

    private void UpdateEnergyRefreshTime()
    {
        refreshDuration += Time.deltaTime;

        // Frame time accumulates, and the energy display refreshes only once at least a second has
        // passed.
        if ( refreshDuration < 1f ) { return; }

        refreshDuration = 0f;

        SetEnergyRefreshTime();
    }

    private void SetEnergyAnimation( ENERGY_MOTION Motion )
    {
        // Requesting the current motion again is ignored, and the motion is recorded even when no
        // energy icon exists.
        if (_EnergyMotion == Motion) { return; }

        _EnergyMotion = Motion;

        if ( skaniEnergy == null ) { return; }

        // Resetting the pose and clearing track 0 stops the previous animation before the new one
        // is queued.
        skaniEnergy.skeleton.SetToSetupPose();
        skaniEnergy.state.ClearTrack(0);

        switch (_EnergyMotion)
        {
            case ENERGY_MOTION.wait : skaniEnergy.state.SetAnimation(0, "0_wait",  true);
                        break;
            // Play and touch queue the looping wait animation after them on track 0.
            case ENERGY_MOTION.play : skaniEnergy.state.SetAnimation(0, "1_play",  true);
                                      skaniEnergy.state.AddAnimation(0, "0_wait",  true, 0);
                        break;
            case ENERGY_MOTION.touch: skaniEnergy.state.SetAnimation(0, "2_touch", true);
                                      skaniEnergy.state.AddAnimation(0, "0_wait",  true, 0);
                        break;
        }
    }

    private void SetCoinAnimation( string AniName )
    {
        if ( skaniCoin == null ) { return; }

        skaniCoin.skeleton.SetToSetupPose();
        skaniCoin.state.ClearTrack(0);

        // The given animation plays once and the looping 0_wait follows it; the gem and tiara
        // setters work the same way.
        skaniCoin.state.SetAnimation(0, AniName,  false);
        skaniCoin.state.AddAnimation(0, "0_wait",  true, 0);
    }

    private void SetGemAnimation( string AniName )
    {
        if ( skaniGem == null ) { return; }

        skaniGem.skeleton.SetToSetupPose();
        skaniGem.state.ClearTrack(0);

        skaniGem.state.SetAnimation(0, AniName,     false);
        skaniGem.state.AddAnimation(0, "0_wait",    true, 0);
    }

    private void SetTiaraAnimation(string AniName)
    {
        if (skaniTiara == null) { return; }

        skaniTiara.skeleton.SetToSetupPose();
        skaniTiara.state.ClearTrack(0);

        skaniTiara.state.SetAnimation(0, AniName, false);
        skaniTiara.state.AddAnimation(0, "0_wait", true, 0);
    }

    public void UpdateUserMoney(bool RollingAni = true)
    {
        int e = ModelManager.Instance.GetUserData().Energy;
        if (curEnergyCount != e)
        {
            // The new value becomes the rolling target and the roll starts from whatever SetEnd
            // returns; with RollingAni false, the label first jumps straight to the new value.
            originEnergy = e;
            curEnergyCount = _NumberEnergy.SetEnd();
            if (RollingAni == false)    SetEnergyCount(e);
            _NumberEnergy.SetStart(curEnergyCount, originEnergy, null, 0.5f);
            SetEnergyAnimation(ENERGY_MOTION.touch);
        }

        int c = ModelManager.Instance.GetUserData().Coin;
        if ( curCoinCount != c )
        {
            originCoin      = c;
            curCoinCount    = _NumberCoin.SetEnd();
            if (RollingAni == false)    SetCoinCount(c);
            _NumberCoin.SetStart( curCoinCount, originCoin, null, 0.5f );
            SetCoinAnimation("2_touch");
        }
        else
        {
            // An unchanged coin count still rewrites the label with the user data value.
            SetCoinCount(c);
        }

        int g = ModelManager.Instance.GetUserData().Gem;
        if ( curGemCount != g )
        {
            originGem       = g;
            curGemCount     = _NumberGem.SetEnd();
            if (RollingAni == false)    SetGemCount(g);
            _NumberGem.SetStart( curGemCount, originGem, null, 0.5f );
            SetGemAnimation("2_touch");
        }
        else
        {
            SetGemCount(g);
        }

        int t = ModelManager.Instance.GetUserData().Tiara;
        if (curTiaraCount != t)
        {
            originTiara = t;
            curTiaraCount = _NumberTiara.SetEnd();
            if (RollingAni == false)    SetTiaraCount(t);
            _NumberTiara.SetStart(curTiaraCount, originTiara, null, 0.5f);
            SetTiaraAnimation("2_touch");
        }
        else
        {
            SetTiaraCount(t);
        }
    }

    private void UpdateNumberAni()
    {
        // Each animator that reports IsUpdate advances one step, and its curNumber, truncated to
        // int, goes through the normal setter.
        if (_NumberEnergy.IsUpdate())
        {
            _NumberEnergy.Update();
            SetEnergyCount( (int)_NumberEnergy.curNumber );
        }
        if ( _NumberCoin.IsUpdate() )
        {
            _NumberCoin.Update();
            SetCoinCount( (int)_NumberCoin.curNumber );
        }

        if ( _NumberGem.IsUpdate() )
        {
            _NumberGem.Update();
            SetGemCount( (int)_NumberGem.curNumber );
        }
        if (_NumberTiara.IsUpdate())
        {
            _NumberTiara.Update();
            SetTiaraCount((int)_NumberTiara.curNumber);
        }
    }

    // Ads
    public void SetCoinNumberAni( int Coin )
    {
        // The gain is added on top of the animator's end value rather than read from user data: if
        // SetEnd returns 1000 and Coin is 200, the roll runs from 1000 to 1200.
        curCoinCount    = _NumberCoin.SetEnd();
        originCoin      = curCoinCount + Coin;
        _NumberCoin.SetStart(curCoinCount, originCoin, null, 0.5f);
        SetCoinAnimation("2_touch");
    }

    public void SetTiaraNumberAni(int Tiara)
    {
        // Works like SetCoinNumberAni, for the tiara counter.
        curTiaraCount = _NumberTiara.SetEnd();
        originTiara = curTiaraCount + Tiara;
        _NumberTiara.SetStart(curTiaraCount, originTiara, null, 0.5f);
        SetTiaraAnimation("2_touch");
    }

    public void EnableButton(bool isEnable)
    {
        // Turns the currency buttons and the idle animation loop on or off together.
        isEnabledButton = isEnable;
    }

    private void ClickEnergy()
    {
        if (!isEnabledButton) { return; }
        // 상점 팝업이 띄워져있는 상태에서는 버튼을 누를수 없다.
        if (PopupUIManager.Instance.CanNotClickButton())     return;

        // If the store already exists, the click only switches its tab; otherwise the icon plays
        // its touch animation and the store opens on the matching tab.
        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickEnergyTap();
        }
        else
        {
            skaniEnergy.skeleton.SetToSetupPose();
            skaniEnergy.state.SetAnimation(0, "2_touch", false);
            skaniEnergy.state.AddAnimation(0, "0_wait", false, 0);

            StorePopupBase.Instance.Init(StoreTapKind.Energy);
        }
    }

    private void ClickCoin()
    {
        if (!isEnabledButton) { return; }
        // 상점 팝업이 띄워져있는 상태에서는 버튼을 누를수 없다.
        if (PopupUIManager.Instance.CanNotClickButton())     return;

        // Coin, gem and tiara clicks follow the same rule, each with its own tab.
        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickCoinTap();
        }
        else
        {
            skaniCoin.skeleton.SetToSetupPose();
            skaniCoin.state.SetAnimation(0, "2_touch", false);
            skaniCoin.state.AddAnimation(0, "0_wait", false, 0);

            StorePopupBase.Instance.Init(StoreTapKind.Coin);
        }
    }

    private void ClickGem()
    {
        if (!isEnabledButton) { return; }
        // 상점 팝업이 띄워져있는 상태에서는 버튼을 누를수 없다.
        if (PopupUIManager.Instance.CanNotClickButton())     return;

        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickGemTap();
        }
        else
        {
            skaniGem.skeleton.SetToSetupPose();
            skaniGem.state.SetAnimation(0, "2_touch", false);
            skaniGem.state.AddAnimation(0, "0_wait", false, 0);

            StorePopupBase.Instance.Init(StoreTapKind.Gem);
        }
    }

    private void ClickTiara()
    {
        if (!isEnabledButton)   { return; }
        // 상점 팝업이 띄워져있는 상태에서는 버튼을 누를수 없다.
        if(PopupUIManager.Instance.CanNotClickButton()) return;

        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickTiaraTap();
        }
        else
        {
            skaniTiara.skeleton.SetToSetupPose();
            skaniTiara.state.SetAnimation(0, "2_touch", false);
            skaniTiara.state.AddAnimation(0, "0_wait", false, 0);

            StorePopupBase.Instance.Init(StoreTapKind.Tiara);
        }
    }

    // 팝업이 생성되면 그림 그리는 순서가 팝업 보다 앞으로 와야 한다.
    public void UpDrawOrder( int Order )
    {
        // The panel goes to Order + 1 and the Spine icons to Order + 2 so they render over the
        // panel; a popup at 10 gives 11 and 12. A panel already above Order is left alone.
        if ( this._UIPanel.sortingOrder > Order ) { return; }

        this._UIPanel.sortingOrder = Order + 1;
        skaniEnergy.GetComponent<MeshRenderer>().sortingOrder   = Order + 2;
        skaniCoin.GetComponent<MeshRenderer>().sortingOrder     = Order + 2;
        skaniGem.GetComponent<MeshRenderer>().sortingOrder      = Order + 2;
        skaniTiara.GetComponent<MeshRenderer>().sortingOrder    = Order + 2;
    }

    public void DownDrawOrder( int Order )
    {
        // Drops the bar beneath Order, with the panel at Order - 1 and the icons at Order - 2, so
        // Order 10 gives 9 and 8; a panel already below Order is left alone.
        if ( this._UIPanel.sortingOrder < Order) { return; }

        _UIPanel.sortingOrder                                   = Order - 1; 
        skaniEnergy.GetComponent<MeshRenderer>().sortingOrder   = Order - 2;
        skaniCoin.GetComponent<MeshRenderer>().sortingOrder     = Order - 2;
        skaniGem.GetComponent<MeshRenderer>().sortingOrder      = Order - 2;
        skaniTiara.GetComponent<MeshRenderer>().sortingOrder    = Order - 2;
    }

    public void ResetDrawOrder()
    {
        // Restores the orders captured at the end of Init.
        _UIPanel.sortingOrder   = orderUIPanel;
        skaniEnergy.GetComponent<MeshRenderer>().sortingOrder   = orderSpineIcon;
        skaniCoin.GetComponent<MeshRenderer>().sortingOrder     = orderSpineIcon;
        skaniGem.GetComponent<MeshRenderer>().sortingOrder      = orderSpineIcon;
        skaniTiara.GetComponent<MeshRenderer>().sortingOrder    = orderSpineIcon;
    }

    public void MoveStorePosition()
    {
        // In the store layout the widget moves to (270, 10, 0) and all four background sprites are
        // hidden; ResetPosition undoes both.
        _UIWidget.transform.localPosition = new Vector3(270, 10, 0);
        sprEnergyBg.gameObject.SetActive(false);
        sprGemBg.gameObject.SetActive(false);
        sprCoinBg.gameObject.SetActive(false);
        sprTiaraBg.gameObject.SetActive(false);
    }

    public void ResetPosition(bool IsStore = false)
    {
        // 하트 교환권의 경우 상점이 없을 수도 있어서 체크해야 한다.어린이날 상점
        if (IsStore && BeautyShopPopup.IsCreatedInstance()) return;

        _UIWidget.transform.localPosition = new Vector3(0, 0, 0);
        sprEnergyBg.gameObject.SetActive(true);
        sprGemBg.gameObject.SetActive(true);
        sprCoinBg.gameObject.SetActive(true);
        sprTiaraBg.gameObject.SetActive(true);
    }

    // 상점에서 씬 이동시 팝업을 닫지 않고 직접 OnBack()해줬을 때 숫자 갱신 안해주는 문제 해결
    public void InitCoinNumberAni()
    {
        // Restarts the coin animator at the current user coin value without touching the label or
        // curCoinCount.
        _NumberCoin.Init(ModelManager.Instance.GetUserData().Coin);
    }
}

/// <summary>
/// Energy icon motions used by SetEnergyAnimation: wait loops 0_wait, play runs 1_play and touch
/// runs 2_touch, the last two each followed by 0_wait.
/// </summary>
public enum ENERGY_MOTION
{
	wait,
	play,
	touch
}
