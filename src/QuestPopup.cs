/*
 * Shows one guest quest as a popup. Init records whether the quest is complete, builds the reward
 * list, creates the popup prefab and fills its labels and reward slots, then spawns the guest
 * character. The character springs into place and triggers DoneMove, which reveals the background
 * and starts the animations. Pressing OK either closes the popup or, for a completed quest, sends
 * a reward request. The reply plays money effects, removes the guest from the world and closes the
 * popup 1.5 seconds later, while bSendPacket and bNotExit keep one request in flight and hold the
 * popup open. Closing an unfinished quest asks QuestPopupManager for the next queued quest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Spine.Unity;
using UnityEngine;

public class QuestPopup : MonoBehaviour
{
    private static QuestPopup _instance = null;

    private GameObject objPrefab;
    private GameObject objCharacter;
    private bool isOpenShowing = false;
    private bool isReward = false;

    private UIWidget widgetBg = null;
    private GuestQuestStruct questData;
    private GuestItems m_GuestID;

    private bool bSendPacket = false;
    private bool bNotExit = false;

    /// <summary>
    /// Returns the live popup, searching the scene first and otherwise creating an empty GameObject
    /// named QuestPopup. Release destroys the object and OnDestroy clears the field, so the first
    /// access after a close makes a fresh component.
    /// </summary>
    public static QuestPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(QuestPopup)) as QuestPopup;

                if (!_instance)
                {
                    GameObject obj = new GameObject("QuestPopup");
                    _instance = obj.AddComponent(typeof(QuestPopup)) as QuestPopup;
                }
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;

        objPrefab = null;
        objCharacter = null;
    }

    private SkeletonAnimation saCharacter = null;
    private SkeletonAnimation saComplete = null;
    /// <summary>
    /// Two slots, filled by index from the reward prefab names. A quest with all three reward types
    /// shows only the first two when the labels are filled.
    /// </summary>
    private UISprite[] sprRewardIcon = new UISprite[2] { null, null };
    private UILabel[] labelRewardCount = new UILabel[2] { null, null };
    private List<QUEST_REWARD> questRewardList = new List<QUEST_REWARD>();

    /// <summary>
    /// Order matters here: CreatePopup reads isReward, questRewardList and m_GuestID, so they must
    /// be set first. The Bg widget can only be looked up once CreatePopup has created objPrefab.
    /// </summary>
    public void Init(GuestQuestStruct quest)
    {
        PopupUIManager.Instance.AddPopup(this.gameObject);

        questData = quest;
        if (quest.Status == GuestQuestStatus.Complete)
            isReward = true;
        else
            isReward = false;

        isOpenShowing = true;

        // Cleared so rewards from an earlier quest shown by this same instance don't carry over.
        // Types are appended in coin, gem, ticket order and zero amounts are skipped, so a quest
        // paying 0 coin, 20 gem and 5 ticket yields [Gem, Ticket].
        questRewardList.Clear();
        if (questData.RewardCoin > 0)
        {
            QUEST_REWARD reward = new QUEST_REWARD(MoneyTypes.Coin, questData.RewardCoin);
            questRewardList.Add(reward);
        }
        if (questData.RewardGem > 0)
        {
            QUEST_REWARD reward = new QUEST_REWARD(MoneyTypes.Gem, questData.RewardGem);
            questRewardList.Add(reward);
        }
        if (questData.RewardTicket > 0)
        {
            QUEST_REWARD reward = new QUEST_REWARD(MoneyTypes.Ticket, questData.RewardTicket);
            questRewardList.Add(reward);
        }

        m_GuestID = JsonParse.Instance.GetGuestByQuestID(questData.ID);

        CreatePopup();

        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets)
        {
            // Bg stays hidden until the character finishes its entry move; DoneMove turns it back
            // on.
            if (widget.name.Equals("Bg"))
            {
                this.widgetBg = widget;
                this.widgetBg.gameObject.SetActive(false);
                break;
            }
        }

		// EndOpen runs straight away, so isOpenShowing is already false when Init returns.
		this.EndOpen ();

        Sound.Play(SND.QUEST_SND);
    }

    /// <summary>
    /// Spawns the character and raises the money bar's draw order to the popup panel's sorting
    /// order; Close restores it with ResetDrawOrder.
    /// </summary>
    void EndOpen()
    {
        isOpenShowing = false;

        CreateCharacter();

        UIPanel panel = objPrefab.GetComponent<UIPanel>();

        UserMoneyUI.Instance.UpDrawOrder(panel.sortingOrder);
    }

    void CreateCharacter()
    {
        // The character prefab is looked up in the customer bundle by the guest enum's name plus
        // _Prefab.
        objCharacter = Instantiate(MyAssetBundle.LoadPrefab("customer", m_GuestID.ToString() + "_Prefab"));

        MyAssetBundle.ChangeShader(objCharacter);

        // Parented under the popup so it is destroyed along with objPrefab and drawn on the same
        // layer.
        objCharacter.transform.parent = objPrefab.transform;
        objCharacter.gameObject.layer = objPrefab.layer;

        objCharacter.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
        // The character starts 400 units below its resting height: the tween below moves local y
        // from -1080 to -680 in 0.5 seconds with a spring ease. The 180 degree Y rotation mirrors
        // the character.
        objCharacter.transform.localPosition = new Vector3(-550, -1080, 0);
        objCharacter.transform.localRotation = Quaternion.Euler(new Vector3(0, 180f, 0));

        saCharacter = objCharacter.GetComponentInChildren<SkeletonAnimation>();
        saCharacter.gameObject.layer = objPrefab.layer;
        saCharacter.gameObject.GetComponent<MeshRenderer>().sortingOrder = 21;
        saCharacter.skeleton.SetToSetupPose();


        Hashtable args1 = new Hashtable();
        args1.Add("islocal", true);
        args1.Add("y", -680);
        args1.Add("time", 0.5f);
        args1.Add("easetype", iTween.EaseType.spring);
        // iTween calls DoneMove by name on this GameObject when the move ends, so the method name
        // must match this string.
        args1.Add("oncomplete", "DoneMove");
        args1.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(objCharacter, args1);
    }

    /// <summary>
    /// A completed quest loops the happy animation and starts the completion effect, which
    /// CreatePopup had frozen with TimeScale 0. Otherwise the guest idles on wait_1.
    /// </summary>
    void DoneMove()
    {
        this.widgetBg.gameObject.SetActive(true);

        if (isReward)
            saCharacter.state.SetAnimation(0, "happy", true);
        else
            saCharacter.state.SetAnimation(0, "wait_1", true);

        if (isReward == true)
        {
            saComplete.state.TimeScale = 1.0f;
            saComplete.state.SetAnimation(0, "complete", true);
        }
    }

    void CreatePopup()
    {
        // Loaded from Resources rather than an asset bundle, and parented to the scene object
        // named UI Root, which must exist.
        this.objPrefab = (GameObject)Instantiate(Resources.Load("Over100/WorldUI/QuestPopup"));
        GameObject uiroot = GameObject.Find("UI Root");

        this.objPrefab.transform.parent = uiroot.transform;
        this.objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

        // This runs before CreateCharacter adds the guest, so the first SkeletonAnimation found is
        // the popup's own completion effect. It is hidden for unfinished quests and paused for
        // completed ones until DoneMove.
        saComplete = objPrefab.GetComponentInChildren<SkeletonAnimation>();
        if (isReward == false)
        {
            saComplete.gameObject.SetActive(false);
        }
        else
        {
            saComplete.state.TimeScale = 0f;
        }

        UISprite[] sprites = this.objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("Icon"))
            {
                // The quest icon sprite is named after the quest ID.
                sprite.spriteName = questData.ID.ToString();
            }
        }

        UIButton[] buttons = this.objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            if (button.name.Equals("OkBtn"))
            {
                button.onClick.Add(new EventDelegate(ClickOk));
                if (isReward == true)
                    button.normalSprite = "quest_btn_1";
            }
        }

        UILabel[] labels = this.objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("CharacterName"))
            {
                label.trueTypeFont = Config.Instance.FONT;

                GuestStruct guestInfo = JsonParse.Instance.GetItemInfo(m_GuestID);
                label.text = guestInfo.Name;
            }
            else if (label.name.Equals("Explain"))
            {
                label.trueTypeFont = Config.Instance.FONT;

                // A completed quest shows its Ment text, an open one its Description.
                if (isReward == true)
                    label.text = questData.Ment;
                else
                    label.text = questData.Description;
            }
            else if (label.name.Equals("MissionCount"))
            {
                // Progress reads as Count/MaxCount, for example 3/5.
                label.text = questData.Count.ToString() + "/" + questData.MaxCount.ToString();
            }
            else if (label.name.Equals("RewardText"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                label.text = Extern.GetMsg("REWARD_TEXT");
            }
        }

        UI2DSprite back = null;
        UI2DSprite[] sprites2 = this.objPrefab.GetComponentsInChildren<UI2DSprite>();
        foreach (UI2DSprite sprite in sprites2)
        {
            if (sprite.name.Equals("Back"))
            {
                back = sprite;
                break;
            }
        }

        GameObject reward_prefab = null;
        // One reward uses the single-slot layout QuestReward_0. Any other count, including zero or
        // three, uses the two-slot QuestReward_1.
        if (questRewardList.Count == 1)
            reward_prefab = (GameObject)Instantiate(Resources.Load("Over100/WorldUI/QuestReward_0"));
        else
            reward_prefab = (GameObject)Instantiate(Resources.Load("Over100/WorldUI/QuestReward_1"));
        reward_prefab.name = "QuestReward";
        // This needs a UI2DSprite named Back in the popup prefab; the reward block sits at its
        // origin with z -1.
        reward_prefab.transform.parent = back.gameObject.transform;
        reward_prefab.transform.localPosition = new Vector3(0, 0, -1);
        reward_prefab.transform.localScale = new Vector3(1f, 1f, 1f);

        UILabel[] rewardLabels = reward_prefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in rewardLabels)
        {
            if (label.name.Contains("RewardCount_"))
            {
                // The slot index comes from the name suffix, so RewardCount_1 fills
                // labelRewardCount[1]. Suffixes must parse as integers and fit the two-element
                // arrays.
                int idx = Convert.ToInt32(label.name.Replace("RewardCount_", string.Empty));
                labelRewardCount[idx] = label;
            }
        }

        UISprite[] rewardSprites = reward_prefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in rewardSprites)
        {
            if (sprite.name.Contains("RewardIcon_") == true)
            {
                int idx = Convert.ToInt32(sprite.name.Replace("RewardIcon_", string.Empty));
                sprRewardIcon[idx] = sprite;
            }
        }

        // Bounded by both the reward count and the two slots. List order decides the slot, and
        // each type picks its own icon sprite.
        for (int i = 0; i < questRewardList.Count && i < labelRewardCount.Length; ++i)
            switch (questRewardList[i].m_Type)
            {
            case MoneyTypes.Gem:
                labelRewardCount[i].text = Extern.GetByTheThousands(questRewardList[i].m_Cnt);
                sprRewardIcon[i].spriteName = "quest_icon_0";
                break;
            case MoneyTypes.Coin:
                labelRewardCount[i].text = Extern.GetByTheThousands(questRewardList[i].m_Cnt);
                sprRewardIcon[i].spriteName = "quest_icon_1";
                break;
            case MoneyTypes.Ticket:
                labelRewardCount[i].text = Extern.GetByTheThousands(questRewardList[i].m_Cnt);
                sprRewardIcon[i].spriteName = "quest_icon_2";
                break;
            }
    }

    /// <summary>
    /// Ignored while the open sequence is flagged as running. A completed quest goes to the reward
    /// request and stays open until its effect ends; otherwise the popup closes at once.
    /// </summary>
    void ClickOk()
    {
        if (isOpenShowing == true)
            return;

        if (isReward == true)
            SendQuestRewardPacket();
        else
            this.Close();

        Sound.Play(SND.SELECT_BT_SND);
    }

    void ClickClose()
    {
        this.Close();
    }

    void Close()
    {
        // While a reward request or its effect is pending, bNotExit blocks closing; EndEffect
        // clears it before calling Close.
        if (bNotExit == true)
            return;

        UserMoneyUI.Instance.ResetDrawOrder();

        Destroy(objCharacter);

        Release();
    }

    /// <summary>
    /// Unregisters from PopupUIManager and destroys both the popup and this component's object,
    /// which clears Instance through OnDestroy.
    /// </summary>
    void Release()
    {
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        Destroy(objPrefab);
        Destroy(this.gameObject);

        // Only an unfinished quest chains to the next queued quest, after the manager's 0.1 second
        // delay.
        if (isReward == false)
            QuestPopupManager.Instance.CheckNextQuest();
    }

    public void SendQuestRewardPacket()
    {
        // bSendPacket keeps repeated OK presses from sending duplicate requests; it is reset only
        // on an error reply.
        if (bSendPacket == true)
            return;

        bSendPacket = true;
        bNotExit = true;

        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(m_GuestID.ToString(), "guest_id");
        request.JsonInsertString(questData.ID.ToString(), "quest_id");
        request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");

        request.DoneFun = RecvQuestRewardPacket;
        request.m_nCmd = Cmds.QUEST_REWARD;
        VirtualServer.Instance.PushPacket(request);
    }

    void RecvQuestRewardPacket(JSONNode response, Errors error)
    {
        // On error only bSendPacket is cleared, so OK can send the request again.
        if (error != Errors.OK)
        {
            bSendPacket = false;
            return;
        }

        // Amounts come from the server reply, not the quest data; RewardEffect skips any that are
        // zero or negative.
        int addCoin = response["user"]["add_coin"].AsInt;
        int addGem = response["user"]["add_gem"].AsInt;
        int addTicket = response["user"]["add_ticket"].AsInt;
        RewardEffect(MoneyTypes.Coin, addCoin, GetEffectPos(MoneyTypes.Coin));
        RewardEffect(MoneyTypes.Gem, addGem, GetEffectPos(MoneyTypes.Gem));
        RewardEffect(MoneyTypes.Ticket, addTicket, GetEffectPos(MoneyTypes.Ticket));

        WorldObjectManager.Instance.DeleteWorldChar(m_GuestID);

        string quest_id = response["quest"][0]["id"].Value;
        // Closing waits 1.5 seconds so the money effects can play; EndEffect then lifts bNotExit
        // and closes.
        Invoke("EndEffect", 1.5f);

        if (WorldMenuUI.IsCreatedInstance() == true)
            WorldMenuUI.Instance.UpdateQuestBtn();

        //게스트 퀘스트 클리어 로그
        Dictionary<string, object> logParams = new Dictionary<string, object>();
        logParams.Clear();
        logParams.Add("Quest ID", quest_id);
        GameLog.Instance.LogEvent("Quest End", logParams);

        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Clear();
        // The event reports only the gains from this reply, with every other field sent as zero or
        // empty. Content joins Q with the quest ID.
        param.Add("LogNo", "30112");
        param.Add("UseCoin", 0);
        param.Add("GainCoin", addCoin);
        param.Add("GainpCoin", 0);
        param.Add("UseGem", 0);
        param.Add("GainGem", addGem);
        param.Add("GainpGem", 0);
        param.Add("UseVitamin", "0");
        param.Add("GainVitamin", 0);
        param.Add("GainpVitamin", 0);
        param.Add("GainTiara", 0);
        param.Add("GainpTiara", 0);
        param.Add("UseTiara", 0);
        param.Add("GainTicket", addTicket);
        param.Add("UseTicket", 0);

        param.Add("BeforeHair", string.Empty);
        param.Add("BeforeEye", string.Empty);
        param.Add("BeforeBody", string.Empty);
        param.Add("BeforeShoulder", string.Empty);

        param.Add("MailSender", string.Empty);
        param.Add("MailMessage", string.Empty);
        param.Add("Content", "Q," + questData.ID.ToString());

        param.Add("Product_ID", string.Empty);
        param.Add("Result", 0);
        param.Add("ETC", string.Empty);

        KochavaManager.Instance.SendEvent("Receive Rewards", param);
    }

    /// <summary>
    /// A single reward sits at x 620. With two slots the first is at 700 and the second at 550,
    /// matching the slot order from Init. A type not in the list, or an empty list, gives
    /// Vector3.zero.
    /// </summary>
    Vector3 GetEffectPos(MoneyTypes type)
    {
        if (questRewardList.Count == 1)
            return new Vector3(620, -100, 0);

        for (int i = 0; i < questRewardList.Count; ++i)
            if (questRewardList[i].m_Type == type)
            {
                if (i == 0)
                    return new Vector3(700, -100, 0);
                else
                    return new Vector3(550, -100, 0);
            }
        return Vector3.zero;
    }

    void RewardEffect(MoneyTypes type, int cnt, Vector3 pos)
    {
        if (cnt <= 0)
            return;

        GameExtern.Instance.CreateInGameMoneyEffect(type, cnt, pos);
    }

    /// <summary>
    /// Refreshes the money display after the effects and closes. bNotExit must be cleared first, or
    /// Close would return early.
    /// </summary>
    void EndEffect()
    {
        bNotExit = false;

        UserMoneyUI.Instance.UpdateUserMoney(true);

        Close();
    }
}
