/*
 * Shows a popup where the user can watch up to five ads in a row, one slot at a time, for rewards.
 * Init reads the watched count from user data, registers the popup, builds the UI, and starts an
 * open animation that ends in EndOpen. A slot button calls ClickAds, which shows a loading overlay
 * and asks for a TV ad. After a watched ad, VideoShowComleted sends a TV_ADS request, and
 * RecvTvAdsPacket plays reward effects, refreshes the slots and closes the popup. Closing is
 * blocked until the open animation ends, while a server reply is pending, and while a Unity ad is
 * playing.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// 광고 보고 보상 팝업(언유저)
/// </summary>
public class DailyAdsPopup : MonoBehaviour
{
    /// <summary>
    /// Number of ad slots. It sizes the three per-slot arrays, and CreatePopup fills them from
    /// children named with an index suffix from 0 to 4.
    /// </summary>
    private const int MAX_DAILY_ADS = 5;

    private GameObject objPrefab;
    private UIWidget widgetBg;
    /// <summary>
    /// Set by EndOpen once the open animation finishes. ClickClose ignores clicks until then.
    /// </summary>
    private bool isOpenCompleted;
    private bool isWaitServerResponse;      //광고 시청 패킷 결과 기다리는 중.

    /// <summary>
    /// Also the index of the next slot to watch. For example, 2 means slots 0 and 1 are done and
    /// slot 2 is active.
    /// </summary>
    private int iWatchingCompleted;         //시청 완료 횟수. 
    private UISprite[] sprIcon = new UISprite[MAX_DAILY_ADS];
    private UISprite[] sprBright = new UISprite[MAX_DAILY_ADS];
    private UIButton[] btnWatching = new UIButton[MAX_DAILY_ADS];

    public static DailyAdsPopup Instance
    {
        // Returns the cached instance, or one already in the scene, or else creates a new
        // GameObject that carries the component.
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(DailyAdsPopup)) as DailyAdsPopup;
                if (!_instance)
                {
                    var obj = new GameObject("DailyAdsPopup");
                    _instance = obj.AddComponent(typeof(DailyAdsPopup)) as DailyAdsPopup;
                }
            }

            return _instance;
        }
    }

    private static DailyAdsPopup _instance = null;

    /// <summary>
    /// Checks the static field directly, so it never creates an instance, unlike Instance.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
            return false;

        return true;
    }

    void OnDestroy()
    {
        // Clearing the static reference makes the next Instance access find or create a new popup
        // instead of returning a destroyed one.
        _instance = null;
        objPrefab = null;
    }

    public void Init()
    {
        isOpenCompleted = false;
        isWaitServerResponse = false;

        // Must be read before CreatePopup, because CreatePopup ends with SetButtonState, which
        // lays out the slots from this count.
        iWatchingCompleted = ModelManager.Instance.GetUserData().GetTvCount;


        PopupUIManager.Instance.AddPopup(gameObject);
        CreatePopup();

        var widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (var widget in widgets)
        {
            if (widget.name.Equals("Back") == true)
            {
                widgetBg = widget;
                // Plays the grow-open animation on the "Back" widget and names EndOpen as the
                // method to call on this object when it finishes.
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
                break;
            }
        }
    }

    private void EndOpen()
    {
        isOpenCompleted = true; 
    }

    private void CreatePopup()
    {
        // Loads the prefab from Resources, then parents it under the scene's "UI Root" and resets
        // its scale to 1.
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/DailyAdsPopup")) as GameObject;
        var obj = GameObject.Find("UI Root");
        objPrefab.transform.parent = obj.transform;
        objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        var labels = objPrefab.GetComponentsInChildren<UILabel>();
        foreach(var label in labels)
        {
            if(label.name.Equals("VitaminExplain") == true)
            {
                label.trueTypeFont = Config.Instance.FONT;
                // Fills the explanation text's format placeholder with the MaxEnergy setting
                // value.
                label.text = string.Format(Extern.GetMsg("ENERGY_SHOP_EXPLANATION"), JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy));
            }
        }

		var icons = objPrefab.GetComponentsInChildren<UISprite>();
        foreach(var icon in icons)
        {
            // Slot index comes from the name suffix: "Bright_3" goes to index 3. A suffix that is
            // not a number makes Convert.ToInt32 throw, and one outside 0 to 4 is out of the
            // array's range.
            if(icon.name.Contains("Bright_") == true)
            {
                var charNumber = Convert.ToInt32(icon.name.Replace("Bright_", string.Empty));
                sprBright[charNumber] = icon;
            }
            else if(icon.name.Contains("Icon_") == true)
            {
                var charNumber = Convert.ToInt32(icon.name.Replace("Icon_", string.Empty));
                sprIcon[charNumber] = icon;                
            }
        }

        var buttons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (var button in buttons)
        {
            if (button.name.Equals("CloseBtn") == true)
            {
                button.onClick.Add(new EventDelegate(ClickClose));
            }
            else if (button.name.Contains("Btn_") == true)
            {
                // Same suffix scheme as the icons: "Btn_0" to "Btn_4" fill btnWatching by index.
                var charNumber = Convert.ToInt32(button.name.Replace("Btn_", string.Empty));
                button.normalSprite = "ad_btn_1_ko";                
                btnWatching[charNumber] = button;

                // The delegate is bound by method name, and the clicked button's own GameObject is
                // stored as its single parameter, so ClickAds receives the button that was
                // pressed.
                var workDele = new EventDelegate(this, "ClickAds");
                workDele.parameters[0] = new EventDelegate.Parameter();
                workDele.parameters[0].obj = button.gameObject;
                workDele.parameters[0].expectedType = typeof(GameObject);
                EventDelegate.Add(button.onClick, workDele);
            }
        }

        SetButtonState();
    }

    /// <summary>
    /// 버튼 상태 변경
    /// </summary>
    private void SetButtonState()
    {
        // SetButtonState expects all five slots in each array to have been found in CreatePopup.
        // If the count is 5 or more, no index matches it, so no highlight shows and every button
        // stays disabled.
        for (int i = 0; i < MAX_DAILY_ADS; i++)
        {
            // Only the next slot to watch gets the highlight, enlarged to 1.2.
            if (i == iWatchingCompleted)
            {
                sprBright[i].gameObject.SetActive(true);
                sprBright[i].gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                sprBright[i].gameObject.SetActive(false);
            }
        }

        //버튼 텍스트
        for (int i = 0; i < MAX_DAILY_ADS; i++)
        {
            // Watched slots use the "ad_btn_2_ko" sprite and are disabled. Turning off the
            // collider as well stops the slot from taking input.
            if (i < iWatchingCompleted)
            {
                btnWatching[i].normalSprite = "ad_btn_2_ko";
                btnWatching[i].enabled = false;
                btnWatching[i].GetComponent<Collider>().enabled = false;
            }
            else if (i == iWatchingCompleted)
            {
                btnWatching[i].enabled = true;
                btnWatching[i].GetComponent<Collider>().enabled = true;
            }
            else
            {
                btnWatching[i].enabled = false;
                btnWatching[i].GetComponent<Collider>().enabled = false;
            }
        }

        //버튼 위의 아이콘
        for (int i = 0; i < MAX_DAILY_ADS; i++)
        {
            if (i < iWatchingCompleted)
            {
                // Sprite names use 1-based slot numbers. A suffix of _1 marks a watched slot and
                // _0 an unwatched one; for example, slot index 2 becomes "ad_3_1" once watched.
                sprIcon[i].spriteName = "ad_" + (i+1) + "_1";
                sprIcon[i].color = new Color(1f, 1f, 1f, 1f);
                sprIcon[i].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else if (i == iWatchingCompleted)
            {
                sprIcon[i].spriteName = "ad_" + (i + 1) + "_0";
                sprIcon[i].color = new Color(1f, 1f, 1f, 1f);
                sprIcon[i].gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                sprIcon[i].spriteName = "ad_" + (i + 1) + "_0";
                // Slots later than the next one are shown at half alpha and normal scale.
                sprIcon[i].color = new Color(1f, 1f, 1f, 0.5f);
                sprIcon[i].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

    }

    // 광고 버튼 누르면 광고 시청 하도록.
    private void ClickAds(GameObject Obj)
    {
        var charNumber = Convert.ToInt32(Obj.name.Replace("Btn_", string.Empty));
        // Shows the loading overlay before requesting the ad. VideoShowComleted and VideoLoadFail
        // are the methods that remove it again.
        Network.Instance.Loading();

        TnkAdsManager.Instance.Load(ADS_KIND.TV);
    }

    //광고 시청 직후에 불림.
    public void VideoShowComleted()
    {
        // Removes the loading overlay, then asks the server for the reward. Closing stays blocked
        // until the reply arrives.
        Network.Instance.DeleteLoading();
        SendTvAdsPacket();
    }

    //광고 띄우기에 실패함.
    public void VideoLoadFail()
    {
        // Clears the pending flag so the popup can close, and shows a two-second toast saying no
        // ad is available.
        isWaitServerResponse = false;
        Network.Instance.DeleteLoading();
        DefaultToast.Instance.Init("준비된 광고가 없습니다.\n다음에 시도해 주세요.", 2f);
    }

    /// <summary>
    /// 닫기 버튼 클릭.
    /// </summary>
    private void ClickClose()
    {
        if (isOpenCompleted == false)
            return;

        if (isWaitServerResponse == true)
            return;

        // A Unity ad is checked only if its manager already exists, so this check never creates
        // the manager.
        if (UnityAdsManager.IsCreatedInstance() == true)
            if (UnityAdsManager.Instance.IsPlay() == true)
                return;

        PopupUIManager.Instance.RemoveObject(gameObject);
        // Removes the popup from the manager first, then plays the close animation, which calls
        // Release when it finishes.
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
        Sound.Play(SND.SELECT_BT_SND, false);
    }

    private void Release()
    {
        Destroy(objPrefab);
        Destroy(gameObject);
    }

    /// <summary>
    /// 2. 광고 시청 보상 요청하기.
    /// </summary>
    private void SendTvAdsPacket()
    {
        // Blocks closing until the server replies; RecvTvAdsPacket clears it on success or on
        // any error.
        isWaitServerResponse = true;

        // The request lives on its own new GameObject. The reply is delivered to RecvTvAdsPacket
        // through DoneFun.
        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        req.DoneFun = RecvTvAdsPacket;
        req.m_nCmd = Cmds.TV_ADS;
        VirtualServer.Instance.PushPacket(req);
    }
    private void RecvTvAdsPacket(JSONNode node, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    var iTiara = 0;
                    var iVitamin = 0;

                    // iWatchingCompleted still holds the count from before the refresh below, so
                    // the reward effects appear 70 units above the icon of the slot just watched.
                    if (sprIcon[iWatchingCompleted] != null)
                    {
                        var vShowPos = sprIcon[iWatchingCompleted].transform.localPosition;
                        vShowPos.y += 70.0f;

                        iTiara = node["user"]["add_tiara"].AsInt;
                        iVitamin = node["user"]["add_energy"].AsInt;

                        if (iTiara > 0)
                        {
                            GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Tiara, iTiara, vShowPos);
                        }

                        if (iVitamin > 0)
                        {
                            GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Energy, iVitamin, vShowPos);
                        }
                    }

                    // The count is read again from user data rather than incremented here, and the
                    // buttons are redrawn from that value.
                    iWatchingCompleted = ModelManager.Instance.GetUserData().GetTvCount;
                    SetButtonState();
                    UserMoneyUI.Instance.UpdateUserMoney(true);

                    isWaitServerResponse = false;

                    // Closes the popup automatically after 1.2 seconds. The pending flag is
                    // already cleared, so ClickClose's guard lets it through.
                    Invoke("ClickClose", 1.2f);

                    {
                        Dictionary<string, object> logList = new Dictionary<string, object>();

                        logList.Clear();
                        // Logs the refreshed watched count.
                        logList.Add("Count", iWatchingCompleted);
                        GameLog.Instance.LogEvent("Daily Ads", logList);
                    }

                    {
                        Dictionary<string, object> logList = new Dictionary<string, object>();
                        logList.Clear();
                        logList.Add("LogNo", "30112");
                        logList.Add("UseCoin", 0);
                        logList.Add("GainCoin", 0);
                        logList.Add("GainpCoin", 0);
                        logList.Add("UseGem", 0);
                        logList.Add("GainGem", 0);
                        logList.Add("GainpGem", 0);
                        logList.Add("UseVitamin", "0");
                        logList.Add("GainVitamin", iVitamin);
                        logList.Add("GainpVitamin", 0);
                        logList.Add("GainTiara", iTiara);
                        logList.Add("GainpTiara", 0);
                        logList.Add("UseTiara", 0);
                        logList.Add("GainTicket", 0);
                        logList.Add("UseTicket", 0);
                        logList.Add("BeforeHair", string.Empty);
                        logList.Add("BeforeEye", string.Empty);
                        logList.Add("BeforeBody", string.Empty);
                        logList.Add("BeforeShoulder", string.Empty);
                        logList.Add("MailSender", string.Empty);
                        logList.Add("MailMessage", string.Empty);
                        // Content is "Daily Ads," followed by the refreshed watched count.
                        logList.Add("Content", "Daily Ads," + iWatchingCompleted);
                        logList.Add("Product_ID", string.Empty);
                        logList.Add("Result", 0);
                        logList.Add("ETC", string.Empty);
                        KochavaManager.Instance.SendEvent("Receive Rewards", logList);
                    }
                }
                break;

            // A watch-limit error and any other error only clear the pending flag: no reward is
            // shown and the popup stays open.
            case Errors.WATCH_TV_LIMIT:
                isWaitServerResponse = false;
                break;

            default:
                isWaitServerResponse = false;
                break;
        }
    }

}
