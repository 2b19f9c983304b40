/*
 * Runs the dog feeding popup: the player pays coins (or watches an ad) to give the dog a normal or
 * gold bone, the server picks a reward, and Spine animations play it out. Init builds the popup,
 * then the dog; each click goes through SendPuppyPacket, which locks the buttons and sends a PUPPY
 * request. RecvSendPuppyPacket stores the reward and starts the "take" animation. The dog's
 * animation-complete callback then steps through reward motion, money effect and DoneEffect.
 * DoneEffect either plays the heart box sequence or calls SetData directly, and SetData unlocks
 * the UI for the next try.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dog animation states. The four GET_EMPYT values are interchangeable empty-result reactions, and
/// one is picked at random.
/// </summary>
public enum DOG_MOTION
{
    GET_EMPYT_0,
    GET_EMPYT_1,
    GET_EMPYT_2,
    GET_EMPYT_3,
    HEART,
    TAKE,
    TAKE_GLOD,
    GET_TICKET,
    GET_GEM,
    GET_TIARA,
    IDLE_0,
    IDLE_1
}

/// <summary>
/// Heart box sequence, advanced by EndHeartBoxMotion in the order START, PLAY, COMPLETE, WAIT.
/// </summary>
public enum HEART_BOX_MOTION
{
    WAIT,
    START,
	PLAY,
	COMPLETE
}

/// <summary>
/// Reward kind decoded from the server reply. EMPTY means nothing was won.
/// </summary>
public enum DOG_REWARD
{
    EMPTY,
    HEART,
    GEM,
    TICKET,
    TIARA
}

/// <summary>
/// Single popup component reached through Instance. Its state only lives between Init and Release,
/// which destroys it.
/// </summary>
public class DogPopup : MonoBehaviour
{
	/// <summary>
	/// Coin costs of the two bones. They are checked on click, shown on the price labels and
	/// reported to analytics.
	/// </summary>
	private const int NORMAL_BONE_PRICE = 1000;
	private const int GOLD_BONE_PRICE = 5000;

    private static DogPopup _instance = null;
    /// <summary>
    /// Lazily resolves the component: it first searches the scene, and only if none exists does it
    /// create a new "DogPopup" GameObject to host one.
    /// </summary>
    public static DogPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(DogPopup)) as DogPopup;

                if (!_instance)
                {
                    GameObject instance_object = new GameObject("DogPopup");
                    _instance = instance_object.AddComponent(typeof(DogPopup)) as DogPopup;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Checks the cached reference without triggering the lazy creation in Instance. Unity's
    /// overloaded null check also treats a destroyed component as not created.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }

        return true;
    }

    private GameObject objPrefab = null;
	private GameObject objDog = null;
    private UIPanel _UIPanel = null;

    private DOG_MOTION m_CurMotion;
	private Spine.Unity.SkeletonAnimation m_Ani = null;

    private HEART_BOX_MOTION m_CurBoxMotion;
    private Spine.Unity.SkeletonAnimation m_HeartBoxAni = null;
    private UIProgressBar m_HeartBar = null;
    private UILabel m_labelHeartPoint = null;

    /// <summary>
    /// Gem count of the heart box bonus from the last reply. Any value above zero makes DoneEffect
    /// play the box sequence, and SetData resets it to zero.
    /// </summary>
    private int m_GetBoxGem = 0;

    private DOG_REWARD m_Reward = DOG_REWARD.EMPTY;

    private UIButton m_NormalBoneBtn = null;
    private UIButton m_GoldBoneBtn = null;
    private UIButton m_ExitBtn = null;
    private AdsViewCtrl m_adsBtn = null;

    private UILabel m_labelNormalBonePrice = null;
    private UILabel m_labelGoldBonePrice = null;

    /// <summary>
    /// Amount of the current reward. It is shown by the money effect and logged, and stays 0 for an
    /// empty result.
    /// </summary>
    private int m_GetCount = 0;

    private bool m_bGoldBone = false;
    /// <summary>
    /// Coins spent on the current request. It is 0 for the ad-funded feed, which skips the coin-use
    /// analytics log.
    /// </summary>
    private int m_UsePrice = 0;

    void OnDestroy()
	{
        // Clearing the static reference makes the next Instance access find or create a fresh
        // component instead of returning a destroyed one.
        _instance = null;
        objPrefab = null;
        objDog = null;
    }

	/// <summary>
	/// CreatePopup must run before CreateDog, because the dog is parented to objPrefab and takes
	/// its sorting order from _UIPanel.
	/// </summary>
	public void Init()
	{        
        WorldMenuUI.Instance.IsShow(false);
        PopupUIManager.Instance.AddPopup(gameObject);
        
		CreatePopup();
        CreateDog();
        
		Sound.Play(SND.MAIL_SND);

        GameAnalyticsManager.Instance.GAPopupLog("7.dogwilly page show");
    }

    /// <summary>
    /// The dog is loaded from an asset bundle and placed under the popup on the same layer. Its
    /// renderer sorts one above the panel so it draws over the UI.
    /// </summary>
    private void CreateDog()
    {        
        objDog = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("customer", "Dog_Prefab"));
        MyAssetBundle.ChangeShader(objDog);
        objDog.transform.parent = objPrefab.transform;
        objDog.layer = objPrefab.layer;

        objDog.transform.localScale = new Vector3(1f, 1f, 1f);
        objDog.transform.localPosition = new Vector3(0, -220f, 0);

        m_Ani = objDog.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.gameObject.layer = objPrefab.layer;
        objDog.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;
        // Every dog animation is non-looping, so this completion handler fires after each one and
        // moves the state machine on.
        m_Ani.state.Complete += EndDogMotion;
        SetDogMotion(DOG_MOTION.IDLE_1);
    }

    /// <summary>
    /// Resets the skeleton to setup pose before each new animation so bones from the previous
    /// motion don't carry over. Sounds are scheduled with Invoke by method name, so renaming those
    /// methods breaks them silently.
    /// </summary>
    private void SetDogMotion(DOG_MOTION motion)
	{
        m_CurMotion = motion;

		m_Ani.skeleton.SetToSetupPose();
        switch (m_CurMotion)
            {
                case DOG_MOTION.GET_EMPYT_0:
                Invoke("PlaySoundFail", 2f);
				m_Ani.state.SetAnimation(0, "bad1", false);
                break;

                case DOG_MOTION.GET_EMPYT_1:
                Invoke("PlaySoundFail", 2f);
                m_Ani.state.SetAnimation(0, "bad2", false);
                break;

                case DOG_MOTION.GET_EMPYT_2:
                Invoke("PlaySoundFail", 2f);
                m_Ani.state.SetAnimation(0, "bad3", false);
                break;

                case DOG_MOTION.GET_EMPYT_3:
                Invoke("PlaySoundFail", 2f);
                m_Ani.state.SetAnimation(0, "bad4", false);
                break;

                // A heart-point reward reuses the first empty animation and the fail sound, the
                // same as an empty result.
                case DOG_MOTION.HEART:
                Invoke("PlaySoundFail", 2f);
                m_Ani.state.SetAnimation(0, "bad1", false);
                break;

                // Both take motions play the feed sound at once, then the run sound 2.5 s later,
                // which chains to the house sound.
                case DOG_MOTION.TAKE:                        
                Sound.Play(SND.DOG_FEED_SND);
                Invoke("PlaySoundRun", 2.5f);                
                m_Ani.state.SetAnimation(0, "take", false);
                break;

                case DOG_MOTION.TAKE_GLOD:                
                Sound.Play(SND.DOG_FEED_SND);
                Invoke("PlaySoundRun", 2.5f);
                m_Ani.state.SetAnimation(0, "takegold", false);
                break;

                case DOG_MOTION.GET_TICKET:
                Invoke("PlaySoundSuccess", 2f);                
                m_Ani.state.SetAnimation(0, "tiket", false);
                break;

                case DOG_MOTION.GET_GEM:
                Invoke("PlaySoundSuccess", 2f);
                m_Ani.state.SetAnimation(0, "jem", false);
                break;

                case DOG_MOTION.GET_TIARA:
                Invoke("PlaySoundSuccess", 2f);
                m_Ani.state.SetAnimation(0, "tiara", false);
                break;

                case DOG_MOTION.IDLE_0:
                m_Ani.state.SetAnimation(0, "idle", false);
                break;

                case DOG_MOTION.IDLE_1:
                m_Ani.state.SetAnimation(0, "idle2", false);
                break;
            }                        
    }

    private void PlaySoundSuccess()
    {
        Sound.Play(SND.DOG_GOOD_SND);
    }

    private void PlaySoundFail()
    {
        Sound.Play(SND.DOG_FAIL_SND);
    }

    /// <summary>
    /// Plays the run sound, then the house sound half a second later.
    /// </summary>
    private void PlaySoundRun()
    {        
        Sound.Play(SND.DOG_RUN_SNG);
        Invoke("PlaySoundHouse", 0.5f);
    }

    private void PlaySoundHouse()
    {
        // The null check covers Sound.Play returning no instance. When one is returned, it is
        // slowed to 0.8 speed.
        Sound ss = Sound.Play(SND.DOG_HOUSE_SND);
        if (ss)
        {            
            ss.Speed(0.8f);
        }
    }

    /// <summary>
    /// Drives the dog's state machine whenever a track finishes. Idles cycle forever, a take leads
    /// to the reward reaction, and a reaction triggers the money effect and DoneEffect before going
    /// back to idle.
    /// </summary>
    private void EndDogMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {        
        switch (m_CurMotion)
        {
                case DOG_MOTION.IDLE_1:
                    SetDogMotion(DOG_MOTION.IDLE_0);
                    break;

                case DOG_MOTION.IDLE_0:
                    // Range(0, 100) yields 0 to 99. Values 0 to 69 replay IDLE_0 and 70 to 99
                    // switch to IDLE_1, a 70/30 split. IDLE_1 always returns to IDLE_0.
                    int n = UnityEngine.Random.Range(0, 100);
                    if (n < 70)
                        SetDogMotion(DOG_MOTION.IDLE_0);
                    else
                        SetDogMotion(DOG_MOTION.IDLE_1);
                    break;

                case DOG_MOTION.TAKE:
                case DOG_MOTION.TAKE_GLOD:
                    // m_Reward was set in RecvSendPuppyPacket before the take animation started,
                    // so it is already final when the take finishes.
                    switch (m_Reward)
                    {
                        case DOG_REWARD.EMPTY:
                            // Range(0, 4) yields 0 to 3, so each of the four empty reactions has
                            // an equal chance.
                            int emptyIndex = UnityEngine.Random.Range(0, 4);                                                       
                            switch (emptyIndex)
                            {                                
                                case 0:
                                    SetDogMotion(DOG_MOTION.GET_EMPYT_0);
                                    break;

                                case 1:
                                    SetDogMotion(DOG_MOTION.GET_EMPYT_1);
                                    break;

                                case 2:
                                    SetDogMotion(DOG_MOTION.GET_EMPYT_2);
                                    break;

                                case 3:
                                    SetDogMotion(DOG_MOTION.GET_EMPYT_3);
                                    break;

                                default:
                                    break;
                            }
                            break;

                        case DOG_REWARD.HEART:
                            SetDogMotion(DOG_MOTION.HEART);
                            break;

                        case DOG_REWARD.GEM:
                            SetDogMotion(DOG_MOTION.GET_GEM);
                            break;

                        case DOG_REWARD.TICKET:
                            SetDogMotion(DOG_MOTION.GET_TICKET);
                            break;

                        case DOG_REWARD.TIARA:
                            SetDogMotion(DOG_MOTION.GET_TIARA);
                            break;
                    }                    
                    break;

                case DOG_MOTION.GET_EMPYT_0:
                case DOG_MOTION.GET_EMPYT_1:
                case DOG_MOTION.GET_EMPYT_2:
                case DOG_MOTION.GET_EMPYT_3:
                // Empty results and heart rewards both fly a Heart effect from the same point. For
                // an empty result m_GetCount is 0.
                case DOG_MOTION.HEART:
                    GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Heart, m_GetCount, new Vector3(-173f, -150f, 0f));
                    // DoneEffect runs one second later, while the dog goes straight back to idle.
                    Invoke("DoneEffect", 1f);
                    SetDogMotion(DOG_MOTION.IDLE_0);
                    break;

                case DOG_MOTION.GET_TICKET:
                    GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Ticket, m_GetCount, new Vector3(-173f, -150f, 0f));
                    Invoke("DoneEffect", 1f);
                    SetDogMotion(DOG_MOTION.IDLE_0);
                    break;

                case DOG_MOTION.GET_GEM:
                    GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Gem, m_GetCount, new Vector3(-173f, -150f, 0f));
                    Invoke("DoneEffect", 1f);
                    SetDogMotion(DOG_MOTION.IDLE_0);
                    break;

                case DOG_MOTION.GET_TIARA:
                    GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Tiara, m_GetCount, new Vector3(-173f, -150f, 0f));
                    Invoke("DoneEffect", 1f);
                    SetDogMotion(DOG_MOTION.IDLE_0);
                    break;
            }
    }

    /// <summary>
    /// Instantiates the popup from Resources under "UI Root" and wires buttons and labels by their
    /// object names, so renaming them in the prefab leaves the fields null.
    /// </summary>
    private void CreatePopup()
	{
        GameObject mainCameraGo = GameObject.Find("Main Camera");        
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/DogPopup")) as GameObject;

        GameObject uiRootGo = GameObject.Find("UI Root");
		objPrefab.transform.parent = uiRootGo.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

        _UIPanel = objPrefab.GetComponent<UIPanel>();

        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
		
		foreach(UIButton bt in btns)
		{
			if(bt.name.Equals("NormalBoneBtn"))
			{
                m_NormalBoneBtn = bt;
				bt.onClick.Add(new EventDelegate(ClickNormalBone));
            }
			else if(bt.name.Equals("GoldBoneBtn"))
			{
                m_GoldBoneBtn = bt;
				bt.onClick.Add(new EventDelegate(ClickGoldBone));
			}
            else if(bt.name.Equals("ExitBtn"))
            {
                m_ExitBtn = bt;
                bt.onClick.Add(new EventDelegate(ClickClose));
            }
        }

        UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();

        foreach (UILabel label in labels)
        {
            if(label.name.Equals("NormalBoneCost"))
            {
                m_labelNormalBonePrice = label;
                m_labelNormalBonePrice.text = Extern.GetByTheThousands(NORMAL_BONE_PRICE);
            }
            else if (label.name.Equals("GoldBoneCost"))
            {
                m_labelGoldBonePrice = label;
                m_labelGoldBonePrice.text = Extern.GetByTheThousands(GOLD_BONE_PRICE);
            }

            // This check is separate from the chain above; a label named GageCnt is never one of
            // the price labels.
            if (label.name.Equals("GageCnt"))
            {
                m_labelHeartPoint = label;
            }
        }

        m_HeartBar = objPrefab.GetComponentInChildren<UIProgressBar>();
        // At this point the only skeleton under the popup is the heart box, because the dog is
        // added afterwards by CreateDog. The box starts hidden until a box reward arrives.
        m_HeartBoxAni = objPrefab.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_HeartBoxAni.state.Complete += EndHeartBoxMotion;
        m_HeartBoxAni.gameObject.SetActive(false);

        UpdatePriceColor();
        UpdateHeartPoint(ModelManager.Instance.GetUserData().Heart);
	}

    /// <summary>
    /// Turns each price label red when the player's coins are below that price and white otherwise.
    /// For example, 3000 coins gives a white normal price and a red gold price.
    /// </summary>
    public void UpdatePriceColor()
    {
        if (ModelManager.Instance.GetUserData().Coin < NORMAL_BONE_PRICE)
        {
            m_labelNormalBonePrice.color = Color.red;
        }
        else
        {
            m_labelNormalBonePrice.color = Color.white;
        }

        if (ModelManager.Instance.GetUserData().Coin < GOLD_BONE_PRICE)
        {
            m_labelGoldBonePrice.color = Color.red;
        }
        else
        {
            m_labelGoldBonePrice.color = Color.white;
        }
    }

    #region Click Handler

    /// <summary>
    /// False from the moment a request is sent until SetData runs. It blocks further requests and
    /// the close button meanwhile.
    /// </summary>
    private bool m_EnbleClick = true;

    /// <summary>
    /// Ignored while an ad is playing. Without enough coins it only shows a message; otherwise it
    /// sends type 0 at the normal price.
    /// </summary>
    void ClickNormalBone()
	{
        if (m_adsBtn != null)
        {
            if (m_adsBtn.m_bPlayingAds)
            {
                return;
            }
        }

        m_bGoldBone = false;
        Sound.Play(SND.SELECT_BT_SND);
        if (ModelManager.Instance.GetUserData().Coin >= NORMAL_BONE_PRICE)
        {                                                                    
            SendPuppyPacket(0, NORMAL_BONE_PRICE);
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
        }
    }

    /// <summary>
    /// Ad-funded feed: type 3 with price 0. SendPuppyPacket skips the coin deduction animation for
    /// this type, and there is no coin check.
    /// </summary>
    public void ClickNormalBoneForAds()
    {        
        m_bGoldBone = false;
        Sound.Play(SND.SELECT_BT_SND);
        SendPuppyPacket(3, 0);
    }

    /// <summary>
    /// Same flow as the normal bone, but it sends type 1 at the gold price, and m_bGoldBone makes
    /// the reply play the gold take animation.
    /// </summary>
    void ClickGoldBone()
	{
        if (m_adsBtn != null)
        {
            if (m_adsBtn.m_bPlayingAds)
            {
                return;
            }
        }

        m_bGoldBone = true;
        Sound.Play(SND.SELECT_BT_SND);
        if (ModelManager.Instance.GetUserData().Coin >= GOLD_BONE_PRICE)
        {                                                                              
            SendPuppyPacket(1, GOLD_BONE_PRICE);            
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
        }
    }

    void ClickClose()
    {
        if(m_EnbleClick == true)
        {
            Release();
        }
    }
    #endregion

    /// <summary>
    /// Restores the money UI and world menu, unregisters from the popup manager, then destroys the
    /// dog, the popup prefab and this component.
    /// </summary>
    void Release()
	{
        UserMoneyUI.Instance.UpdateUserMoney(false);
        WorldMenuUI.Instance.IsShow(true);
        PopupUIManager.Instance.RemoveObject(gameObject);

        Destroy(objDog);
        Destroy(objPrefab);
        Destroy(gameObject);
    }
	
	/// <summary>
	/// Runs after the reward effect, and also directly when a request fails. With a box bonus
	/// pending, it fills the gauge (1000 gives 1000/1000) and starts the box sequence, which ends
	/// in SetData. Otherwise it calls SetData at once.
	/// </summary>
	private void DoneEffect()
	{        
        if (m_GetBoxGem > 0)
        {
            UpdateHeartPoint(NORMAL_BONE_PRICE);                                  
            m_HeartBoxAni.gameObject.SetActive(true);
            SetHeartBoxMotion(HEART_BOX_MOTION.START);
        }
        else
        {
            SetData();
        }                
    }

    /// <summary>
    /// Returns the popup to its idle, clickable state. It clears the box bonus, shows the buttons
    /// again, re-enables the money UI, and refreshes price colours and the heart gauge from the
    /// current user data.
    /// </summary>
    private void SetData()
    {
        m_GetBoxGem = 0;
        m_NormalBoneBtn.gameObject.SetActive(true);
        m_GoldBoneBtn.gameObject.SetActive(true);
        m_ExitBtn.gameObject.SetActive(true);

        if(m_adsBtn != null)
        {
            m_adsBtn.gameObject.SetActive(true);
        }
        m_EnbleClick = true;

        UserMoneyUI.Instance.EnableButton(true);
        UserMoneyUI.Instance.UpdateUserMoney(true);
        UpdatePriceColor();
        UpdateHeartPoint(ModelManager.Instance.GetUserData().Heart);        
    }

    /// <summary>
    /// Locks the UI, hides every button and queues a PUPPY request carrying session key, type (0
    /// normal, 1 gold, 3 ad) and in-game event codes. The early return stops a second request while
    /// one is pending.
    /// </summary>
    private void SendPuppyPacket(int type, int price)
    {
		if(!m_EnbleClick)
			return;

        m_UsePrice = price;
        m_EnbleClick = false;
        UserMoneyUI.Instance.EnableButton(false);

        if (type != 3)
        {
            // Coin decrease is only animated here for paid types. With price 1000 the counter
            // animates by -1000.
            UserMoneyUI.Instance.SetCoinNumberAni(-price);
        }
		m_NormalBoneBtn.gameObject.SetActive(false);
		m_GoldBoneBtn.gameObject.SetActive(false);
		m_ExitBtn.gameObject.SetActive(false);
        if (m_adsBtn != null)
        {
            m_adsBtn.gameObject.SetActive(false);
        }
        GameObject reqGo = new GameObject("Request");
		Request redReq = reqGo.AddComponent<Request>();        
		redReq.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		redReq.JsonInsertInt(type, "type");
        redReq.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
        redReq.DoneFun = RecvSendPuppyPacket;
		redReq.m_nCmd = Cmds.PUPPY;
        VirtualServer.Instance.PushPacket(redReq);
    }

    /// <summary>
    /// On error it skips the dog animation and goes straight to DoneEffect, which normally lands in
    /// SetData and unlocks the UI. On success it decodes the reward, starts the take animation,
    /// credits the quest and logs analytics.
    /// </summary>
    private void RecvSendPuppyPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.OK)
        {
            DoneEffect();
            return;
        }

        int heart = 0;
        m_GetCount = 0;

        // The reward fields are checked in order gem, ticket, tiara, heart, and each positive one
        // overwrites the last. If add_gem is 5 and add_ticket is 2, the result is TICKET with
        // count 2.
        m_Reward = DOG_REWARD.EMPTY;
        if (response["user"]["add_gem"].AsInt > 0)
        {
            m_Reward = DOG_REWARD.GEM;
            m_GetCount = response["user"]["add_gem"].AsInt;

            GooglePlayManager.Instance.Achievements("ACHIEVEMENT_ID_PLACEHOLDER");
        }
        if (response["user"]["add_ticket"].AsInt > 0)
        {
            m_Reward = DOG_REWARD.TICKET;
            m_GetCount = response["user"]["add_ticket"].AsInt;
        }
        if (response["user"]["add_tiara"].AsInt > 0)
        {
            m_Reward = DOG_REWARD.TIARA;
            m_GetCount = response["user"]["add_tiara"].AsInt;
        }
        if (response["user"]["add_heart_point"].AsInt > 0)
        {
            m_Reward = DOG_REWARD.HEART;
            // heart only becomes non-zero for a heart-point reward. It feeds the "G:" part of the
            // Content field below.
            heart = m_GetCount = response["user"]["add_heart_point"].AsInt;
        }
        // Stored separately from the main reward. DoneEffect checks it once the dog's reaction
        // finishes.
        if (response["user"]["box_gem"].AsInt > 0)
        {
            m_GetBoxGem = response["user"]["box_gem"].AsInt;
        }

        if(m_bGoldBone)
        {
            SetDogMotion(DOG_MOTION.TAKE_GLOD);
        }
        else
        {
            SetDogMotion(DOG_MOTION.TAKE);
        }

        ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1010, 1);
        WorldManager.Instance.SendQuestPacket();

        // Only gem, ticket and tiara gains are logged here; heart and empty results are not.
        switch (m_Reward)
        {
            case DOG_REWARD.GEM:
                GameAnalyticsManager.Instance.GAMoenyGetLog("dog willy", "Willy", "Gems", m_GetCount);
                break;

            case DOG_REWARD.TICKET:
                GameAnalyticsManager.Instance.GAMoenyGetLog("dog willy", "Willy", "Ticket", m_GetCount);
                break;

            case DOG_REWARD.TIARA:
                GameAnalyticsManager.Instance.GAMoenyGetLog("dog willy", "Willy", "Tiara", m_GetCount);
                break;
        }

        if(m_UsePrice > 0)
        {
            GameAnalyticsManager.Instance.GAMoenyUseLog("dog willy", "Willy", "Conys", Mathf.Abs(m_UsePrice));
        }

        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Clear();
        param.Add("Reward Type", m_Reward.ToString());
        param.Add("Reward Cnt", m_GetCount);
        GameLog.Instance.LogEvent("Willy", param);

        // Fixed-schema analytics event. UseCoin follows m_bGoldBone, and ETC records FAIL for an
        // empty result or the reward name otherwise.
        Dictionary<string, object> kochava = new Dictionary<string, object>();
        kochava.Clear();
        kochava.Add("LogNo", "30111");
        if(!m_bGoldBone)
        {
            kochava.Add("UseCoin", NORMAL_BONE_PRICE);
        }
        else
        {
            kochava.Add("UseCoin", GOLD_BONE_PRICE);
        }
        kochava.Add("GainCoin", 0);
        kochava.Add("GainpCoin", 0);
        kochava.Add("UseGem", 0);
        kochava.Add("GainGem", 0);
        kochava.Add("GainpGem", 0);
        kochava.Add("UseVitamin", "0");
        kochava.Add("GainVitamin", 0);
        kochava.Add("GainpVitamin", 0);
        kochava.Add("GainTiara", 0);
        kochava.Add("GainpTiara", 0);
        kochava.Add("UseTiara", 0);
        kochava.Add("GainTicket", 0);
        kochava.Add("UseTicket", 0);
        kochava.Add("BeforeHair", "");
        kochava.Add("BeforeEye", "");
        kochava.Add("BeforeBody", "");
        kochava.Add("BeforeShoulder", "");
        kochava.Add("MailSender", "");
        kochava.Add("MailMessage", "");
        // Combines the heart points just won with the player's current heart total, for example
        // "G:50, T:300".
        kochava.Add("Content", "G:" + heart + ", T:" + ModelManager.Instance.GetUserData().Heart);
        kochava.Add("Product_ID", "");
        kochava.Add("Result", 0);
        if(m_Reward == DOG_REWARD.EMPTY)
        {
            kochava.Add("ETC", "FAIL");
        }
        else
        {
            kochava.Add("ETC", m_Reward.ToString());
        }
        KochavaManager.Instance.SendEvent("Willy", kochava);
    }
    
    /// <summary>
    /// Maps points onto the 0 to 1 gauge over a 1000 scale. For example, 250 gives a value of 0.25
    /// and a label of "250/1000".
    /// </summary>
    private void UpdateHeartPoint(int point)
    {
        m_HeartBar.value = point / 1000f;
        m_labelHeartPoint.text = point + "/1000";
    }

    /// <summary>
    /// Clears track 0 and the pose before each box animation. WAIT and START both show "0_wait".
    /// PLAY and COMPLETE build their names from m_GetBoxGem, so 3 gems plays "1_jem_3" and then
    /// "2_jem_3", and the skeleton must contain a pair for each gem count.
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
                 Sound.Play(SND.GIFT_GET_SND);
                 m_HeartBoxAni.state.SetAnimation(0, "1_jem_" + m_GetBoxGem, false);                 
                    break;                

                case HEART_BOX_MOTION.COMPLETE:                    
                    m_HeartBoxAni.state.SetAnimation(0, "2_jem_" + m_GetBoxGem, false);                             
                    break;                              
        }
    }

    /// <summary>
    /// Advances the box sequence on each completion. After COMPLETE it parks the box in WAIT, hides
    /// it and calls SetData to unlock the popup. A finished WAIT has no case and does nothing.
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
