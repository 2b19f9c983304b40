/*
 * Runs a two-tab popup: tab 0 lists operator mail from OperaterMailManager and tab 1 lists local
 * messages from the mail manager. Init loads the messages, builds the prefab and starts the open
 * animation; EndOpen then builds one list cell per frame for the current tab. Receiving one mail
 * or all eligible mail sends a request through VirtualServer, and the response handler queues
 * rewards in _RewardList. The rewards then play one at a time on a self-rescheduling Invoke chain,
 * and the affected cells are destroyed after that. isOpenCompleted blocks clicks until the open
 * animation ends, and isWaitServerResponse blocks new receives and closing while a request or its
 * effects are pending.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Diagnostics;
using SimpleJSON;
using Debug = UnityEngine.Debug;

/// <summary>
/// One scene-wide instance, reached through Instance; the visible UI lives in a separate prefab
/// instance (objPrefab) that Release destroys together with this object.
/// </summary>
public class MailPopup : MonoBehaviour
{
    /// <summary>
    /// Singleton backing field; OnDestroy sets it back to null so the next Instance call finds or
    /// creates a fresh component.
    /// </summary>
    private static MailPopup _instance = null;

    UIButton btnMessageTap;
    UIButton btnMailTap;
    UIButton btnAllReceive;
    UISprite sprMailTitle;
    UISprite sprMessageTitle;
    UISprite sprNoMessageIcon;
    UISprite sprNoMessageText;

    //스크롤 뷰
    UIScrollBar _UIScrollBar = null;
    UIPanel _ScrollViewUIPanel = null;
    UIScrollView _UIScrollView = null;
    GameObject objPrefab = null;

    /// <summary>
    /// Index 0 holds the grid named "MailGrid" and index 1 the grid named "MessageGrid", matching
    /// the values of iCurTapKind so every method can index by the current tab.
    /// </summary>
    UIGrid[] _UIGrid = new UIGrid[2];
    /// <summary>
    /// Maps post_id to its mail cell. Only tab 0 cells are added, and the first cell for a repeated
    /// post_id is kept; the all-receive response uses this map to find the cells of accepted posts.
    /// </summary>
    private Dictionary<string, GameObject> dicTotalMail = new Dictionary<string, GameObject>();
    /// <summary>
    /// Cells waiting to be destroyed after the all-receive reward effects finish; filled in
    /// RecvPostAllRecvPacket and emptied in DeleteAllReceiveCell.
    /// </summary>
    private Dictionary<string, GameObject> dicDeleteMail = new Dictionary<string, GameObject>();

    List<MailData> MessageList = new List<MailData>();

    /// <summary>
    /// Index of the next cell CreateScroll builds; reset to 0 each time a tab starts building.
    /// </summary>
    int curCellCount = 0;
    /// <summary>
    /// Number of cells to build for the current tab, read from the tab's list when building starts.
    /// </summary>
    int maxCellCount = 0;

    /// <summary>
    /// 보상 연출용 시작 지표값
    /// </summary>
    int startXpos = 0;

    /// <summary>
    /// The "Bg" widget found in Init; both the open and the close animation run on it.
    /// </summary>
    UIWidget  widgetBg = null;
    /// <summary>
    /// Cell of the single receive in progress: RewardEffect parents its effects to it and
    /// DeleteCell destroys it.
    /// </summary>
    GameObject objCurClickCell = null;

    /// <summary>
    /// Post id held while the energy confirm box is open, so ConfirmEnergyOver can send it later.
    /// </summary>
    string strClickObjID = string.Empty;

    /// <summary>
    /// 0 = mail tab, 1 = message tab; also the index into _UIGrid.
    /// </summary>
    int iCurTapKind = 0;
    /// <summary>
    /// False until EndOpen runs; every click handler returns early while it is false.
    /// </summary>
    bool isOpenCompleted = false;
    /// <summary>
    /// Set just before a receive request is sent. It is cleared on an error response or once the
    /// received cells are deleted, so it also covers the reward effect sequence.
    /// </summary>
    bool isWaitServerResponse = false;
    /// <summary>
    /// Position of the current effect within one reward sequence, used for the x offset; reset to 0
    /// when the queue empties.
    /// </summary>
    int EffectCount = 0;

    GameObject objMailCell = null;
    GameObject objMessageCell = null;

    /// <summary>
    /// Mail of the last single receive click; RecvPostRecvPacket reads its title, content and
    /// post_id for the analytics event.
    /// </summary>
    OperaterMail curClickOperaterMail = null;

    /// <summary>
    /// FIFO queue of (type, amount) rewards: SetReward appends and the effect methods remove from
    /// index 0.
    /// </summary>
    public List<KeyValuePair<MoneyTypes, int>> _RewardList = new List<KeyValuePair<MoneyTypes, int>>();

    /// <summary>
    /// Lets callers test for an instance without going through Instance, which would create one.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Never returns null: it first searches the scene, and if none is found it creates a new
    /// GameObject named "MailPopup" with this component.
    /// </summary>
    public static MailPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(MailPopup)) as MailPopup;
                if (!_instance)
                {
                    var obj = new GameObject("MailPopup");
                    _instance = obj.AddComponent(typeof(MailPopup)) as MailPopup;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clears the static reference so a destroyed popup is not handed out again.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }

    /// <summary>
    /// Order matters here. SetMessageData must run before CreatePopup, because CreatePopup ends in
    /// ChangeTapButton, which reads MessageList.Count. CreatePopup must run before the widget
    /// search, because it sets objPrefab.
    /// </summary>
    public void Init(int TapKind)
    {
        isOpenCompleted = false;
        isWaitServerResponse = false;
        iCurTapKind = TapKind;

        PopupUIManager.Instance.AddPopup(gameObject);
        SetMessageData();
        CreatePopup();

        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets)
        {
            // Only the first widget named "Bg" is used. EndOpen is passed by name as a string, so
            // renaming that method would break the link without a compile error.
            if (widget.name.Equals("Bg"))
            {
                widgetBg = widget;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
                break;
            }
        }
        Sound.Play(SND.MAIL_SND, false, false);

        //게임어넬리스틱스 useractivity처리
        GameAnalyticsManager.Instance.GAPopupLog("8.mail page show");
    }

    /// <summary>
    /// Runs when the open animation ends: it loads both cell prefabs and counts the current tab's
    /// entries. When that count is 0, nothing is built and the tab buttons stay enabled.
    /// </summary>
    void EndOpen()
    {
        isOpenCompleted = true;

        objMailCell = Resources.Load("Over100/WorldUI/MailBoxCell") as GameObject;
        objMessageCell = Resources.Load("Over100/WorldUI/MessageBoxCell") as GameObject;

        curCellCount = 0;
        if(iCurTapKind == 0)
        {
            maxCellCount = OperaterMailManager.Instance.m_OperaterMail.Count;
        }
        else
        {
            maxCellCount = MessageList.Count;
        }

        if (maxCellCount > 0)
        {
            // Tab buttons are disabled while cells build, so a tab switch cannot restart
            // CreateScroll on the shared counters mid-build; CreateScroll re-enables them after
            // the last cell.
            btnMailTap.enabled = false;
            btnMessageTap.enabled = false;
            StartCoroutine("CreateScroll");
        }
    }

    /// <summary>
    /// Instantiates the popup under "UI Root" and finds its parts by child name. The lines below
    /// dereference the found sprites and buttons directly, so every named child must exist in the
    /// prefab.
    /// </summary>
    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/MailPopup")) as GameObject;
        GameObject UIRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = UIRoot.transform;

        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        objPrefab.transform.localPosition = new Vector3(0f, -110f, 0f);

        _UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        _ScrollViewUIPanel = _UIScrollView.GetComponent<UIPanel>();
        _UIScrollBar = objPrefab.GetComponentInChildren<UIScrollBar>();

        UIGrid[] grids = objPrefab.GetComponentsInChildren<UIGrid>();
        foreach (UIGrid grid in grids)
        {
            if (grid.name.Equals("MailGrid"))
            {
                _UIGrid[0] = grid;
            }
            else if (grid.name.Equals("MessageGrid"))
            {
                _UIGrid[1] = grid;
            }
        }

        UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            if (button.name.Equals("CloseBtn"))
            {
                button.onClick.Add(new EventDelegate(ClickClose));
            }
            else if (button.name.Equals("MessageTapBtn"))
            {
                btnMessageTap = button;
                btnMessageTap.onClick.Add(new EventDelegate(ClickMessageTap));
            }
            else if (button.name.Equals("MailTapBtn"))
            {
                btnMailTap = button;
                btnMailTap.onClick.Add(new EventDelegate(ClickMailTap));
            }
            else if(button.name.Equals("ReceiveAllBtn"))
            {
                btnAllReceive = button;
                btnAllReceive.onClick.Add(new EventDelegate(ClickAllReceive));
                btnAllReceive.normalSprite = "btn_receiveall_ko";
            }
        }

        UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("NomessageIcon"))
            {
                sprNoMessageIcon = sprite;
            }
            else if (sprite.name.Equals("NomessageText"))
            {
                sprNoMessageText = sprite;
            }
            else if (sprite.name.Equals("MailIcon"))
            {
                sprMailTitle = sprite;
            }
            else if (sprite.name.Equals("MessageIcon"))
            {
                sprMessageTitle = sprite;
            }
        }

        sprNoMessageText.spriteName = "nomassage_txt_ko";
        sprMailTitle.spriteName = "title_mail_ko";
        sprMessageTitle.spriteName = "title_message_ko";

        // Both "no message" visuals start hidden; ChangeTapButton at the end turns them on if the
        // current tab is empty.
        sprNoMessageIcon.gameObject.SetActive(false);
        sprNoMessageText.gameObject.SetActive(false);
        ChangeTapButton();
    }

    /// <summary>
    /// Draws the selected tab with the "_0" texture and full alpha and scale, and the other tab
    /// with "_1", alpha 0.7 and scale 0.8. It also resets the scroll bar to 0 and shows the
    /// empty-list visuals for an empty current tab.
    /// </summary>
    void ChangeTapButton()
    {
        UITexture mailsprite = btnMailTap.gameObject.GetComponent<UITexture>();
        if (iCurTapKind == 0)
        {
            mailsprite.mainTexture = Resources.Load("Over100/Texture/title_mail_0") as Texture;
            sprMailTitle.alpha = 1f;
            sprMailTitle.transform.localScale = new Vector3(1f, 1f, 1f);

            // "Receive all" is shown only on the mail tab and only when at least one mail exists.
            if (OperaterMailManager.Instance.m_OperaterMail.Count > 0)
            {
                btnAllReceive.gameObject.SetActive(true);
            }
            else
            {
                btnAllReceive.gameObject.SetActive(false);
            }
        }
        else
        {
            mailsprite.mainTexture = Resources.Load("Over100/Texture/title_mail_1") as Texture;
            sprMailTitle.alpha = 0.7f;
            sprMailTitle.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            btnAllReceive.gameObject.SetActive(false);
        }

        UITexture messagesprite = btnMessageTap.gameObject.GetComponent<UITexture>();
        if (iCurTapKind == 1)
        {
            messagesprite.mainTexture = Resources.Load("Over100/Texture/title_message_0") as Texture;
            sprMessageTitle.alpha = 1f;
            sprMessageTitle.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            messagesprite.mainTexture = Resources.Load("Over100/Texture/title_message_1") as Texture;
            sprMessageTitle.alpha = 0.7f;
            sprMessageTitle.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }

        _UIScrollBar.value = 0f;

        bool isSetMessageIcon = false;
        if(iCurTapKind == 0)
        {
            if(OperaterMailManager.Instance.m_OperaterMail.Count == 0)
            {
                isSetMessageIcon = true;
            }
        }
        else if(iCurTapKind == 1)
        {
            if(MessageList.Count == 0)
            {
                isSetMessageIcon = true;
            }
        }

        if(isSetMessageIcon)
        {
            sprNoMessageIcon.gameObject.SetActive(true);
            sprNoMessageText.gameObject.SetActive(true);
        }
        else
        {
            sprNoMessageIcon.gameObject.SetActive(false);
            sprNoMessageText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds one cell and yields the returned bool, which in a Unity coroutine waits one frame. It
    /// then starts a new coroutine for the next index instead of looping. With maxCellCount 3, it
    /// builds indices 0, 1 and 2; at index 2 the test 2 &lt; 2 fails and the tab buttons are
    /// re-enabled.
    /// </summary>
    IEnumerator CreateScroll()
    {
        bool load = CreateCell(curCellCount);
        yield return load;

        if (curCellCount < maxCellCount - 1)
        {
            curCellCount++;
            StartCoroutine("CreateScroll");
        }
        else
        {
            btnMailTap.enabled = true;
            btnMessageTap.enabled = true;
        }
    }

    /// <summary>
    /// Builds the list cell for Index in the current tab. It returns true even when Index is past
    /// the end of the list, so the CreateScroll chain still finishes if the list shrank after
    /// maxCellCount was taken.
    /// </summary>
    bool CreateCell(int Index)
    {
        MailData data = null;
        OperaterMail opData = null;

        GameObject newCell = null;
        string ContentID = string.Empty;

        if (iCurTapKind == 0)
        {
            if(Index >= OperaterMailManager.Instance.m_OperaterMail.Count)
            {
                return true;
            }

            newCell = Instantiate(objMailCell);
            opData = OperaterMailManager.Instance.m_OperaterMail[Index];
            ContentID = opData.post_id;
        }
        else
        {
            if (Index >= MessageList.Count)
            {
                return true;
            }
            newCell = Instantiate(objMessageCell);
            data = MessageList[Index];
            ContentID = data.ID.ToString();
        }

        // The "cell_" prefix plus the ID is how the click handlers recover the mail's post_id or
        // the message's ID, by stripping the prefix again.
        newCell.name = "cell_" + ContentID;
        newCell.transform.parent = _UIGrid[iCurTapKind].gameObject.transform;
        newCell.transform.localScale = new Vector3(1f, 1f, 1f);

        if (iCurTapKind == 0 && !dicTotalMail.ContainsKey(ContentID))
        {
            dicTotalMail.Add(ContentID, newCell);
        }

        // Mail fields (opData) are read for NewMark, ReceiveIcon and LimitLabel, and message
        // fields (data) for CharacterIcon. The other tab's data is null here, so each cell prefab
        // may contain only the children of its own tab.
        UISprite[] sprites = newCell.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("NewMark"))
            {
                if (opData.isNew == false)
                {
                    sprite.enabled = false;
                }
            }
            else if (sprite.name.Equals("ReceiveIcon"))
            {
                sprite.spriteName = "icon_" + opData.GetIconIndex();

                UILabel itemCountlabel = sprite.gameObject.GetComponentInChildren<UILabel>();
                // The count label is blank for box icons or mail without rewards; otherwise it
                // shows the first reward's amount.
                if(opData.IsBoxIcon() || opData.reward_list.Count == 0)
                {
                    itemCountlabel.text = string.Empty;
                }
                else
                {
                    itemCountlabel.text = opData.reward_list[0].Value.ToString();
                }
            }
            else if (sprite.name.Equals("CharacterIcon"))
            {
                sprite.spriteName = data.Icon;
                // Unread messages show the fixed sprite "icon_5" and, below, a "new mail" text
                // with an empty headline; ChangeMessageCell later puts the real icon, content and
                // title back.
                if(data.IsChecked == false)
                {
                    sprite.spriteName = "icon_5";
                }
            }
        }

        UILabel[] labels = newCell.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("StoryLabel"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                if(iCurTapKind == 0)
                {
                    label.text = opData.content;
                }
                else
                {
                    label.text = data.Content;
                    if(data.IsChecked == false)
                    {
                        label.text = Extern.GetMsg("NEW_MAIL_ARRIVAL");
                    }
                }
            }
            else if (label.name.Equals("HeadlineLabel"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                if (iCurTapKind == 0)
                {
                    label.text = opData.title;
                }
                else
                {
                    label.text = data.Title;
                    if (data.IsChecked == false)
                    {
                        label.text = string.Empty;
                    }
                }
            }
            else if(label.name.Equals("LimitLabel"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                // Remaining time is expire_date minus the current time, formatted by
                // GetRemainingTime.
                TimeSpan tsCalc = opData.expire_date - Extern.GetCurTime();
                label.text = GameExtern.Instance.GetRemainingTime(tsCalc);                    
            }
        }

        UIButton[] buttons = newCell.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            // The receive button and every other button get this cell as their single GameObject
            // argument. The handlers are bound by name string, so their names and signatures must
            // stay as they are.
            if (button.name.Equals("RecvBtn"))
            {
                EventDelegate ed = new EventDelegate(this, "ClickReceive");
                ed.parameters[0] = new EventDelegate.Parameter();
                ed.parameters[0].obj = newCell;
                ed.parameters[0].expectedType = typeof(GameObject);
                EventDelegate.Add(button.onClick, ed);
            }
            else
            {
                EventDelegate ed = null;
                // Any button not named "RecvBtn" opens details: mail details on tab 0, message
                // details on tab 1.
                if (iCurTapKind == 0)
                {
                    ed = new EventDelegate(this, "ClickMailMore");
                }
                else
                {
                    ed = new EventDelegate(this, "ClickMessageMore");
                }
                ed.parameters[0] = new EventDelegate.Parameter();
                ed.parameters[0].obj = newCell;
                ed.parameters[0].expectedType = typeof(GameObject);
                EventDelegate.Add(button.onClick, ed);
            }
        }

        // The grid is re-laid out and the panel refreshed after each cell, so the list grows
        // visibly as cells arrive.
        _UIGrid[iCurTapKind].Reposition();
        _ScrollViewUIPanel.Refresh();

        return true;
    }

    /// <summary>
    /// Replaces MessageList with the mail manager's local list; called once per Init.
    /// </summary>
    void SetMessageData()
    {
        MailManager mailManager = ModelManager.Instance.GetMailManager();
        MessageList = mailManager.GetLocalMailList();
    }

    /// <summary>
    /// Shows grid 0 and hides grid 1. Cells are built only when the grid has no children, so
    /// switching back to a tab reuses the cells built before.
    /// </summary>
    void ClickMailTap()
    {
        if (isOpenCompleted == false)
        {
            return;
        }

        iCurTapKind = 0;

        _UIGrid[0].gameObject.SetActive(true);
        _UIGrid[1].gameObject.SetActive(false);

        if (_UIGrid[0].GetChildList().Count < 1)
        {
            curCellCount = 0;
            maxCellCount = OperaterMailManager.Instance.m_OperaterMail.Count;
            if (maxCellCount > 0)
            {
                btnMailTap.enabled = false;
                btnMessageTap.enabled = false;
                StartCoroutine("CreateScroll");
            }
        }

        ChangeTapButton();

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    /// <summary>
    /// Mirror of ClickMailTap for the message tab, building from MessageList when grid 1 is empty.
    /// </summary>
    void ClickMessageTap()
    {
        if (isOpenCompleted == false)
        {
            return;
        }

        iCurTapKind = 1;

        _UIGrid[1].gameObject.SetActive(true);
        _UIGrid[0].gameObject.SetActive(false);

        if (_UIGrid[1].GetChildList().Count < 1)
        {
            curCellCount = 0;
            maxCellCount = MessageList.Count;
            if (maxCellCount > 0)
            {
                btnMailTap.enabled = false;
                btnMessageTap.enabled = false;
                StartCoroutine("CreateScroll");
            }
        }

        ChangeTapButton();

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    /// <summary>
    /// Sends one request for every mail that has no positive Energy or FreeEngrgy reward and no
    /// order_id. The excluded mail must be received one by one through ClickReceive, which checks
    /// the energy cap.
    /// </summary>
    void ClickAllReceive()
    {
        if (isOpenCompleted == false)
        {
            return;
        }

        if(isWaitServerResponse)
        {
            return;
        }

        List<OperaterMail> BtRecieveList = new List<OperaterMail>();
        OperaterMail opMail = null;

        for (int i = 0; i < OperaterMailManager.Instance.m_OperaterMail.Count; i++)
        {
            bool bAdd = true;
            opMail = OperaterMailManager.Instance.m_OperaterMail[i];

            foreach (KeyValuePair<MoneyTypes, int> rewardItem in opMail.reward_list)
            {
                // The order_id test sits inside the reward loop, so it is only evaluated for mail
                // with at least one reward; mail with an empty reward_list is always added.
                if(rewardItem.Key == MoneyTypes.Energy && rewardItem.Value > 0
                    || rewardItem.Key == MoneyTypes.FreeEngrgy && rewardItem.Value > 0
                    || opMail.order_id.Length > 0)
                {
                    bAdd = false;
                    break;
                }
            }

            if(!bAdd)
            {
                continue;
            }

            BtRecieveList.Add(opMail);
        }

        if (BtRecieveList.Count < 1)
        {
            return;
        }

        // The lock is set before the request is sent and is released by the response handler on
        // error, or later by DeleteAllReceiveCell.
        isWaitServerResponse = true;
        string itempost_ids = string.Empty;
        for (int j = 0; j < BtRecieveList.Count; j++)
        {
            // Ids are joined with '|' and the trailing '|' is cut off below: posts "a" and "b"
            // become "a|b|" and then "a|b".
            itempost_ids += BtRecieveList[j].post_id + "|";
        }

        if (itempost_ids.Length == 0)
        {
            return;
        }

        itempost_ids = itempost_ids.Substring(0, itempost_ids.Length - 1);

        SendPostAllRecvPacket(itempost_ids);
    }

    /// <summary>
    /// Builds a Request component on a new GameObject with the session key and the joined post ids,
    /// and pushes it as POST_ALL_RECV; RecvPostAllRecvPacket is its callback.
    /// </summary>
    void SendPostAllRecvPacket(string id_list)
    {
        ModelManager mm = ModelManager.Instance;
        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(mm.GetSessionKey(), "session_key");
        req.JsonInsertString(id_list, "post_id");

        req.DoneFun = new DoneFunc(RecvPostAllRecvPacket);
        req.m_nCmd = Cmds.POST_ALL_RECV;
        VirtualServer.Instance.PushPacket(req);
    }

    /// <summary>
    /// Handles the all-receive response. Clearing dicDeleteMail first keeps cells from an earlier
    /// round out of this deletion. On error the lock is released and every cell stays in place.
    /// </summary>
    void RecvPostAllRecvPacket(JSONNode response, Errors error)
    {
        dicDeleteMail.Clear();
        if (error != Errors.NONE)
        {
            isWaitServerResponse = false;
            return;
        }

        int loginGem = response["user"]["add_gem"].AsInt;
        int loginCoin = response["user"]["add_coin"].AsInt;
        int loginEnergy = response["user"]["add_energy"].AsInt;
        int addTiara = response["user"]["add_tiara"].AsInt;
        int addTicket = response["user"]["add_ticket"].AsInt;
        int addFreeEnergy = response["user"]["add_energy_free"].AsInt;

        // SetReward skips zero amounts, so only the currencies actually gained are queued for
        // effects and analytics.
        SetReward(MoneyTypes.Gem, loginGem);
        SetReward(MoneyTypes.Coin, loginCoin);
        SetReward(MoneyTypes.Energy, loginEnergy);
        SetReward(MoneyTypes.Tiara, addTiara);
        SetReward(MoneyTypes.Ticket, addTicket);
        SetReward(MoneyTypes.FreeEngrgy, addFreeEnergy);

        // Each accepted post is removed from the manager's data right away, but its cell is only
        // queued. The cell is destroyed after the effects finish, and Add throws if accept_post
        // lists the same id twice.
        JSONArray accept_post = response["accept_post"].AsArray;
        for (int i = 0; i < accept_post.Count; i++)
        {
            OperaterMailManager.Instance.DeleteMail(accept_post[i]);
            OperaterMailManager.Instance.TakeMail(accept_post[i]);

            if(dicTotalMail.ContainsKey(accept_post[i]))
            {
                dicDeleteMail.Add(accept_post[i], dicTotalMail[accept_post[i]]);
            }
        }

        //보상 연출 시작
        startXpos = _RewardList.Count * 100;
        AllReceiveRewardEffect();

        //Collect all Mail
        UserMoneyUI.Instance.UpdateUserMoney(true);

        // Analytics event for the whole batch: gains come from the response totals, and every
        // "Use" field is 0.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Clear();
        dic.Add("MailMessage", "Mail All Receive");     //메일제목
        dic.Add("MailSender", string.Empty);      //메일보내는사람
        dic.Add("Content", string.Empty);         //메일내용
        dic.Add("Product_ID", string.Empty); //상품이름(없음 무시)
        dic.Add("LogNo", "30113");  //00101=가입/30115 =아이템구매/30114=게임에서 획득/30116=게임에서 사용/30117=광고보고 획득/30118=DailyBonus/30119=MissionClear/30120=(컨티뉴 제한 컨텐츠)리워드 획득/30123=스테이지클리어 획득
        dic.Add("UseCoin", 0);
        dic.Add("GainCoin", loginCoin);
        dic.Add("GainpCoin", 0);
        dic.Add("UseGem", 0);
        dic.Add("GainGem", loginGem);
        dic.Add("GainpGem", 0);
        dic.Add("UseVitamin", "0");
        dic.Add("GainVitamin", loginEnergy);
        dic.Add("GainpVitamin", 0);
        dic.Add("GainTiara", addTiara);
        dic.Add("GainpTiara", 0);
        dic.Add("UseTiara", 0);
        dic.Add("GainTicket", addTicket);
        dic.Add("UseTicket", 0);
        dic.Add("BeforeHair", string.Empty);
        dic.Add("BeforeEye", string.Empty);
        dic.Add("BeforeBody", string.Empty);
        dic.Add("BeforeShoulder", string.Empty);
        dic.Add("Result", 0);
        dic.Add("ETC", "Mail All Receive");
        KochavaManager.Instance.SendEvent("Mail Box", dic);   
    }

    /// <summary>
    /// Releases the lock, then removes and destroys each queued cell and drops it from
    /// dicTotalMail. The scroll view refresh is delayed 0.1 s because Destroy only takes effect at
    /// the end of the frame.
    /// </summary>
    private void DeleteAllReceiveCell()
    {
        isWaitServerResponse = false;
        foreach(KeyValuePair<string, GameObject> delGameObject in dicDeleteMail)
        {
            _UIGrid[0].RemoveChild(delGameObject.Value.transform);
            Destroy(delGameObject.Value);

            dicTotalMail.Remove(delGameObject.Key);
        }

        Invoke("DelayRefreshScrollView", 0.1f);
        dicDeleteMail.Clear();
    }

    /// <summary>
    /// Re-lays out the mail grid, scrolls back to the top and resets the scroll bar to 0 after the
    /// cells are gone.
    /// </summary>
    private void DelayRefreshScrollView()
    {
        _UIGrid[0].repositionNow = true;
        _UIScrollView.ResetPosition();
        _ScrollViewUIPanel.Refresh();
        _UIScrollBar.value = 0f;
    }

    /// <summary>
    /// Each call shows the front reward, removes it and calls itself again after 0.3 s. With 2
    /// rewards (startXpos 200), effects appear at x -100 and 0, and 0.5 s after the queue empties
    /// the cells are deleted.
    /// </summary>
    private void AllReceiveRewardEffect()
    {
        if (_RewardList == null)
        {
            return;
        }

        if (_RewardList.Count <= 0)
        {
            Invoke("DeleteAllReceiveCell", 0.5f);
            EffectCount = 0;
            return;
        }

        int Xpos = (-(startXpos / 2)) + (EffectCount * 100);
        GameExtern.Instance.CreateInGameMoneyEffect(_RewardList[0].Key, _RewardList[0].Value, new Vector3(Xpos, 0f, 0f), null);
        _RewardList.RemoveAt(0);

        Invoke("AllReceiveRewardEffect", 0.3f);
        EffectCount++;
    }

    /// <summary>
    /// Receives one mail, found by the post id in the cell name. Mail with energy goes through a
    /// confirm box when the gain would pass the cap or IsFreeTime is set: with 25 energy, a reward
    /// of 10 and a cap of 30, 35 &gt; 30 shows the box.
    /// </summary>
    void ClickReceive(GameObject cellObj)
    {
        if (isOpenCompleted == false)
        {
            return;
        }

        if(isWaitServerResponse)
        {
            return;
        }

        // Stored before the lookup, so RewardEffect and DeleteCell act on this cell when the
        // response arrives.
        objCurClickCell = cellObj;

        string ID = cellObj.name.Replace("cell_", string.Empty);
        OperaterMail mail = OperaterMailManager.Instance.m_OperaterMail.Find(delegate(OperaterMail item) { return item.post_id.Equals(ID) == true; });

        if (mail == null)
        {
            return;
        }

        int addEnergy = mail.GetEnergyCount();
        int maxEnergy = JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy);

        if (addEnergy > 0)
        {
            if (addEnergy + ModelManager.Instance.GetUserData().Energy > maxEnergy
                || ModelManager.Instance.GetUserData().IsFreeTime == true)
            {
                strClickObjID = ID;

                GameExtern.ConfirmBox(Extern.GetMsg("VITAMIN_MAIL_FULL"), ConfirmEnergyOver, null);
            }
            else
            {
                isWaitServerResponse = true;
                SendPostRecvPacket(ID);
            }
        }
        else
        {
            isWaitServerResponse = true;
            SendPostRecvPacket(ID);
        }

        // Set on both paths, including the confirm box path, so RecvPostRecvPacket later logs this
        // mail.
        curClickOperaterMail = mail;

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    /// <summary>
    /// 에너지 채움 경고 팝업 종료
    /// </summary>
    void ConfirmEnergyOver()
    {
        // Runs when the player accepts the confirm box; it sends the id kept in strClickObjID and
        // takes the response lock.
        isWaitServerResponse = true;
        SendPostRecvPacket(strClickObjID);
    }

    /// <summary>
    /// Same request shape as the all-receive one, but with a single post_id, the POST_RECV command
    /// and RecvPostRecvPacket as callback.
    /// </summary>
    void SendPostRecvPacket(string post_id)
    {
        ModelManager mm = ModelManager.Instance;
        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(mm.GetSessionKey(), "session_key");
        req.JsonInsertString(post_id, "post_id");

        req.DoneFun = new DoneFunc(RecvPostRecvPacket);
        req.m_nCmd = Cmds.POST_RECV;
        VirtualServer.Instance.PushPacket(req);
    }

    /// <summary>
    /// Handles the single receive response. On error it releases the lock and leaves the cell; on
    /// success it removes the post id the response returns, not the clicked id, then plays the
    /// effects, updates the money display and logs.
    /// </summary>
    void RecvPostRecvPacket(JSONNode response, Errors error)
    {
        if (error != Errors.NONE)
        {
            isWaitServerResponse = false;
            return;
        }

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Clear();
        dic.Add("MailMessage", curClickOperaterMail.title);     //메일제목
        dic.Add("MailSender", string.Empty);      //메일보내는사람
        dic.Add("Content", curClickOperaterMail.content);         //메일내용
        dic.Add("Product_ID", curClickOperaterMail.post_id); //상품이름(없음 무시)

        string accpet_post_id = response["post_id"].Value;
        int loginGem = response["user"]["add_gem"].AsInt;    
        int loginCoin = response["user"]["add_coin"].AsInt;
        int loginEnergy = response["user"]["add_energy"].AsInt;
        int addTiara = response["user"]["add_tiara"].AsInt;
        int addTicket = response["user"]["add_ticket"].AsInt;
        int addFreeEnergy = response["user"]["add_energy_free"].AsInt;

        SetReward(MoneyTypes.Gem, loginGem);
        SetReward(MoneyTypes.Coin, loginCoin);
        SetReward(MoneyTypes.Energy, loginEnergy);
        SetReward(MoneyTypes.Tiara, addTiara);
        SetReward(MoneyTypes.Ticket, addTicket);
        SetReward(MoneyTypes.FreeEngrgy, addFreeEnergy);

        OperaterMailManager.Instance.DeleteMail(accpet_post_id);
        OperaterMailManager.Instance.TakeMail(accpet_post_id);

        RewardEffect();

        //Mail Recvied
        UserMoneyUI.Instance.UpdateUserMoney(true);

        //Mail Recvied
        dic.Add("LogNo", "30113");  //00101=가입/30115 =아이템구매/30114=게임에서 획득/30116=게임에서 사용/30117=광고보고 획득/30118=DailyBonus/30119=MissionClear/30120=(컨티뉴 제한 컨텐츠)리워드 획득/30123=스테이지클리어 획득
        dic.Add("UseCoin", 0);
        dic.Add("GainCoin", loginCoin); 
        dic.Add("GainpCoin", 0);
        dic.Add("UseGem", 0);
        dic.Add("GainGem", loginGem);
        dic.Add("GainpGem", 0);
        dic.Add("UseVitamin", "0");
        dic.Add("GainVitamin", loginEnergy);
        dic.Add("GainpVitamin", 0);
        dic.Add("GainTiara", addTiara);
        dic.Add("GainpTiara", 0);
        dic.Add("UseTiara", 0);
        dic.Add("GainTicket", addTicket);
        dic.Add("UseTicket", 0);
        dic.Add("BeforeHair", string.Empty);
        dic.Add("BeforeEye", string.Empty);
        dic.Add("BeforeBody", string.Empty);
        dic.Add("BeforeShoulder", string.Empty);
        dic.Add("Result", 0);
        // Free energy is recorded only in ETC: a gain of 5 gives "FREE VITIMIN,5".
        if (addFreeEnergy > 0)
            dic.Add("ETC", "FREE VITIMIN," + addFreeEnergy.ToString());
        else
            dic.Add("ETC", string.Empty);
        KochavaManager.Instance.SendEvent("Mail Box", dic);   
    }

    /// <summary>
    /// Runs 0.5 s after the last single-receive effect: it releases the lock, destroys the clicked
    /// cell and re-lays out the current tab's grid.
    /// </summary>
    void DeleteCell()
    {
        isWaitServerResponse = false;
        _UIGrid[iCurTapKind].RemoveChild(objCurClickCell.transform);
        Destroy(objCurClickCell);
        objCurClickCell = null;

        _UIGrid[iCurTapKind].repositionNow = true;
        _UIScrollView.ResetPosition();
        _ScrollViewUIPanel.Refresh();
    }

    /// <summary>
    /// Queues only positive amounts, in call order, so effects play Gem, Coin, Energy, Tiara,
    /// Ticket and then FreeEngrgy. FreeEngrgy falls to the default case and is queued but not
    /// logged.
    /// </summary>
    public void SetReward(MoneyTypes type, int cnt)
    {
        if(cnt > 0)
        {
            _RewardList.Add(new KeyValuePair<MoneyTypes, int>(type, cnt));

            switch (type)
            {
                case MoneyTypes.Gem:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Gems", cnt);
                    break;
                case MoneyTypes.Coin:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Conys", cnt);
                    break;
                case MoneyTypes.Tiara:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Tiara", cnt);
                    break;
                case MoneyTypes.Ticket:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Ticket", cnt);
                    break;
                case MoneyTypes.Energy:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Vitamins", cnt);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Single-receive version of the effect chain: effects are parented to the clicked cell at x =
    /// -270 + 100·n and y = -20, so the third effect sits at -70. Once the queue is empty,
    /// DeleteCell is scheduled.
    /// </summary>
    private void RewardEffect()
    {
        if (_RewardList == null)
        {
            return;
        }

        if (_RewardList.Count <= 0)
        {
            Invoke("DeleteCell", 0.5f);
            EffectCount = 0;
            return;
        }

        GameExtern.Instance.CreateInGameMoneyEffect(_RewardList[0].Key, _RewardList[0].Value, new Vector3(-270 + (EffectCount * 100), -20f, 0f),
                                                    objCurClickCell.transform);
        _RewardList.RemoveAt(0);

        Invoke("RewardEffect", 0.3f);
        EffectCount++;
    }

    /// <summary>
    /// Hides the first NewMark on this cell only; the detail popup opens only if the mail is still
    /// in the manager's list.
    /// </summary>
    void ClickMailMore(GameObject cellObj)
    {
        if (isOpenCompleted == false)
        {
            return;
        }

        UISprite[] sprites = cellObj.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("NewMark"))
            {
                sprite.enabled = false;
                break;
            }
        }
        
        string ID = cellObj.name.Replace("cell_", string.Empty);
        OperaterMail mail = OperaterMailManager.Instance.m_OperaterMail.Find(delegate(OperaterMail item) { return item.post_id.Equals(ID) == true; });

        if (mail != null)
        {
            MailDetailPopup.Instance.Init(ID);
        }

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    /// <summary>
    /// If the message is still unread in MessageList, its hidden content is revealed. It is then
    /// looked up again in a newly fetched local list before the detail popup opens.
    /// </summary>
    void ClickMessageMore(GameObject cellObj)
    {
        if (isOpenCompleted == false)
        {
            return;
        }

        string ID = cellObj.name.Replace("cell_", string.Empty);
        MailData data = MessageList.Find(delegate(MailData item) { return item.ID.ToString().Equals(ID) == true; });

        if(data != null)
        {
            if(data.IsChecked == false)
            {
                ChangeMessageCell(cellObj, data);
            }
        }

        data = ModelManager.Instance.GetMailManager().GetLocalMailList().Find(delegate(MailData item) { return item.ID.ToString().Equals(ID) == true; });
        if (data != null)
        {
            MessageDetailPopup.Instance.Init(ID);
        }

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    /// <summary>
    /// Restores the real icon, content and title that CreateCell hid for an unread message.
    /// </summary>
    void ChangeMessageCell(GameObject cellObj, MailData mailData)
    {
        UISprite[] sprites = cellObj.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("CharacterIcon"))
            {
                sprite.spriteName = mailData.Icon;
                break;
            }
        }

        UILabel[] labels = cellObj.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("StoryLabel"))
            {
                label.text = mailData.Content;
            }
            else if (label.name.Equals("HeadlineLabel"))
            {
                label.text = mailData.Title;
            }
        }
    }

    /// <summary>
    /// Closing is refused during the open animation or while a receive is pending. In the two world
    /// scenes it first asks WorldMenuUI to recheck new mail, if that menu exists.
    /// </summary>
    void ClickClose()
    {
        if (isOpenCompleted == false)
        {
            return;
        }

        if (isWaitServerResponse)
        {
            return;
        }

        if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
        {
            if(WorldMenuUI.IsCreatedInstance() == true)
            {
                WorldMenuUI.Instance.CheckNewMail();
            }
        }
        PopupUIManager.Instance.RemoveObject(gameObject);
        // The close animation gets the name "Release" as a string, the same way the open animation
        // names EndOpen.
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    /// <summary>
    /// objPrefab sits under "UI Root" and not under this object, so it must be destroyed on its
    /// own; destroying this object then triggers OnDestroy, which clears the singleton.
    /// </summary>
    void Release()
    {
        Destroy(objPrefab);
        Destroy(gameObject);
    }
}
