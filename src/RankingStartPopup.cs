/*
 * Runs the pre-game popup for a ranking stage, where the player picks paid boost items and then
 * starts the stage. GetClass creates one instance from an asset bundle, and Start calls InitData,
 * which binds the UI, slides in the Norma and referee characters and wires the buttons. Every
 * button handler does nothing until the Norma slide-in tween calls CompleteMoveNorma and sets
 * m_bCompleteMoveNorma. Item clicks toggle m_ItemsEnabled and animate the coin or tiara display.
 * PlayGame then writes the chosen item IDs into GameExtern through SetUseItemIDs and asks
 * RankingLobbyManager to start the stage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine.Unity;
using Spine;

public class RankingStartPopup : MonoBehaviour
{
    /// <summary>
    /// Set both by GetClass and by Awake, and cleared in OnDestroy, so the next GetClass call after
    /// the popup closes builds a fresh popup.
    /// </summary>
    private static RankingStartPopup _instance = null;

    /// <summary>
    /// Slots 0 and 1 hold this area's game items, and slot 2 holds the ranking item. Both
    /// m_ItemsEnabled and m_btnItems use the same indexes.
    /// </summary>
    private InGameItemsStruct[] m_InGameItemStruct = new InGameItemsStruct[3];
    UILabel m_labelStageInfo = null;

	SkeletonAnimation m_skelAniMedal = null;
    SkeletonAnimation m_skelAniMaster = null;

    UIButton m_btnExit = null;
    UIButton m_btnStart = null;

    UIButton m_btnItem_0 = null;
    UIButton m_btnItem_1 = null;

    UILabel[] m_labelItemPrice = new UILabel[3];

    GameObject m_objNorma = null;

    UIPanel m_UIPanelNomaStat = null;
    TweenScale m_tsNormaMentBg = null;
    TweenAlpha m_taNormaMentBg = null;
    UI2DSprite m_sprNomaMentBg = null;
    UILabel m_labelNomaItemInfo = null;

    TweenScale m_tsRefereeMentBg = null;
    TweenAlpha m_taRefereeMentBg = null;
    UI2DSprite m_sprRefereeMentBg = null;
    UILabel m_labelRefereeMentInfo = null;
    /// <summary>
    /// Whether the player has switched on each item for this run. SetUseItemIDs reads it to build
    /// the once-use item string, and SetCostumePartsStats checks slot 2.
    /// </summary>
    bool[] m_ItemsEnabled = new bool[3];

    /// <summary>
    /// Stays false until the Norma slide-in finishes. If ShowNorma returns null, no tween calls
    /// CompleteMoveNorma, so the close, start and item buttons all stay ignored.
    /// </summary>
    bool m_bCompleteMoveNorma = false;

    /// <summary>
    /// Products whose shop entry is SoldOut. They are shown as already on and free, and are passed
    /// to GameExtern as free items when the game starts.
    /// </summary>
    List<InGameItems> m_freeItemList = new List<InGameItems>();

    UIButton[] m_btnItems = new UIButton[3];

    UISprite[] m_sprStats = new UISprite[3];
    UILabel[] m_labelStats = new UILabel[3];
    UISprite[] m_sprStatsUpMark = new UISprite[3];
    #region 초기화 및 종료부분.
    /// <summary>
    /// Loads the "RankingStartPopup" prefab from the "ranking" bundle on first use and parents it
    /// under "UI Root" at the origin. Awake has already set _instance during Instantiate, and
    /// GetComponent assigns the same component again.
    /// </summary>
    static public RankingStartPopup GetClass()
    {
        if (_instance == null)
        {
            var newPopup = MyAssetBundle.LoadPrefab("ranking", "RankingStartPopup");
            var newObject = GameObject.Instantiate(newPopup) as GameObject;
            _instance = newObject.GetComponent<RankingStartPopup>();
            GameObject root = GameObject.Find("UI Root");
            newObject.transform.parent = root.transform;
            newObject.transform.localPosition = Vector3.zero;
        }

        return _instance;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
    }
    void Start()
    {
        InitData();
    }

    void InitData()
    {        
        PopupUIManager.Instance.AddPopup(this.gameObject);

        // Clears the shared used-item list so that SetUseItemIDs only adds items chosen in this
        // popup.
        GameExtern.Instance.m_UseItemList.Clear();

        GameObject root = GameObject.Find("UI Root");
        UIPanel uiPanelPopup = gameObject.GetComponent<UIPanel>();

        for (int i = 0; i < m_ItemsEnabled.Length; i++)
        {
            m_ItemsEnabled[i] = false;
        }

        // Fills all three slots from the area item table, then slot 2 is replaced by the ranking
        // item on the next step.
        for (int i = 0; i < m_InGameItemStruct.Length; i++)
        {
            m_InGameItemStruct[i] = JsonParse.Instance.GetGameItem(GameExtern.Instance.AreaItem, i);
        }

        m_InGameItemStruct[2] = JsonParse.Instance.GetRankingItem();

		m_freeItemList.Clear();

        // The Norma is drawn two sorting orders above this popup's panel so it sits in front of
        // the popup.
        m_objNorma = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-677.0f, -480.0f, 0f), DIR.LEFT, uiPanelPopup.sortingOrder + 2, root.transform);

        if (m_objNorma != null)
        {
            Vector3 posNomaSymbol = m_objNorma.transform.localPosition;

            Vector3 startPos = posNomaSymbol;
            // Starts 500 units left of its resting place, so the character slides in from the left
            // over 0.15 seconds.
            startPos.x -= 500;
            Vector3 destPos = posNomaSymbol;

            // The callback is passed by name, so renaming CompleteMoveNorma breaks the click gate
            // and the stat panel reveal.
            PopupUIManager.Instance.HelperOpen_Move(m_objNorma, startPos, destPos, this.gameObject, "CompleteMoveNorma", UITweener.Method.EaseInOut, 0.15f);

            GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, true);
        }

        RankingStageInfo info = RankingEvent.Instance.GetCurrentRankingStage();

        if (info != null)
        {
            // The referee prefab is chosen by the allowed miss count, e.g. AcceptMiss 1 loads
            // "referee_1".
            string strPrefab = "referee_" + info.AcceptMiss.ToString();

            GameObject objPrefab = MyAssetBundle.LoadPrefab("ranking", strPrefab);
            GameObject objRefereeMent = GameObject.Instantiate(objPrefab) as GameObject;
            objRefereeMent.transform.parent = this.transform;
            objRefereeMent.layer = this.gameObject.layer;

            MeshRenderer[] meshRenderers = objRefereeMent.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer mr in meshRenderers)
                mr.sortingOrder = 7;
            MyAssetBundle.ChangeShader(objRefereeMent);

            objRefereeMent.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            // Each supported miss count has its own resting height. Any other value keeps the
            // prefab's local position.
            if (info.AcceptMiss == 0)
            {
                objRefereeMent.transform.localPosition = new Vector3(691.0f, -408.9f, 0f);
            }
            else if (info.AcceptMiss == 1)
            {
                objRefereeMent.transform.localPosition = new Vector3(691.0f, -332.7f, 0f);
            }
            else if (info.AcceptMiss == 2)
            {
                objRefereeMent.transform.localPosition = new Vector3(691.0f, -376.0f, 0f);
            }

            SkeletonAnimation skelAnimation = objRefereeMent.GetComponent<SkeletonAnimation>();
            skelAnimation.skeleton.SetToSetupPose();
            skelAnimation.state.ClearTrack(0);
            skelAnimation.state.SetAnimation(0, "world_wait", true);

            Vector3 startPos = objRefereeMent.transform.localPosition;
            // Mirrors the Norma: the referee starts 500 units to the right and slides left into
            // place. No completion callback is given here.
            startPos.x += 500;
            Vector3 destPos = objRefereeMent.transform.localPosition;

            PopupUIManager.Instance.HelperOpen_Move(objRefereeMent, startPos, destPos, null, string.Empty, UITweener.Method.EaseInOut, 0.15f);

			UILabel labelRefereeMent = this.transform.Find("MasterPanel/Label_Stage_Info").gameObject.GetComponent<UILabel>();
			labelRefereeMent.trueTypeFont = Config.Instance.FONT;
			labelRefereeMent.text = info.RefereeName;

			// MasterPanel stays hidden until ActiveNomaStatPanel, so the referee name appears only
			// after the Norma has arrived.
			this.transform.Find("MasterPanel").gameObject.SetActive(false);
        }

        //Bind
		m_skelAniMedal = this.transform.Find("BasePanel/RankingSpineMedal").gameObject.GetComponent<SkeletonAnimation>();
		MyAssetBundle.ChangeShader(m_skelAniMedal.gameObject);

		m_skelAniMedal.state.SetAnimation(0, "1_start", false);
		// Complete fires for every animation that finishes on this state, not just "1_start", so
		// EndMedalAni runs after each finished clip.
		m_skelAniMedal.state.Complete += new AnimationState.CompleteDelegate(EndMedalAni);

        m_btnExit = this.transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
        m_btnExit.onClick.Add(new EventDelegate(ClickClose));

        m_btnStart = this.transform.Find("BasePanel/btn_start").gameObject.GetComponent<UIButton>();
        m_btnStart.onClick.Add(new EventDelegate(OnBtnStart));

        // Each price label is found under its own button path, and the child is named
        // "ItemPrice_0" under all three buttons.
        m_labelItemPrice[0] = this.transform.Find("BasePanel/ItemBtn_0/ItemPrice_0").gameObject.GetComponent<UILabel>();
        m_labelItemPrice[0].text = Extern.GetByTheThousands(m_InGameItemStruct[0].Price);

        m_labelItemPrice[1] = this.transform.Find("BasePanel/ItemBtn_1/ItemPrice_0").gameObject.GetComponent<UILabel>();
        m_labelItemPrice[1].text = Extern.GetByTheThousands(m_InGameItemStruct[1].Price);

        m_labelItemPrice[2] = this.transform.Find("BasePanel/ItemBtn_2/ItemPrice_0").gameObject.GetComponent<UILabel>();
        m_labelItemPrice[2].text = Extern.GetByTheThousands(m_InGameItemStruct[2].Price);

        m_labelStageInfo = this.transform.Find("BasePanel/Label_Stage_Info").gameObject.GetComponent<UILabel>();
        m_labelStageInfo.trueTypeFont = Config.Instance.FONT;
        m_labelStageInfo.text = Extern.GetMsg("RANKING_ETCPOPUP_MENT4");


        m_btnItems[0] = this.transform.Find("BasePanel/ItemBtn_0").gameObject.GetComponent<UIButton>();
        // Button sprites are named from the item ID plus "_off" or "_on", and OnSelectItem
        // switches between the two.
        m_btnItems[0].normalSprite = m_InGameItemStruct[0].ItemID.ToString() + "_off";
        m_btnItems[1] = this.transform.Find("BasePanel/ItemBtn_1").gameObject.GetComponent<UIButton>();
        m_btnItems[1].normalSprite = m_InGameItemStruct[1].ItemID.ToString() + "_off";
        m_btnItems[2] = this.transform.Find("BasePanel/ItemBtn_2").gameObject.GetComponent<UIButton>();
        m_btnItems[2].normalSprite = m_InGameItemStruct[2].ItemID.ToString() + "_off";

        for (int k = 0; k < m_InGameItemStruct.Length; k++)
        {
            // The ranking item in slot 2 always gets a click handler and is never treated as a
            // free shop product.
            if (k == 2)
            {
                // 결정구 아이템
                EventDelegate ed = new EventDelegate(this, "OnSelectItem");
                // OnSelectItem receives the clicked button's GameObject and works out the slot
                // from its name.
                ed.parameters[0] = new EventDelegate.Parameter();
                ed.parameters[0].obj = m_btnItems[k].gameObject;
                ed.parameters[0].expectedType = typeof(GameObject);
                EventDelegate.Add(m_btnItems[k].onClick, ed);
            }
            else
            {
                InGameItemShop m_InGameItemShop = JsonParse.Instance.GetInGameItemShopDisplay(GameExtern.Instance.AreaItem, m_InGameItemStruct[k].SpcialItemId);

                // A sold-out shop entry is shown as a free item that is already on. It gets no
                // click handler, so the player cannot turn it off, and its product goes into
                // m_freeItemList. Its price is not added to m_ItemsEnabled.
                if (m_InGameItemShop.IsSale == SaleState.SoldOut)
                {
                    UISprite sprBtnIcon = m_btnItems[k].transform.Find("Icon").gameObject.GetComponent<UISprite>();
                    sprBtnIcon.spriteName = "item_free";
                    m_labelItemPrice[k].enabled = false;
                    m_btnItems[k].normalSprite = m_InGameItemStruct[k].ItemID.ToString() + "_on";
                    m_btnItems[k].GetComponent<UIButtonScale>().enabled = false;

                    m_freeItemList.Add(m_InGameItemShop.ProductId);
                }
                else
                {
                    EventDelegate ed = new EventDelegate(this, "OnSelectItem");
                    ed.parameters[0] = new EventDelegate.Parameter();
                    ed.parameters[0].obj = m_btnItems[k].gameObject;
                    ed.parameters[0].expectedType = typeof(GameObject);
                    EventDelegate.Add(m_btnItems[k].onClick, ed);
                }
            }
        }

        // Runs before NomaStat is hidden below. Transform.Find still reaches inactive children, so
        // later calls can also look up the stat widgets.
        SetCostumePartsStats();

        m_UIPanelNomaStat = this.transform.Find("NomaStat").gameObject.GetComponent<UIPanel>();
        m_UIPanelNomaStat.gameObject.SetActive(false);

        m_sprNomaMentBg = this.transform.Find("NomaMent/MentBack").gameObject.GetComponent<UI2DSprite>();
        m_tsNormaMentBg = this.transform.Find("NomaMent/MentBack").gameObject.GetComponent<TweenScale>();
        m_taNormaMentBg = this.transform.Find("NomaMent/MentBack").gameObject.GetComponent<TweenAlpha>();
        m_labelNomaItemInfo = this.transform.Find("NomaMent/MentBack/ItemInfo").gameObject.GetComponent<UILabel>();
        m_labelNomaItemInfo.trueTypeFont = Config.Instance.FONT;
        m_sprNomaMentBg.gameObject.SetActive(false);

        m_sprRefereeMentBg = this.transform.Find("RefereeMent/MentBack").gameObject.GetComponent<UI2DSprite>();
        m_tsRefereeMentBg = this.transform.Find("RefereeMent/MentBack").gameObject.GetComponent<TweenScale>();
        m_taRefereeMentBg = this.transform.Find("RefereeMent/MentBack").gameObject.GetComponent<TweenAlpha>();
        m_labelRefereeMentInfo = this.transform.Find("RefereeMent/MentBack/ItemInfo").gameObject.GetComponent<UILabel>();
        m_labelRefereeMentInfo.trueTypeFont = Config.Instance.FONT;
        m_sprRefereeMentBg.gameObject.SetActive(false);

        // Plays the popup's opening animation once all bindings are in place.
        PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject);
    }

    public void ClickClose()
    {
		// Ignores the close until the Norma has finished sliding in.
		if (m_bCompleteMoveNorma == false)
			return;

        PopupUIManager.Instance.RemoveObject(this.gameObject);

        GameExtern.Instance.m_Norma.HideNorma(); 

        // Destroy takes effect at the end of the frame, so the money display refresh on the next
        // line still runs.
        GameObject.Destroy(gameObject);
        UserMoneyUI.Instance.UpdateUserMoney(true);
    }

    public void CompleteMoveNorma()
    {
        // Unlocks every button handler. The stat panel appears a short 0.05 second delay later.
        m_bCompleteMoveNorma = true;

        Invoke("ActiveNomaStatPanel", 0.05f);
    }

    void ActiveNomaStatPanel()
    {
        m_UIPanelNomaStat.gameObject.SetActive(true);
        this.transform.Find("MasterPanel").gameObject.SetActive(true);

        RankingStageInfo info = RankingEvent.Instance.GetCurrentRankingStage();

        if (info != null)
        {
            // Each allowed miss count shows its own warning message. Values other than 0, 1 or 2
            // show no referee speech.
            if (info.AcceptMiss == 0)
            {
                ShowRefereeInfo(Extern.GetMsg("RANKING_WARNING_MENT3"));
            }
            else if (info.AcceptMiss == 1)
            {
                ShowRefereeInfo(Extern.GetMsg("RANKING_WARNING_MENT5"));
            }
            else if (info.AcceptMiss == 2)
            {
                ShowRefereeInfo(Extern.GetMsg("RANKING_WARNING_MENT4"));
            }
        }
    }
    #endregion

    #region 버튼 로직
    void OnBtnStart()
    {
		if (m_bCompleteMoveNorma == false)
			return;

        // 결정구 미션수락가능한지 체크한다
        if( RankingEvent.Instance.State != RankingRunningState.PLAY )
        {
            GameExtern.OkBox(Extern.GetMsg("RANKING_BOARD_MENT6"));
            return;
        }


        // 결정구 미션수락가능한지 체크한다
        DateTime cur = Extern.GetCurTime();
        // Asks for confirmation if the event ends within five minutes. For example, if the event
        // finishes three minutes from now, now plus five is already past FinshTime, so the confirm
        // box runs PlayGame only if the player agrees.
        cur = cur.AddMinutes(5);
        if( cur >= RankingEvent.Instance.FinshTime )
        {
		    GameExtern.ConfirmBox( Extern.GetMsg("RANKING_ETCPOPUP_MENT7") , PlayGame, null );
            return;
        }

		PlayGame();
		// The select sound plays only on this direct path, not when PlayGame runs from the
		// confirmation box.
		Sound.Play(SND.SELECT_BT_SND);
    }
    // 미션시작 버튼
    public void PlayGame()
    {
        // With no ranking ticket, the player is offered the ticket purchase popup instead of
        // starting.
        if (ModelManager.Instance.GetUserData().RankingTicket < 1)
        {
            GameExtern.ConfirmBox(Extern.GetMsg("RANKING_SALEPOPUP_MENT3"), RunBuyRankingTicket, null);
        }
        else
        {
            // Fills GameExtern's item strings before the stage start request is sent.
            SetUseItemIDs();

            RankingLobbyManager.GetClass().SendRankingStageStartPackect();
        }
    }

    public void RunBuyRankingTicket()
    {
        RankingBuyTicketPopup.GetClass();
    }

    void OnSelectItem( GameObject btnObj )
    {
		if (m_bCompleteMoveNorma == false)
			return;

        // The slot comes from the button's name, e.g. "ItemBtn_2" gives 2. Renaming the buttons in
        // the prefab breaks this parse.
        int btnIndex = Convert.ToInt32(btnObj.name.Replace("ItemBtn_", string.Empty));
        UIButton btn = btnObj.GetComponent<UIButton>();
        if (btnIndex == 2)
        {
            // The ranking item is paid in tiara. Turning it off animates the price back onto the
            // display.
            int nPrice = JsonParse.Instance.GetRankingItem().Price;

            if (m_ItemsEnabled[btnIndex])
            {
                UserMoneyUI.Instance.SetTiaraNumberAni(nPrice);
                m_ItemsEnabled[btnIndex] = false;
                btn.normalSprite = m_InGameItemStruct[btnIndex].ItemID.ToString() + "_off";
                
            }
            else
            {
                // The ranking item can only be switched on when worn costumes give a nonzero bonus
                // for the current area. Otherwise the item's Description2 is shown instead.
                if (CheckCostumePartsActive() == true)
                {
                    int nReqItemTiara = nPrice;
                    if (ModelManager.Instance.GetUserData().Tiara >= nReqItemTiara)
                    {
                        KochavaManager.Instance.UseTiara = nReqItemTiara;
                        UserMoneyUI.Instance.SetTiaraNumberAni(-nPrice);
                        m_ItemsEnabled[btnIndex] = true;
                        btn.normalSprite = m_InGameItemStruct[btnIndex].ItemID.ToString() + "_on";
                        ShowItemInfo(m_InGameItemStruct[btnIndex].Description1);
                        Sound.Play(SND.ITEM_ON_OFF_SND);
                    }
                    else // Not enough tiara
                    {
                        DefaultPopup newPopup = new GameObject().AddComponent<DefaultPopup>();
                        newPopup.ShowOkBox(Extern.GetMsg("NOT_ENOUGH_TIARA"), null, false);
                        Sound.Play(SND.LACK_SND);
                    }
                }
                else
                {
                    DefaultPopup newPopup = new GameObject().AddComponent<DefaultPopup>();
                    newPopup.ShowOkBox(m_InGameItemStruct[btnIndex].Description2, null, false);
                    Sound.Play(SND.LACK_SND);
                }

            }
            // Runs after every ranking item toggle, because slot 2 decides whether costume bonuses
            // are doubled.
            SetCostumePartsStats();
        }
        else
        {
            int nPrice = JsonParse.Instance.GetGameItem(GameExtern.Instance.AreaItem, btnIndex).Price;

            if (m_ItemsEnabled[btnIndex])
            {
                UserMoneyUI.Instance.SetCoinNumberAni(nPrice);
                m_ItemsEnabled[btnIndex] = false;
                btn.normalSprite = m_InGameItemStruct[btnIndex].ItemID.ToString() + "_off";
            }
            else    // not active
            {

                // The check covers the whole basket: prices of items already on whose Area is not
                // NONE, plus this item. For example, item 0 is on at 300 and item 1 costs 500, so
                // 800 is needed, and a balance of 700 shows the not-enough-coin box.
                int nCheckAllCoin = 0;

                for (int i = 0; i < m_InGameItemStruct.Length; i++)
                {
                    if (m_ItemsEnabled[i] == true)
                    {
                        if (m_InGameItemStruct[i].Area != AreaItems.NONE )
                        {
                            nCheckAllCoin += m_InGameItemStruct[i].Price;
                        }
                    }
                }
                nCheckAllCoin += nPrice;

                if (ModelManager.Instance.GetUserData().Coin >= nCheckAllCoin)
                {
                    // Logs the basket total checked above, but the display is animated down by
                    // this item's price only.
                    KochavaManager.Instance.UseCoin = nCheckAllCoin;
                    UserMoneyUI.Instance.SetCoinNumberAni(-nPrice);
                    m_ItemsEnabled[btnIndex] = true;
                    btn.normalSprite = m_InGameItemStruct[btnIndex].ItemID.ToString() + "_on";
                    ShowItemInfo(m_InGameItemStruct[btnIndex].Description1);
                    Sound.Play(SND.ITEM_ON_OFF_SND);
                }
                else // Not enough coin
                {
                    DefaultPopup newPopup = new GameObject().AddComponent<DefaultPopup>();
                    newPopup.ShowOkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null, false);
                    Sound.Play(SND.LACK_SND);
                }

            }
        }
    }

    /// <summary>
    /// Shows the item's description in the Norma's speech bubble and switches the Norma to its
    /// REFER_0 motion. When the scale tween finishes, HideItemInfo hides the bubble and sets the
    /// motion back to IDLE.
    /// </summary>
    void ShowItemInfo(string strInfo)
    {
        m_labelNomaItemInfo.text = strInfo;
        m_sprNomaMentBg.gameObject.SetActive(true);
        // Resetting both tweens lets the bubble replay from the start if another item is chosen
        // before the last one has finished.
        m_tsNormaMentBg.ResetToBeginning();
        m_tsNormaMentBg.PlayForward();
        m_tsNormaMentBg.SetOnFinished(new EventDelegate.Callback(HideItemInfo));

        m_taNormaMentBg.ResetToBeginning();
        m_taNormaMentBg.PlayForward();

        GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.REFER_0, true);
    }

    void HideItemInfo()
    {
        m_sprNomaMentBg.gameObject.SetActive(false);

        GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, true);
    }

    /// <summary>
    /// Works like ShowItemInfo for the referee bubble, but leaves any character motion unchanged.
    /// </summary>
    void ShowRefereeInfo(string strInfo)
    {
        m_labelRefereeMentInfo.text = strInfo;
        m_sprRefereeMentBg.gameObject.SetActive(true);
        m_tsRefereeMentBg.ResetToBeginning();
        m_tsRefereeMentBg.PlayForward();
        m_tsRefereeMentBg.SetOnFinished(new EventDelegate.Callback(HideRefereeInfo));

        m_taRefereeMentBg.ResetToBeginning();
        m_taRefereeMentBg.PlayForward();
    }

    void HideRefereeInfo()
    {
        m_sprRefereeMentBg.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Builds pipe-separated ID strings in GameExtern. Free products are joined by their ToString
    /// form, e.g. two entries A and B give "A|B", and each is also added to m_UseItemList. Enabled
    /// slots are joined by BuyID into the once-use string.
    /// </summary>
    public void SetUseItemIDs()
    {
        GameExtern.Instance.m_szUseFreeItem = string.Empty;
        for (int i = 0; i < m_freeItemList.Count; i++)
        {
            GameExtern.Instance.m_szUseFreeItem += m_freeItemList[i].ToString() + "|";
            GameExtern.Instance.m_UseItemList.Add(m_freeItemList[i]);
        }

        // Cuts off the trailing pipe. When there are no entries the string stays empty.
        if (GameExtern.Instance.m_szUseFreeItem.Length > 0)
            GameExtern.Instance.m_szUseFreeItem = GameExtern.Instance.m_szUseFreeItem.Substring(0, GameExtern.Instance.m_szUseFreeItem.Length-1);

        GameExtern.Instance.m_szUseOnceItem = string.Empty;
        for (int i = 0; i < m_ItemsEnabled.Length; i++)
        {
            if (m_ItemsEnabled[i])
            {
                GameExtern.Instance.m_szUseOnceItem += m_InGameItemStruct[i].BuyID.ToString() + "|";
            }
        }

        // The purchase log is sent only when at least one item was switched on.
        if (GameExtern.Instance.m_szUseOnceItem.Length > 0)
        {
            GameExtern.Instance.m_szUseOnceItem = GameExtern.Instance.m_szUseOnceItem.Substring(0, GameExtern.Instance.m_szUseOnceItem.Length - 1);
            SendLogForBuyItem();
        }
    }

    /// <summary>
    /// Goes through ClickClose, so it is also ignored until the Norma has finished sliding in.
    /// </summary>
    void Release()
    {
        ClickClose();
    }

	/// <summary>
	/// Because Complete fires for every finished clip, each end of "2_wait" starts it again, so
	/// after "1_start" the wait clip plays over and over.
	/// </summary>
	void EndMedalAni(Spine.AnimationState state, int trackIndex, int loopcnt )
	{
		m_skelAniMedal.state.SetAnimation(0 , "2_wait" , false);
	}
  

    void SendLogForBuyItem()
    {
		// Builds a fixed set of fields that are all zero or empty, except the log number and
		// Content. Content is "CHEF," followed by the current event code.
		Dictionary<string, object> withValue = new Dictionary<string, object>();

		withValue.Clear();
		withValue.Add("LogNo", "30107");    // ID
		withValue.Add("UseCoin", 0);
		withValue.Add("GainCoin", 0);
		withValue.Add("GainpCoin", 0);
		withValue.Add("UseGem", 0);
		withValue.Add("GainGem", 0);
		withValue.Add("GainpGem", 0);
		withValue.Add("UseVitamin", "0");
		withValue.Add("GainVitamin", 0);
		withValue.Add("GainpVitamin", 0);
		withValue.Add("GainTiara", 0);
		withValue.Add("GainpTiara", 0);
		withValue.Add("UseTiara", 0);
		withValue.Add("GainTicket", 0);
		withValue.Add("UseTicket", 0);
		withValue.Add("BeforeHair", string.Empty);
		withValue.Add("BeforeEye", string.Empty);
		withValue.Add("BeforeBody", string.Empty);
		withValue.Add("BeforeShoulder", string.Empty);
		withValue.Add("MailSender", string.Empty);
		withValue.Add("MailMessage", string.Empty);
		withValue.Add("Content", "CHEF," + RankingEvent.Instance.EventCode);
		withValue.Add("Product_ID", string.Empty);
		withValue.Add("Result", 0);
		withValue.Add("ETC", string.Empty);
		withValue.Add("GainMedal", 0);
        withValue.Add("Medal", 0);
        withValue.Add("UseChefTicket", 0);
        withValue.Add("GainChefTicket", 0);
        withValue.Add("ChefTicket", 0);

		KochavaManager.Instance.SendEvent("Buy CHEF Buff Item", withValue);
    }

    /// <summary>
    /// Adds up the worn costume values for function IDs 3, 4 and 5 into three stat slots. A part's
    /// bonus counts only when its first bonus area matches the current area item.
    /// </summary>
    void SetCostumePartsStats()
    {
        float fAreaItemBonusApply = 1.0f;
        if (m_ItemsEnabled[2] == true)
        {
            // With the ranking item on, area bonuses are doubled. For example, a bonus of 7 is
            // shown as +14.
            fAreaItemBonusApply = 2.0f;
        }

        int[] nStats = new int[3];
        int[] nBonusStat = new int[3];
        foreach (CostumeParts partsType in Enum.GetValues(typeof(CostumeParts)))
        {
            string costumeID = ModelManager.Instance.GetCostumeData().GetWear(partsType).ID;
            CostumeStructV2 costume = JsonParse.Instance.GetCostumeV2(partsType, costumeID);
            switch(costume.FunctionId)
            {
                case 3:
                    nStats[0] += costume.Value;
                    if (costume.BonusArea[0] == GameExtern.Instance.AreaItem)
                    {
                        nBonusStat[0] += costume.BonusValue(costume.BonusArea[0]);
                    }
                    break;
                case 4:
                    nStats[1] += costume.Value;
                    if (costume.BonusArea[0] == GameExtern.Instance.AreaItem)
                    {
                        nBonusStat[1] += costume.BonusValue(costume.BonusArea[0]);
                    }
                    break;
                case 5:
                    nStats[2] += costume.Value;
                    if (costume.BonusArea[0] == GameExtern.Instance.AreaItem)
                    {
                        nBonusStat[2] += costume.BonusValue(costume.BonusArea[0]);
                    }
                    break;
            }
        }

        for (int i = 0; i < nBonusStat.Length; i++)
            nBonusStat[i] = (int)(nBonusStat[i] * fAreaItemBonusApply);

        // The widgets are looked up once and then cached, since this runs again on every ranking
        // item toggle.
        for (int i = 0; i < 3; i++)
        {
            if (m_sprStatsUpMark[i] == null)
                m_sprStatsUpMark[i] = this.transform.Find("NomaStat/Container/StatBack_" + (i).ToString() + "/Sprite_up").gameObject.GetComponent<UISprite>();

            if (m_sprStats[i] == null)
                m_sprStats[i] = this.transform.Find("NomaStat/Container/StatBack_" + (i).ToString()).gameObject.GetComponent<UISprite>();

            if (m_labelStats[i] == null)
                m_labelStats[i] = m_sprStats[i].transform.Find("StatValue").gameObject.GetComponent<UILabel>();

            // A slot with neither a base value nor a bonus is dimmed to half alpha, shows "-" and
            // hides its up mark.
            if (nStats[i] == 0 && nBonusStat[i] == 0)
            {
                m_sprStats[i].alpha = 0.5f;
                m_labelStats[i].text = "-";
                m_sprStatsUpMark[i].gameObject.SetActive(false);
            }
            else
            {
                // The third stat is shown as a percentage, e.g. base 10 and bonus 5 give "10%+5%",
                // with the bonus coloured using NGUI colour markup.
                if (i == 2)
                    m_labelStats[i].text = string.Format("{0}%[88FF00]+{1}%[-]", nStats[i], nBonusStat[i]);
                else
                    m_labelStats[i].text = string.Format("{0}[88FF00]+{1}[-]", nStats[i], nBonusStat[i]);
                m_sprStatsUpMark[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Totals only the area-matching costume bonuses, the same ones SetCostumePartsStats would
    /// double, and returns true as soon as any slot is nonzero. With no matching bonus, the ranking
    /// item would change nothing.
    /// </summary>
    private bool CheckCostumePartsActive()
    {
        int[] nStats = new int[3];
        foreach (CostumeParts partsType in Enum.GetValues(typeof(CostumeParts)))
        {
            string costumeID = ModelManager.Instance.GetCostumeData().GetWear(partsType).ID;
            CostumeStructV2 costume = JsonParse.Instance.GetCostumeV2(partsType, costumeID);
            switch (costume.FunctionId)
            {
                case 3:
                    if (costume.BonusArea[0] == GameExtern.Instance.AreaItem)
                    {
                        nStats[0] += costume.BonusValue(costume.BonusArea[0]);
                    }
                    break;
                case 4:
                    if (costume.BonusArea[0] == GameExtern.Instance.AreaItem)
                    {
                        nStats[1] += costume.BonusValue(costume.BonusArea[0]);
                    }
                    break;
                case 5:
                    if (costume.BonusArea[0] == GameExtern.Instance.AreaItem)
                    {
                        nStats[2] += costume.BonusValue(costume.BonusArea[0]);
                    }
                    break;
            }
        }

        for (int i = 0; i < nStats.Length; i++)
        {
            if (nStats[i] != 0.0f)
                return true;
        }
        return false;
    }
}
