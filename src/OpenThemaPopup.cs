/*
 * Runs the popup that unlocks a new theme area. Init loads the price data for the new area and the
 * stars earned in the previous one. CreatePopup then builds up to four purchase buttons, named
 * OpenBtn_0 to OpenBtn_3, from Open1..Open4. CreateBuilding shows the area's shop in its locked
 * animation. SetButtonState enables at most one of buttons 1 to 3, based on stars. ClickOpen
 * checks the balances and asks for confirmation; ConfirmOK sends the AREA_BUY request.
 * RecvAreaBuyPacket either applies the purchase, plays the opening animation and logs the spend,
 * or closes the popup. Closing ends in Release, which starts the new area's stage only if the
 * opening animation ran.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using JsonFx.Json;

using Spine;

public class OpenThemaPopup : MonoBehaviour
{
	private GameObject objPrefab = null;
    private GameObject objShop = null;

    private static OpenThemaPopup _instance = null;
    public static OpenThemaPopup Instance
    {
        get
        {
            // 인스턴스에 아무것도 없을 때 초기화.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(OpenThemaPopup)) as OpenThemaPopup;
                if (!_instance)
                {
                    var obj = new GameObject("OpenThemaPopup");
                    _instance = obj.AddComponent(typeof(OpenThemaPopup)) as OpenThemaPopup;
                }
            }

            return _instance;
        }
    }

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
        objShop = null;
	}

    private AreaStruct m_AreaInfo = null;
    private AreaItems m_NowArea;
    private AreaItems m_PreArea;
    private UIPanel _UIPanel = null;
    private UIWidget _UIWidgetBg = null;
    /// <summary>
    /// Filled in CreatePopup by the number after "OpenBtn_". SetButtonState reads every slot, so
    /// the prefab must hold all four buttons.
    /// </summary>
    private UIButton[] btnOpen = new UIButton[4];
    /// <summary>
    /// Stars earned in the previous area. They are compared with each option's RequireStar and
    /// shown as the numerator of the star label.
    /// </summary>
    private int previousAreaStar = 0;
    /// <summary>
    /// True from sending the buy request until its response arrives. ClickOpen ignores clicks in
    /// between.
    /// </summary>
    private bool isWaitServerResponse = false;
    /// <summary>
    /// Set after a successful purchase, so later clicks on the buy buttons do nothing.
    /// </summary>
    private bool isOpenSuccess = false;
    /// <summary>
    /// Chosen in ClickOpen, then sent by ConfirmOK and logged after success.
    /// </summary>
    private AreaBuyTypes openType;

    private Spine.Unity.SkeletonAnimation buildingAni = null;
    /// <summary>
    /// Set by OpenAnimation; Release starts the area's stage only when this is true.
    /// </summary>
    private bool isOpenThema = false;

    /// <summary>
    /// The price option picked in ClickOpen. The success handler reads its coin, gem and star
    /// values for the event log.
    /// </summary>
    private AreaBuyPrice curAreaBuyPrice = null;

    /// <summary>
    /// Reused for each log event and cleared before it is filled.
    /// </summary>
    private Dictionary<string, object> logParams = new Dictionary<string, object>();

    /// <summary>
    /// 초기화.
    /// </summary>
    public void Init(AreaItems pre, AreaItems now)
	{
        isWaitServerResponse = false;
        isOpenSuccess = false;

        PopupUIManager.Instance.AddPopup( gameObject );

        // m_AreaInfo must be loaded before CreatePopup, which reads its description and the four
        // prices.
        m_AreaInfo = JsonParse.Instance.GetItemInfo(now);

        m_NowArea = now;
        m_PreArea = pre;
        previousAreaStar = ModelManager.Instance.GetStageModel().GetAreaStars(pre);

        CreatePopup();

		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
            if (widget.name.Equals("Container"))
			{
                _UIWidgetBg = widget;
				break;
			}
		}

		// CreateBuilding parents the shop under _UIWidgetBg, so the "Container" search must come
		// first.
		CreateBuilding();

        PopupUIManager.Instance.StartOpenShow_GrowEdge( _UIWidgetBg.gameObject, gameObject, "EndOpen");
	}

	/// <summary>
	/// Named as the target for the end of the open animation; it has no work to do.
	/// </summary>
	void EndOpen()
	{
	}
	
	private void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/WorldUI/OpenThemaPopup")) as GameObject;
		GameObject cameraGameObject = GameObject.Find("UI Root");
		objPrefab.transform.parent = cameraGameObject.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		_UIPanel = objPrefab.GetComponent<UIPanel>();

		UILabel[] uiLabels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach ( UILabel uiLabel in uiLabels )
		{
			if(uiLabel.name.Equals("MsgLabel"))
			{
                uiLabel.trueTypeFont = Config.Instance.FONT;

                string msg = m_AreaInfo.Description2;

                uiLabel.text = msg;
            }
            else if (uiLabel.name.Equals("PreviousStarCount"))
            {
                uiLabel.trueTypeFont = Config.Instance.FONT;

                int stagecount = JsonParse.Instance.GetNormalStageCount(m_PreArea);
                int themaindex = GameExtern.Instance.GetThemaIndex(m_PreArea);

                // Example: theme index 3, 20 stars, 10 normal stages gives "3.<theme
                // name>(20/30)". The maximum is three stars per stage.
                string msg = themaindex + "." + Extern.GetMsg("THEMA_NAME_" + m_PreArea.ToString()) + "(" + previousAreaStar + "/" + stagecount * 3 + ")";

                uiLabel.text = msg;
            }
		}

        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btns)
        {
            if (btn.name.Equals("CloseBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickClose));
            }
            else if (btn.name.Contains("OpenBtn_"))
            {
                // For example, "OpenBtn_2" becomes 2, which selects Open3. ClickOpen repeats this
                // same mapping.
                int index = Convert.ToInt32(btn.name.Replace("OpenBtn_", string.Empty));
                AreaBuyPrice data = null;

                switch (index)
                {
                    case 0:
                        data = m_AreaInfo.Open1;
                        break;
                    case 1:
                        data = m_AreaInfo.Open2;
                        break;
                    case 2:
                        data = m_AreaInfo.Open3;
                        break;
                    case 3:
                        data = m_AreaInfo.Open4;
                        break;
                }

                // ClickOpen is bound by name, and its one parameter is set to the button's own
                // GameObject, so the click handler can read the index back from the name.
                var del = new EventDelegate(this, "ClickOpen");
                del.parameters[0] = new global::EventDelegate.Parameter();
                del.parameters[0].obj = btn.gameObject;
                del.parameters[0].expectedType = typeof(GameObject);

                EventDelegate.Add(btn.onClick, del);

                btnOpen[index] = btn;

                UISprite[] uiSprites = btn.gameObject.GetComponentsInChildren<UISprite>();
                foreach (UISprite uiSprite in uiSprites)
                {
                    if (uiSprite.name.Equals("ThemaIcon"))
                    {
                        // Button 0 shows the new area's icon; buttons 1 to 3 show the previous
                        // area's icon.
                        if (index >= 1)
                        {
                            uiSprite.spriteName = "thema_" + (m_PreArea).ToString();
                        }
                        else
                        {
                            uiSprite.spriteName = "thema_" + (m_NowArea).ToString();
                        }
                    }

                    if (uiSprite.name.Equals("FreeIcon"))
                    {
                        // The free marker is hidden whenever the option costs any coin or gem.
                        if (data.RequireCoin != 0 || data.RequireGem != 0)
                        {
                            uiSprite.enabled = false;
                        }
                    }

                    if (uiSprite.name.Equals("MoneyIcon") && data.RequireCoin == 0)
                    {
                        uiSprite.enabled = false;
                    }
                }

                UILabel[] btnLabels = btn.gameObject.GetComponentsInChildren<UILabel>();
                foreach (var uiLabel in btnLabels)
                {
                    if (uiLabel.name.Equals("StarCount"))
                    {
                        uiLabel.text = data.RequireStar.ToString();
                    }
                    else if (uiLabel.name.Equals("GemCount"))
                    {
                        // A zero cost shows an empty label instead of "0"; the money count below
                        // does the same.
                        if (data.RequireGem != 0)
                        {
                            uiLabel.text = Extern.GetByTheThousands(data.RequireGem);
                        }
                        else
                        {
                            uiLabel.text = string.Empty;
                        }
                    }
                    else if (uiLabel.name.Equals("MoneyCount"))
                    {
                        if (data.RequireCoin != 0)
                        {
                            uiLabel.text = Extern.GetByTheThousands(data.RequireCoin);
                        }
                        else
                        {
                            uiLabel.text = string.Empty;
                        }
                    }
                }
            }
        }

        // Runs last, once btnOpen has been filled.
        SetButtonState();
    }

    private void ClickOpen(GameObject objOpen)
    {
        if (isWaitServerResponse)
        {
            return;
        }

        if (isOpenSuccess)
        {
            return;
        }

        // Each index picks its price, and the open type is the index + 1 (AREA_BUY_1..4).
        int openIndex = Convert.ToInt32(objOpen.name.Replace("OpenBtn_", string.Empty));

        openType = AreaBuyTypes.AREA_BUY_1;
        AreaBuyPrice data = null;

        switch (openIndex)
        {
            case 0:
                data = m_AreaInfo.Open1;
                openType = AreaBuyTypes.AREA_BUY_1;
                break;
            case 1:
                data = m_AreaInfo.Open2;
                openType = AreaBuyTypes.AREA_BUY_2;
                break;
            case 2:
                data = m_AreaInfo.Open3;
                openType = AreaBuyTypes.AREA_BUY_3;
                break;
            case 3:
                data = m_AreaInfo.Open4;
                openType = AreaBuyTypes.AREA_BUY_4;
                break;
        }

        curAreaBuyPrice = data;

        // Balances are checked on the client before asking, gems first. Only one shortage message
        // is shown, and no request is sent.
        if (ModelManager.Instance.GetUserData().Gem < data.RequireGem)
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
            Sound.Play(SND.LACK_SND, false);
            return;
        }
        if (ModelManager.Instance.GetUserData().Coin < data.RequireCoin)
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
            Sound.Play(SND.LACK_SND, false);
            return;
        }

        int idx = GameExtern.Instance.GetThemaIndex(m_NowArea);
        // The confirmation text has the "index.name" of the new area put into the
        // OPEN_THEMA_QUESTION message.
        string msg = string.Format(Extern.GetMsg("OPEN_THEMA_QUESTION"), idx + "." + Extern.GetMsg("THEMA_NAME_" + m_NowArea.ToString()));

        // ConfirmOK runs only if the player confirms; cancelling leaves the popup open with
        // nothing sent.
        GameExtern.ConfirmBox(msg, new PopupCallBackFunc(ConfirmOK), null);
    }

    void ConfirmOK()
    {
        SendAreaBuyPacket(m_NowArea.ToString(), (int)openType);
        Sound.Play(SND.SELECT_BT_SND, false);
    }

    /// <summary>
    /// 열기
    /// </summary>
    private void SendAreaBuyPacket(string area_id, int open_type)
    {
        // Set before the request goes out; RecvAreaBuyPacket clears it whatever the outcome.
        isWaitServerResponse = true;

        ModelManager objMManager = ModelManager.Instance;

        Request req = (new GameObject("Request")).AddComponent<Request>();
        req.JsonInsertString(objMManager.GetSessionKey(), "session_key");
        req.JsonInsertString(area_id, "area_id");
        req.JsonInsertInt(open_type, "open_type");
        // The response returns to RecvAreaBuyPacket with the parsed JSON and an error code.
        req.DoneFun = RecvAreaBuyPacket;
        req.m_nCmd = Cmds.AREA_BUY;
        VirtualServer.Instance.PushPacket(req);
    }

    /// <summary>
    ///  열기 받기.
    /// </summary>
    private void RecvAreaBuyPacket(SimpleJSON.JSONNode response, Errors error)
    {
        isWaitServerResponse = false;

        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // The area comes from the server's answer, not from m_NowArea. Enum.Parse
                    // throws if the value is not an AreaItems name.
                    AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), response["area"]["area"].Value);

                    WorldObjectManager.Instance.AreaBuy(area);

                    UserMoneyUI.Instance.UpdateUserMoney(true);

                    DefaultToast.Instance.Init(Extern.GetMsg("OPEN_NEW_STORE"), 2f, 0, 0);

                    // OpenAnimation schedules ClickClose for when the opening animation ends, so
                    // on success the popup closes on its own.
                    OpenAnimation();
                    isOpenSuccess = true;

                    int addGem = response["user"]["add_gem"].AsInt;
                    int addCoin = response["user"]["add_coin"].AsInt;

                    // A negative add_gem or add_coin means currency was spent. The amount is
                    // logged as a positive number, so -300 is logged as 300.
                    if (addGem < 0)
                    {
                        GameAnalyticsManager.Instance.GAMoenyUseLog("unlock new theme", "UnlockTheme", "Gems", Math.Abs(addGem));
                    }

                    if (addCoin < 0)
                    {
                        GameAnalyticsManager.Instance.GAMoenyUseLog("unlock new theme", "UnlockTheme", "Conys", Math.Abs(addCoin));
                    }

                    // Star count of the theme before m_NowArea, taken after the purchase, for the
                    // "Thema Open" event.
                    var previousAreaID = GameExtern.Instance.GetPreviousThemaID(m_NowArea);

                    var prearea_star = ModelManager.Instance.GetStageModel().GetAreaStars(previousAreaID);

                    logParams.Clear();
                    logParams.Add("Open Thema", GameExtern.Instance.GetThemaName(m_NowArea));
                    logParams.Add("Open Type", (int)openType);
                    logParams.Add("Previous Thema Star", prearea_star);
                    logParams.Add("Current Gem", ModelManager.Instance.GetUserData().Gem);
                    logParams.Add("Current Coin", ModelManager.Instance.GetUserData().Coin);

                    GameLog.Instance.LogEvent("Thema Open", logParams);

                    // A new dictionary for every event. Only UseCoin, UseGem, Content and ETC
                    // vary; all other keys are fixed values.
                    Dictionary<string, object> dicEvent = new Dictionary<string, object>();

                    dicEvent.Clear();
                    dicEvent.Add("LogNo",							"30108");
                    dicEvent.Add("UseCoin",							curAreaBuyPrice.RequireCoin);
                    dicEvent.Add("GainCoin",						0);
                    dicEvent.Add("GainpCoin",						0);	
                    dicEvent.Add("UseGem",							curAreaBuyPrice.RequireGem);	
                    dicEvent.Add("GainGem",							0);	
                    dicEvent.Add("GainpGem",						0);	
                    dicEvent.Add("UseVitamin",						"0");
                    dicEvent.Add("GainVitamin",						0);
                    dicEvent.Add("GainpVitamin",					0);
                    dicEvent.Add("GainTiara",						0);	
                    dicEvent.Add("GainpTiara",						0);	
                    dicEvent.Add("UseTiara",						0);	
                    dicEvent.Add("GainTicket",						0);
                    dicEvent.Add("UseTicket",						0);
                    dicEvent.Add("BeforeHair",						string.Empty);	
                    dicEvent.Add("BeforeEye",						string.Empty);
                    dicEvent.Add("BeforeBody",						string.Empty);	
                    dicEvent.Add("BeforeShoulder",					string.Empty);	
                    dicEvent.Add("MailSender",						string.Empty);
                    dicEvent.Add("MailMessage",						string.Empty);
                    dicEvent.Add("Content",							KochavaManager.Instance.GetContentName(m_NowArea));	
                    dicEvent.Add("Product_ID",						string.Empty);
                    dicEvent.Add("Result",							0);	//성공	

                    // ETC is "free" when the option cost neither coin nor gem; otherwise it holds
                    // the star requirement as text, e.g. "30".
                    if (curAreaBuyPrice.RequireCoin == 0 && curAreaBuyPrice.RequireGem == 0)
                    {
                        dicEvent.Add("ETC", "free");
                    }
                    else
                    {
                        dicEvent.Add("ETC", curAreaBuyPrice.RequireStar.ToString());
                    }

                    KochavaManager.Instance.SendEvent("Stage Open", dicEvent);
                }
				
                break;
            // A shortage reported by the server shows its message and closes the popup. Any other
            // error closes it without a message.
            case Errors.NOT_ENOUGHT_COIN:
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
                Sound.Play(SND.LACK_SND, false);
                ClickClose();
                break;
            case Errors.NOT_ENOUGHT_GEM:
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
                Sound.Play(SND.LACK_SND, false);
                ClickClose();
                break;
            default:
                ClickClose();
                break;
        }
    }

    /// <summary>
    /// Always true, so only the star count decides which button SetButtonState enables.
    /// </summary>
    private bool IsLastStageClear()
    {
        return true;
    }

    private void SetButtonState()
    {
        UIButtonScale uiButtonScale;

        int i;

        // Buttons 3, 2 and 1 start disabled, both the click and the scale effect. Button 0 keeps
        // its prefab state.
        for (i = btnOpen.Length - 1; i >= 1; i--)
        {
            btnOpen[i].enabled = false;
            uiButtonScale = btnOpen[i].gameObject.GetComponent<UIButtonScale>();
            uiButtonScale.enabled = false;
        }

        // Scans from button 3 down to 1 and enables only the first whose RequireStar is met. The
        // loop exits with i at that index, or at 0 if none qualified.
        for (i = btnOpen.Length - 1; i >= 1; i--)
        {
            AreaBuyPrice data = null;

            switch (i)
            {
                case 0:
                    data = m_AreaInfo.Open1;
                    break;
                case 1:
                    data = m_AreaInfo.Open2;
                    break;
                case 2:
                    data = m_AreaInfo.Open3;
                    break;
                case 3:
                    data = m_AreaInfo.Open4;
                    break;
            }


            if (previousAreaStar >= data.RequireStar && IsLastStageClear())
            {
                UISprite uiSprite = btnOpen[i].GetComponent<UISprite>();
                uiSprite.spriteName = "btn02";
                uiSprite.alpha = 1f;

                btnOpen[i].enabled = true;
                uiButtonScale = btnOpen[i].gameObject.GetComponent<UIButtonScale>();
                uiButtonScale.enabled = true;

                break;
            }
        }

        // Example with requirements 10/20/30 for buttons 1/2/3. At 35 stars, button 3 is enabled,
        // i stays 3, and button 0 is greyed ("btn05", alpha 0.7) and disabled. At 25 stars, button
        // 2 is enabled and button 0 is untouched. At 5 stars, nothing is enabled and i = 0.
        if (i == btnOpen.Length - 1)
        {
            UISprite uiSprite = btnOpen[0].GetComponent<UISprite>();
            uiSprite.spriteName = "btn05";
            uiSprite.alpha = 0.7f;

            btnOpen[0].enabled = false;
            uiButtonScale = btnOpen[0].gameObject.GetComponent<UIButtonScale>();
            uiButtonScale.enabled = false;
        }
    }

    private void CreateBuilding()
    {
        // The shop prefab is loaded from "World/Shop_" plus the area name.
        GameObject obj_prefab = Resources.Load("World/Shop_" + m_NowArea.ToString()) as GameObject;
        objShop = Instantiate(obj_prefab) as GameObject;
        objShop.transform.parent = _UIWidgetBg.gameObject.transform;
        objShop.gameObject.layer = _UIWidgetBg.gameObject.layer;

        switch (m_NowArea)
        {
            case AreaItems.A_0003:
                objShop.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                break;
            case AreaItems.A_0015:
            case AreaItems.A_0016:
            case AreaItems.A_0018:
                objShop.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                break;
            default:
                objShop.transform.localScale = new Vector3(1, 1, 1);
                break;
        }

        buildingAni = objShop.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        buildingAni.gameObject.layer = objPrefab.layer;
        // Sorting order is panel + 1, so the shop's skeleton draws above the popup.
        buildingAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;
        buildingAni.skeleton.SetToSetupPose();
        // Loops the locked pose until OpenAnimation replaces it with "1_open".
        buildingAni.state.SetAnimation(0, "0_lock", true);

        // The shop is parked at 100000 on each axis until SetShopPosition, invoked 0.05 s later,
        // sets its real position.
        objShop.transform.localPosition = new Vector3(100000, 100000, 100000);

        Invoke("SetShopPosition", 0.05f);
    }

    private void SetShopPosition()
    {
        // The offsets are per area. An area with no case here keeps the parked position.
        switch (m_NowArea)
        {
            case AreaItems.A_0001:
                objShop.transform.localPosition = new Vector3(0, 100, 0);
                break;
            case AreaItems.A_0002:
                objShop.transform.localPosition = new Vector3(0, 80, 0);
                break;
            case AreaItems.A_0003:
                objShop.transform.localPosition = new Vector3(0, 100, 0);
                break;
            case AreaItems.A_0004:
                objShop.transform.localPosition = new Vector3(0, 50, 0);
                break;
            case AreaItems.A_0005:
                objShop.transform.localPosition = new Vector3(0, 50, 0);
                break;
            case AreaItems.A_0006:
                objShop.transform.localPosition = new Vector3(0, 30, 0);
                break;
            case AreaItems.A_0007:
                objShop.transform.localPosition = new Vector3(0, -60, 0);
                break;
            case AreaItems.A_0008:
                objShop.transform.localPosition = new Vector3(0, -60, 0);
                break;
            case AreaItems.A_0009:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0010:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0011:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0012:
                objShop.transform.localPosition = new Vector3(0, 10, 0);
                break;
            case AreaItems.A_0013:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0014:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0015:
            case AreaItems.A_0016:
            case AreaItems.A_0017:
                objShop.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case AreaItems.A_0018:
                objShop.transform.localPosition = new Vector3(0, 20, 0);
                break;
        }
    }

    private void OpenAnimation()
    {
        if (buildingAni != null)
        {
            isOpenThema = true;

            buildingAni.skeleton.SetToSetupPose();
            // "1_open" plays once. ClickClose is invoked after the animation's duration, read from
            // the skeleton data, so the close follows the end of the animation.
            buildingAni.state.SetAnimation(0, "1_open", false);

            Spine.Animation animation = buildingAni.skeleton.Data.FindAnimation("1_open");

            float time = animation.duration;

            Invoke("ClickClose", (float)time);

            Sound.Play( SND.RESTAURANT_SND, false );
        }
    }

    void ClickClose()
    {
        // Cancels any pending Invoke on this component, such as the scheduled ClickClose or
        // SetShopPosition, so a manual close is not followed by a second one.
        CancelInvoke();

        PopupUIManager.Instance.RemoveObject(gameObject);

        // The close animation ends in Release.
        PopupUIManager.Instance.StartCloseShow_GrowEdge(_UIWidgetBg.gameObject, gameObject, "Release");
    }

    void Release()
    {
        // The stage starts only after a successful opening animation, and before this popup's
        // objects are destroyed.
        if (isOpenThema)
        {
            WorldManager.Instance.StartStage(m_NowArea);
        }
        Destroy(objShop);
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
}

// Sent to the server as "open_type": the area's price Open1..Open4.
public enum AreaBuyTypes
{
	/// <summary>
	/// Values start at 1, so button index N is sent as N + 1.
	/// </summary>
	AREA_BUY_1 = 1,
	AREA_BUY_2 = 2,
	AREA_BUY_3 = 3,
	AREA_BUY_4 = 4
}
