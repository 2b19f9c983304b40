/*
 * Sells ranking tickets from two shop slots. GetClass loads the popup from the ranking asset
 * bundle on first use and places it under UI Root. Awake records the instance, and InitData wires
 * both buy buttons, the titles and the prices from the first two shop display entries. Each buy
 * asks for confirmation, checks the user's balance, then sends a purchase request. A successful
 * reply refreshes money, shows a toast and logs the ticket gain measured against the count saved
 * before buying, and the popup stays open until closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankingBuyTicketPopup : MonoBehaviour
{
    private static RankingBuyTicketPopup _instance = null;

    private UIButton m_btnExit;
    private UIButton m_btnCony;
    private UIButton m_btnGem;

    private UILabel m_labelTitle;
    private UISprite m_sprTitle;

    private UISprite m_sprCony;
    private UISprite m_sprGem;

    /// <summary>
    /// Slot 0 feeds the Cony button and slot 1 the gem button, so the list needs at least two
    /// entries.
    /// </summary>
    List<ProductShop> m_shopInfo;

    // 구매 이전 티켓 수
    private int m_nBaseTickCount = 0;

    /// <summary>
    /// Returns the open popup or creates one; while it is open, repeated calls return the same
    /// object.
    /// </summary>
    public static RankingBuyTicketPopup GetClass()
    {
        if (_instance == null)
        {
            GameObject loadPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingBuyTicketPopup");
            GameObject newObject = Instantiate(loadPrefab);
            _instance = newObject.GetComponent<RankingBuyTicketPopup>();
            GameObject uiroot = GameObject.Find("UI Root");
            newObject.transform.parent = uiroot.transform;
            newObject.transform.localPosition = Vector3.zero;
            newObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        return _instance;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Awake()
    {
        // Set in Awake as well, so a popup created by any path is the one GetClass returns.
        _instance = this;
        InitData();
    }

    void InitData()
    {
        // Saved before any purchase so SendLogForBuyTick can report how many tickets were gained.
        m_nBaseTickCount = ModelManager.Instance.GetUserData().RankingTicket;
        m_shopInfo = JsonParse.Instance.GetProductShopDisplayV2();

        PopupUIManager.Instance.AddPopup(this.gameObject);

        m_btnExit = this.transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
        m_btnExit.onClick.Add(new EventDelegate(ClickClose));

        m_btnCony = this.transform.Find("BasePanel/BuySlot_1/btnBuy").gameObject.GetComponent<UIButton>();
        m_btnCony.onClick.Add(new EventDelegate(BuyTicketWithCony));
        ChangeBtnImg(m_btnCony, 0);

        m_btnGem = this.transform.Find("BasePanel/BuySlot_2/btnBuy").gameObject.GetComponent<UIButton>();
        m_btnGem.onClick.Add(new EventDelegate(BuyTicketWithGem));
        ChangeBtnImg(m_btnGem, 1);

        m_labelTitle = this.transform.Find("BasePanel/Label_Title_Front").gameObject.GetComponent<UILabel>();
        m_labelTitle.trueTypeFont = Config.Instance.FONT;
        m_labelTitle.text = Extern.GetMsg("RANKING_SALEPOPUP_MENT1");

        string lang = string.Empty;
        // The sprite names below take this suffix, giving charge_ko and shop_icon_ko.
        lang = "_ko";

        m_sprTitle = this.transform.Find("BasePanel/Sprite_Title").gameObject.GetComponent<UISprite>();
        m_sprTitle.spriteName = "charge" + lang;

        m_sprCony = this.transform.Find("BasePanel/BuySlot_1").gameObject.GetComponent<UISprite>();
        m_sprCony.spriteName = "shop_icon" + lang;
        
        m_sprGem = this.transform.Find("BasePanel/BuySlot_2").gameObject.GetComponent<UISprite>();
        m_sprGem.spriteName = "shop_icon" + lang;

        // Opened with the grow animation after registering with PopupUIManager above; ClickClose
        // unregisters it.
        PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject);
    }

    /// <summary>
    /// The button sprite follows the price currency, not the slot: Coin shows btn_cony, Gem shows
    /// btn_gem, and any other type leaves the sprite as it is. The child label shows the price
    /// through Extern.GetByTheThousands.
    /// </summary>
    void ChangeBtnImg(UIButton btn, int idx)
    {
        switch (m_shopInfo[idx].Price.Type)
        {
            case MoneyTypes.Coin:
                btn.normalSprite = "btn_cony";
                break;
            case MoneyTypes.Gem:
                btn.normalSprite = "btn_gem";
                break;
        }    

        UILabel label = btn.GetComponentInChildren<UILabel>();
        label.text = Extern.GetByTheThousands(m_shopInfo[idx].Price.Value);
    }

    //창 닫기
    public void ClickClose()
    {
        // OnDestroy then clears _instance, so the next GetClass call loads a fresh popup.
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        Destroy(this.gameObject);

        Sound.Play(SND.SELECT_BT_SND);
    }

    void Release()
    {
        ClickClose();
    }

    private void BuyTicketWithCony()
    {
        // The request is sent only from the confirm callback.
        GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), SendTicketWithCony);
    }

    private void BuyTicketWithGem()
    {
        GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), SendTicketWithGem);
    }

    void SendTicketWithCony()
    {
        // The Cony slot is checked against the Coin balance and slot 0's price; a short balance
        // shows an OK box instead of sending.
        if (ModelManager.Instance.GetUserData().Coin >= m_shopInfo[0].Price.Value)
        {
            SendBuyPacket(0);
        }
        else
        {
            DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
            popup.ShowOkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null, false);
            Sound.Play(SND.LACK_SND);
        }
    }
    void SendTicketWithGem()
    {
        if (ModelManager.Instance.GetUserData().Gem >= m_shopInfo[1].Price.Value)
        {
            SendBuyPacket(1);
        }
        else
        {
            DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
            popup.ShowOkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null, false);
            Sound.Play(SND.LACK_SND);
        }
    }

    void SendBuyPacket(int idx)
    {
        // The product is identified by the chosen slot's ProductID and Version; the reply goes to
        // RecvBuyPacket.
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(m_shopInfo[idx].ProductID, "product_id");
        request.JsonInsertString(m_shopInfo[idx].Version, "version");

        request.DoneFun = RecvBuyPacket;
        request.m_nCmd = Cmds.BUY_RANKING_TICKET;
        VirtualServer.Instance.PushPacket(request);
    }
    void RecvBuyPacket(SimpleJSON.JSONNode response, Errors error)
    {
        // An error reply returns here without any message or refresh.
        if (error != Errors.OK)
        {
            return;
        }
        UserMoneyUI.Instance.UpdateUserMoney(true);

        DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f);

        SendLogForBuyTick();
    }

    void SendLogForBuyTick()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Clear();

        param.Add("LogNo", "30118");
        param.Add("UseCoin", 0);
        param.Add("GainCoin", 0);
        param.Add("GainpCoin", 0);
        param.Add("UseGem", 0);
        param.Add("GainGem", 0);
        param.Add("GainpGem", 0);
        param.Add("UseVitamin", "0");
        param.Add("GainVitamin", 0);
        param.Add("GainpVitamin", 0);
        param.Add("GainTiara", 0);
        param.Add("GainpTiara", 0);
        param.Add("UseTiara", 0);
        param.Add("GainTicket", 0);
        param.Add("UseTicket", 0);

        param.Add("BeforeHair", string.Empty);
        param.Add("BeforeEye", string.Empty);
        param.Add("BeforeBody", string.Empty);
        param.Add("BeforeShoulder", string.Empty);

        param.Add("MailSender", string.Empty);
        param.Add("MailMessage", string.Empty);
        param.Add("Content", string.Empty);

        param.Add("Product_ID", string.Empty);
        param.Add("Result", 0);
        param.Add("ETC", string.Empty);

        param.Add("GainMedal", 0);
        // Without leaderboard info the medal count is logged as 0.
        if (RankingEvent.Instance.m_myLeaderBoardInfo == null)
            param.Add("Medal", 0);
        else
            param.Add("Medal", RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount);

        param.Add("UseChefTicket", 0);
        // The gain is the current ticket count minus the saved base, read when the log is built: 5
        // before and 8 now gives 3.
        param.Add("GainChefTicket", (ModelManager.Instance.GetUserData().RankingTicket - m_nBaseTickCount));
        param.Add("ChefTicket", ModelManager.Instance.GetUserData().RankingTicket);

        KochavaManager.Instance.SendEvent("Buy CHEF Ticket", param);

        // Moving the base up lets a second purchase in the same popup report only its own gain,
        // for example 8 to 11 gives 3 again.
        m_nBaseTickCount = ModelManager.Instance.GetUserData().RankingTicket;
    }
}
