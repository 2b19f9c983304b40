/*
 * Shows the level-up popup for the current area, whose grade comes from the sales group matched by
 * the area's star count. In the first world the popup opens at once. In the second world a
 * level-up request goes to the server first, and the popup opens only on a successful reply, which
 * supplies the stamps already earned and the newly earned grades. When the open animation
 * finishes, EndStartEffect starts the star animation and a chain: each queued grade gets a stamp
 * whose scale tween calls CreateRewardEffect, which spawns a gem effect and pops the next grade,
 * until the queue empties and the close button appears. Closing waits for the open animation to
 * finish, then the close animation calls Release.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using JsonFx;

using Spine;
using Spine.Unity;

public class LevelUpPopup : MonoBehaviour {

    static LevelUpPopup _instance = null;
    /// <summary>
    /// Reuses the cached instance, else looks for one in the scene, else creates a new GameObject
    /// carrying the component; OnDestroy clears the cache so the next access looks again.
    /// </summary>
    public static LevelUpPopup Instance
    {
       get
       {
           if (!_instance)
           {
               _instance = FindObjectOfType(typeof(LevelUpPopup)) as LevelUpPopup;
               if (!_instance)
               {
                   GameObject container = new GameObject("LevelUpPopup");
                   _instance = container.AddComponent(typeof(LevelUpPopup)) as LevelUpPopup;
               }
           }
           return _instance;
       }
    }

    /// <summary>
    /// Grades run 1 to 5, and each per-grade array is indexed by grade minus one, so grade 3 uses
    /// index 2.
    /// </summary>
    private const int MIN_GRADE = 1;
    private const int MAX_GRADE = 5;

    /// <summary>
    /// Filled in CreatePopup from child sprites named "Star_N", where N is used directly as the
    /// index, so the names must run from 0 to 4.
    /// </summary>
    private UISprite[] sprStar = new UISprite[MAX_GRADE];
    private UILabel[] labelStarMoney = new UILabel[MAX_GRADE];
    private UILabel[] labelStarGrade = new UILabel[MAX_GRADE];

    private UISprite[] sprStamp = new UISprite[MAX_GRADE];

    GameObject objPrefab = null;
    UILabel labelExplain = null;
    UIPanel _UIPanel = null;
    UIWidget widgetBg = null;
    GameObject objShop = null;
    GameObject objStar = null;
    AreaAutoSales salesInfo;
    int curGrade = 0;
    /// <summary>
    /// Grade whose stamp is currently animating; CreateRewardEffect reads it to pick the reward and
    /// the star position.
    /// </summary>
    int newStampGrade = 0;
    /// <summary>
    /// True from Show until EndStartEffect; ClickClose ignores clicks while it is set.
    /// </summary>
    bool isOpenShowing = false;
    bool isInfo = false;
    /// <summary>
    /// Count of stamps already earned, taken from the server reply; it stays 0 in the first world,
    /// so no stamps are pre-placed there.
    /// </summary>
    int oldStamp = 0;
    /// <summary>
    /// Grades still to be stamped, consumed front first by NewStampEffect.
    /// </summary>
    List<int> newStampList = new List<int>();
    UIButton btnClose = null;
    GameObject objStempCell = null;
    /// <summary>
    /// Backdrop shown while the second-world request is pending; the response handler destroys it
    /// whether the call failed or not.
    /// </summary>
    GameObject objTransBg = null;

    void OnDestroy() {

        _instance = null;
        objPrefab = null;
        objShop = null;
        objStar = null;
    }

    /****************************
     * 초기부분
     ****************************/
    public void Init(bool IsInfo = false)
    {
        // Info mode shows the star count and the looping wait animation, and skips the sound, the
        // analytics event, the achievement and the quest check.
        isInfo = IsInfo;
        int cnt = ModelManager.Instance.GetStageModel().GetAreaStars(GameExtern.Instance.AreaItem);

        // The sales group is chosen by the area's star count; no match leaves the grade at 0.
        salesInfo = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroup(cnt);
        GameExtern.Instance.SetThemeStar(GameExtern.Instance.AreaItem, cnt);

        if (salesInfo != null) {
            curGrade = salesInfo.Grade;
        }
        else {
            curGrade = 0;
        }


        // Any world other than these two opens nothing.
        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
        {
            Show(curGrade);
        }
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
			objTransBg = Instantiate(Resources.Load("Over100/StageUI/LevelUpPopupBack")) as GameObject;
			GameObject objRoot = GameObject.Find("UI Root");
			objTransBg.transform.parent = objRoot.transform;
			objTransBg.transform.localScale = new Vector3(1f, 1f, 1f);

            // Show is deferred until RecvRestaurantLevelUp gets a successful reply.
            SendRestaurantLevelUp(curGrade);
        }
    }

    void Show(int curGrade)
    {

        if (!isInfo)
        {
            Sound.Play(SND.REST_LEVELUP_SND);
        }

        // Loaded before CreatePopup, because CreatePopup places the old stamps by instantiating
        // this prefab.
        objStempCell = Resources.Load("Over100/WorldUI/StempCell") as GameObject;

        isOpenShowing = true;
        PopupUIManager.Instance.AddPopup(gameObject);

        CreatePopup();
        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		
        // The widget named Bg must exist, since CreateBuilding, CreateStar and ClickClose all
        // parent to it or animate it; its open effect calls EndStartEffect on this object when it
        // finishes.
        foreach (UIWidget wbg in widgets)
        {
            if (wbg.name.Equals("Bg"))
            {
                widgetBg = wbg;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndStartEffect");
                break;
            }
        }

        CreateBuilding();

        if (!isInfo)
        {
            // The analytics event is sent only outside info mode and in normal mode.
            if (GameExtern.Instance.IsNormalMode)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                args.Add("Current Thema", GameExtern.Instance.GetAreaString());
                args.Add("Current Stage", GameExtern.Instance.NormalStage);
                args.Add("Current Level", curGrade);
                GameLog.Instance.LogEvent("Level Up Popup", args);
            }
        }
    }

    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/StageUI/LevelUpPopup")) as GameObject;

        GameObject objRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = objRoot.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        // The popup hangs under "UI Root" and sits 110 units below center.
        objPrefab.transform.localPosition = new Vector3(0f, -110f, 0f);
        _UIPanel = objPrefab.GetComponent<UIPanel>();


        UISprite[] sprs = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite spr in sprs)
        {
            if (spr.name.Contains("Star_"))
            {
                // The star index is the number left after removing "Star_"; each star's child
                // Money and Grade labels are stored at the same index.
                int index = System.Convert.ToInt32(spr.name.Replace("Star_", string.Empty));
                sprStar[index] = spr;

                UILabel[] labels = spr.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel lab in labels)
                {
                    if (lab.name.Equals("Money"))
                    {
                        labelStarMoney[index] = lab;
                    }
                    else if (lab.name.Equals("Grade"))
                    {
                        labelStarGrade[index] = lab;
                    }
                }
            }
        }

        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btns)
        {
            if (btn.name.Equals("CloseBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickClose));

                btnClose = btn;
                // Hidden until NewStampEffect finds the queue empty; with nothing queued, that
                // happens as soon as the open effect ends.
                btnClose.gameObject.SetActive(false);
            }
        }

        UILabel[] labs = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel lab in labs)
        {
            if (lab.name.Equals("Explain"))
            {
                labelExplain = lab;
                // Change font
                labelExplain.trueTypeFont = Config.Instance.FONT;
            }
            else if (lab.name.Equals("StarCount"))
            {
                if (isInfo)
                {
                    int curStar = ModelManager.Instance.GetStageModel().GetAreaStars(GameExtern.Instance.AreaItem);
                    // Every normal stage allows 3 stars, so an area with 10 stages shows, for
                    // example, "12/30".
                    int totalStar = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem) * 3;
                    lab.text = string.Format("{0}/{1}", curStar, totalStar);
                }
                else
                {
                    lab.gameObject.SetActive(false);
                }
            }
        }

        if (!isInfo)
        {
            // The theme index is wrapped in NGUI color tags and placed before the theme name; the
            // message also takes the current grade.
            string strIndex = string.Format("[fc519d]{0}.[-]", GameExtern.Instance.GetThemaIndex(GameExtern.Instance.AreaItem));
            if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
            {
                labelExplain.text = string.Format(Extern.GetMsg("SHOP_LEVEL_UP"), strIndex + GameExtern.Instance.GetThemaName(GameExtern.Instance.AreaItem), curGrade);
            }
            else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
            {
                labelExplain.text = string.Format(Extern.GetMsg("SHOP_LEVEL_UP2"), strIndex + GameExtern.Instance.GetThemaName(GameExtern.Instance.AreaItem), curGrade);
            }
        }
        else
        {
            string strIndex = string.Format("[6f3726]{0}.[-]", GameExtern.Instance.GetThemaIndex(GameExtern.Instance.AreaItem));
            labelExplain.text = strIndex + string.Format(Extern.GetMsg("SHOP_STAR_INFO"), GameExtern.Instance.GetThemaName(GameExtern.Instance.AreaItem));
        }

        // Must run after the star sprites and labels above have been collected.
        SetLevelUpReward();


        // Already-earned stamps are placed on stars 0 to oldStamp-1 without animation.
        for (int i = 0; i < oldStamp; i ++)
        {
            CreateStamp(i, false);
        }
    }

    void CreateStamp(int Index, bool IsAni)
    {
        GameObject objCell = GameObject.Instantiate(objStempCell);
        // The stamp cell is centered on the star sprite for that index.
        objCell.transform.parent = sprStar[Index].transform;
        objCell.transform.localScale = new Vector3(1f, 1f, 1f);
        objCell.transform.localPosition = new Vector3(0f, 0f, 0f);

        sprStamp[Index] = objCell.GetComponent<UISprite>();
        sprStamp[Index].spriteName = "stemp_ko";

        if (IsAni)
        {
            StartStampEffect(Index);
        }
    }

    void StartStampEffect(int Index)
    {
        // Bounces the stamp from 2.5x down to normal size over 0.5 seconds; when it finishes, the
        // tween calls CreateRewardEffect on this object.
        TweenScale ts = sprStamp[Index].gameObject.AddComponent<TweenScale>();
        ts.from = new Vector3(2.5f, 2.5f, 1f);
        ts.to = new Vector3(1f, 1f, 1f);
        ts.duration = 0.5f;
        ts.method = UITweener.Method.BounceIn;
        ts.callWhenFinished = "CreateRewardEffect";
        ts.eventReceiver = gameObject;

        Sound.Play(SND.DAILY_CHECK_SND);
    }

    void CreateRewardEffect()
    {
        AreaAutoSales sales = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroupFromGarde(newStampGrade);
        // The gem amount comes from that grade's sales group, and the effect starts at that
        // grade's star, so grade 4 uses sprStar[3].
        GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Gem, sales.EarnMoney, sprStar[(newStampGrade - 1)].transform.localPosition);
        NewStampEffect();
    }

    void NewStampEffect()
    {
        // An empty queue ends the chain by showing the close button and refreshing the money
        // display.
        if (newStampList.Count <= 0)
        {
            btnClose.gameObject.SetActive(true);
            UserMoneyUI.Instance.UpdateUserMoney(true);
            return;
        }

        newStampGrade = newStampList[0];
        newStampList.RemoveAt(0);

        // Grade N is stamped on star index N-1, and its tween completion continues the chain.
        CreateStamp(newStampGrade -1, true);
    }

    /****************************
     * 팝업 밤엉 모션 완료후
     ****************************/
    void EndStartEffect()
    {
        // The open animation is done, so closing is allowed from here on.
        isOpenShowing = false;
        CreateStar();
        NewStampEffect();

        if (!isInfo)
        {
            // The achievement is reported only on reaching grade 1.
            if (curGrade == 1)
            {
                GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem);
            }
        }
    }

    /******************************
     * 별 생성
     ******************************/
    void CreateStar()
    {
        objStar = Instantiate(Resources.Load("Prefabs/WorldObject/LevelUpStar")) as GameObject;

        objStar.transform.parent = widgetBg.gameObject.transform;
        objStar.gameObject.layer = widgetBg.gameObject.layer;
        // Sorted one above the panel so it draws over the popup, and positioned 330 units above
        // the center of Bg.
        objStar.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;


        objStar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        objStar.transform.localPosition = new Vector3(0f, 330f, -10.0f);

        SkeletonAnimation skeletonAnimation = objStar.GetComponentInChildren<SkeletonAnimation>();
        skeletonAnimation.gameObject.layer = objPrefab.layer;
        // After each animation completes, EndMotion switches to the looping wait animation; for
        // grade 3, "3_start" plays once, then "3_wait" loops.
        skeletonAnimation.state.Complete += EndMotion;
        skeletonAnimation.skeleton.SetToSetupPose();
        if (isInfo)
        {
            skeletonAnimation.state.SetAnimation(0, curGrade + "_wait", true);
        }
        else
        {
            skeletonAnimation.state.SetAnimation(0, curGrade + "_start", false);
        }
    }

    void EndMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        SkeletonAnimation skeletonAnimation = objStar.GetComponentInChildren<SkeletonAnimation>();

        if (isInfo)
        {
            skeletonAnimation.state.SetAnimation(0, curGrade + "_wait", true);
        } 
        else
        {
            // Both modes end up on the same looping wait animation.
            skeletonAnimation.state.SetAnimation(0, curGrade + "_wait", true);
        }
    }

    void CreateBuilding()
    {
        // The building prefab is picked by area string, shown at half scale over the popup, and
        // loops the fixed "2_wait_0" animation.
        GameObject obj = Resources.Load("World/Shop_" + GameExtern.Instance.GetAreaString()) as GameObject;
        objShop = GameObject.Instantiate(obj);
        objShop.transform.parent = widgetBg.gameObject.transform;
        objShop.gameObject.layer = widgetBg.gameObject.layer;
        objShop.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;


        objShop.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        objShop.transform.localPosition = new Vector3(0f, 60f, 0f);

        SkeletonAnimation skeletonAnimation = objShop.GetComponentInChildren<SkeletonAnimation>();
        skeletonAnimation.gameObject.layer = objPrefab.layer;
        skeletonAnimation.skeleton.SetToSetupPose();
        skeletonAnimation.state.SetAnimation(0, "2_wait_0", true);
    }

    void SetLevelUpReward()
    {
        // Sets every grade from 1 to 5. For curGrade 2 in the first world, grades 1 and 2 get
        // "levelup_2" and grades 3 to 5 get "levelup_1"; other worlds use "levelup_5" and
        // "levelup_6".
        for (int i = MIN_GRADE; i <= MAX_GRADE; i++)
        {
            AreaAutoSales sales = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroupFromGarde(i);

            if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
            {
                if (i <= curGrade)
                {
                    sprStar[i - 1].spriteName = "levelup_2";
                }
                else
                {
                    sprStar[i - 1].spriteName = "levelup_1";
                }
            }
            else
            {
                if (i <= curGrade)
                {
                    sprStar[i - 1].spriteName = "levelup_5";
                }
                else
                {
                    sprStar[i - 1].spriteName = "levelup_6";
                }
            }

            // Each star shows the reward and the stars required for its grade, formatted by
            // Extern.GetByTheThousands.
            labelStarMoney[i - 1].text = Extern.GetByTheThousands(sales.EarnMoney);
            labelStarGrade[i - 1].text = Extern.GetByTheThousands(sales.RequireStar);
        }
    }

    void ClickClose()
    {

        if (isOpenShowing)
            return;

        if (!isInfo)
            CircleManager.Instance.CheckShareAndQuestPopup();

        // The popup is unregistered, then the close animation calls Release when it ends.
        PopupUIManager.Instance.RemoveObject(gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
    }

    void Release()
    {
        // Destroys the building, the star animation, the popup prefab, and this object itself.
        Destroy(objShop);
        Destroy(objStar);
        Destroy(objPrefab);
        Destroy(gameObject);
    }

    void SendRestaurantLevelUp(int lv)
    {
        GameObject obj = new GameObject("Request");
        // The request carries the session key, area id and level; its reply goes to
        // RecvRestaurantLevelUp through DoneFun.
        Request req = obj.AddComponent<Request>();

        req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        req.JsonInsertString(GameExtern.Instance.GetAreaString(), "area_id");
        req.JsonInsertInt(lv, "level");
        req.DoneFun = RecvRestaurantLevelUp;
        req.m_nCmd = Cmds.RESTAURANT_LEVELUP;
        VirtualServer.Instance.PushPacket(req);
    }

    void RecvRestaurantLevelUp(JSONNode response, Errors error)
    {
        // The backdrop is removed before the error check, so a failed request leaves neither the
        // backdrop nor a popup.
        Destroy(objTransBg);

        if (error != Errors.E_SUCCESS)
        {
            return;
        }

        JSONArray oldArray = response["user"]["restaurant_level"]["old_level"] as JSONArray;
        // The last entry of old_level becomes the number of stamps already earned.
        oldStamp = oldArray[oldArray.Count - 1].AsInt;

        JSONArray newArray = response["user"]["restaurant_level"]["new_level"] as JSONArray;
        // Each new_level entry is queued in reply order for the stamp chain.
        for (int i = 0; i < newArray.Count; i ++)
        {
            newStampList.Add(newArray[i].AsInt);
        }

        Show(curGrade);
    }
}
