/*
 * Shows a special promotion purchase popup and runs its purchase in two steps: a SHOP_INFO server
 * request returns a payload, then the platform store purchase runs through IAP with SuccessBuy as
 * its callback. One flag, _IsWaitServerResponse, is set while either step is pending, and the buy
 * and close handlers do nothing while it is set. A "Purchasing" overlay is shown for each step and
 * removed when that step answers. Init must run before any handler, since it fills m_CurShop and
 * builds the prefab that owns the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using JsonFx.Json;


public class CheerUpShopPopup : MonoBehaviour
{
    /// <summary>
    /// Static singleton reference. OnDestroy resets it, so the next Instance access finds or
    /// creates a fresh component.
    /// </summary>
    private static CheerUpShopPopup _instance = null;

    private GameObject objPrefab;

    private InappShopV2 m_CurShop;

    private PurchasingPopup m_PurchasingPopup;

    /// <summary>
    /// True from the moment a server request or store purchase starts until its answer is handled.
    /// ClickBuy, ClickClose and SendPayloadPacket return early while it is set.
    /// </summary>
    private bool _IsWaitServerResponse = false;
    private UIButton m_BuyBtn;

    /// <summary>
    /// Set only on a successful store result. DoneBuy reads it to decide whether the hidden buy
    /// button comes back.
    /// </summary>
    private bool m_SuccessBuy;

    public static CheerUpShopPopup Instance
    {
        get
        {
            // Lazy lookup: an existing component in the scene is reused first, and a new
            // GameObject named CheerUpShopPopup is created to host one only if none is found.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(CheerUpShopPopup)) as CheerUpShopPopup;
                if (!_instance)
                {
                    GameObject container = new GameObject();
                    container.name = "CheerUpShopPopup";
                    _instance = container.AddComponent(typeof(CheerUpShopPopup)) as CheerUpShopPopup;
                }
            }

            return _instance;
        }
    }

    public static bool IsCreatedInstance()
    {
        // Unlike Instance, this reads the static field without creating anything, so callers can
        // test whether a popup exists without side effects.
        if (_instance == null)
        {
            return false;
        }
        return true;
    }

    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }

    public void Init()
    {
        // The promotion is read once here, and all later purchase requests and log events use this
        // stored reference.
        m_CurShop = GameExtern.Instance.SpecialPromotion;

        // Clearing first leaves this popup as the only one registered with the manager.
        PopupUIManager.Instance.Clear();
        PopupUIManager.Instance.AddPopup(gameObject);

        CreatePopup();
    }

    void CreatePopup()
    {
        string productid = string.Empty;

        // The prefab name is the product id with a "_Ko" suffix, so product "p1" loads the "p1_Ko"
        // prefab from the "interface" bundle.
        productid = string.Format("{0}_Ko", m_CurShop.ProductId);

        objPrefab = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", productid));

        GameObject root = GameObject.Find("UI Root");
        // Parented under the scene's "UI Root" object with unit scale so it renders inside the UI
        // hierarchy.
        objPrefab.transform.parent = root.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        UIButton[] buts = objPrefab.GetComponentsInChildren<UIButton>();
        // Buttons are matched by object name, and only "CloseBtn" and "BuyBtn" get handlers. The
        // buy button is kept so its visibility can be toggled during a purchase, and its normal
        // sprite is replaced by a fixed sprite name.
        foreach (UIButton btn in buts)
        {
            if (btn.name.Equals("CloseBtn"))
                btn.onClick.Add(new EventDelegate(ClickCloseWithXButton));
            if (btn.name.Equals("BuyBtn"))
            {
                m_BuyBtn = btn;
                btn.onClick.Add(new EventDelegate(ClickBuy));
                btn.normalSprite = "btn_5500";
            }
        }

        // Only the first label found in the prefab receives the font and the sale text.
        UILabel text = objPrefab.GetComponentInChildren<UILabel>();
        text.trueTypeFont = Config.Instance.FONT;
        text.text = Extern.GetMsg("CHEERUP_SALE1");
    }

    //----------------------------------------------------------------------
    // 창닫기 버튼
    //----------------------------------------------------------------------
    void ClickCloseWithXButton()
    {
        // The X button asks for confirmation first, and ClickClose runs only if the user confirms.
        GameExtern.ConfirmBox(Extern.GetMsg("CHEERUP_SALE2"), ClickClose);
    }

    void ClickClose()
    {
        if (_IsWaitServerResponse == true)
            return;

        Release();
    }

    void Release()
    {
        // Clearing the shared promotion means a later Init would read null into m_CurShop.
        GameExtern.Instance.SpecialPromotion = null;

        PopupUIManager.Instance.RemoveObject(gameObject);

        Destroy(objPrefab);
        Destroy(gameObject);
    }

    void ClickBuy()
    {
        if (_IsWaitServerResponse == true)
            return;

        SendPayloadPacket();
    }

    public void SuccessBuy(JSONNode json)
    {
        // The store-step overlay is removed before anything else, including the early return on a
        // null response.
        DeletePurchasingPopup();

        if (json == null)
            return;

        // The store response carries its outcome as an integer "result" field, which is cast to
        // Errors and compared.
        Errors nErrorCode = (Errors)json["result"].AsInt;

        if (nErrorCode == Errors.NO_ERROR)
        {
            Sound.Play(SND.ITEM_BUY_SND);

            UserMoneyUI.Instance.UpdateUserMoney();

            DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2f);

            Dictionary<string, object> param1 = new Dictionary<string, object>(); ;

            param1.Clear();
            param1.Add("Current Thema", GameExtern.Instance.GetAreaString());

            // Log Event 전송
            GameLog.Instance.LogEvent("CheerUp Store Buy", param1);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Clear();
            parameters.Add("LogNo", "30103");
            parameters.Add("UseCoin", 0);
            parameters.Add("GainCoin", 0);
            parameters.Add("GainpCoin", m_CurShop.ConyCount);
            parameters.Add("UseGem", 0);
            parameters.Add("GainGem", 0);
            parameters.Add("GainpGem", m_CurShop.GemCount);
            parameters.Add("UseVitamin", "0");
            parameters.Add("GainVitamin", 0);
            parameters.Add("GainpVitamin", m_CurShop.EnergyFreeTime);
            parameters.Add("GainTiara", 0);
            parameters.Add("GainpTiara", m_CurShop.TiaraCount);
            parameters.Add("UseTiara", 0);
            parameters.Add("GainTicket", 0);
            parameters.Add("UseTicket", 0);
            parameters.Add("BeforeHair", string.Empty);
            parameters.Add("BeforeEye", string.Empty);
            parameters.Add("BeforeBody", string.Empty);
            parameters.Add("BeforeShoulder", string.Empty);
            parameters.Add("MailSender", string.Empty);
            parameters.Add("MailMessage", string.Empty);
            parameters.Add("Content", KochavaManager.Instance.GetContentName(GameExtern.Instance.AreaItem));
            parameters.Add("Product_ID", m_CurShop.ProductId);
            parameters.Add("Result", 0);
            parameters.Add("ETC", m_CurShop.EventID);
            KochavaManager.Instance.SendEvent("Purchase CheerUp", parameters);

            m_SuccessBuy = true;
            // Release is delayed one second through Invoke by method name. It calls Release
            // directly, so the still-set wait flag does not block it.
            Invoke("Release", 1.0f);
        }
        else
        {
            // On failure the popup stays open, and m_SuccessBuy stays false so DoneBuy brings the
            // buy button back.
            GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));

        }
    }

    public void DoneBuy()
    {
        // Undoes the hide done in RecvPayloadPacket when the purchase did not succeed. It is also
        // the only place here that clears the wait flag once the store step has begun.
        if (m_SuccessBuy == false)
            m_BuyBtn.gameObject.SetActive(true);

        _IsWaitServerResponse = false;
    }

    //----------------------------------------------------------------------
    // Payload의 정보를 얻어온다
    //----------------------------------------------------------------------
    void SendPayloadPacket()
    {
        if (_IsWaitServerResponse == true)
        {
            return;
        }

        // The flag is set before the request goes out, so repeated taps cannot send a second
        // request.
        _IsWaitServerResponse = true;
        CreatePurchasingPopup();

        Sound.Play(SND.SELECT_BT_SND);

        GameObject packet = new GameObject("Request");
        Request request = packet.AddComponent<Request>();

        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(m_CurShop.ProductId, "product_id");
        request.JsonInsertString(m_CurShop.Version, "version");
        request.JsonInsertInt((int)Extern.GetMarket(), "market");
        request.JsonInsertString(m_CurShop.EventID, "event_id");

        // The server answer for SHOP_INFO is delivered to RecvPayloadPacket.
        request.DoneFun = RecvPayloadPacket;
        request.m_nCmd = Cmds.SHOP_INFO;
        VirtualServer.Instance.PushPacket(request);

        Dictionary<string, object> param = new Dictionary<string, object>(); ;

        param.Clear();
        param.Add("Purchase Version", m_CurShop.Version);
        param.Add("Purchase ItemID", m_CurShop.ProductId);

        // Log Event 전송
        GameLog.Instance.LogEvent("Purchase Try", param);
    }

    //----------------------------------------------------------------------
    // Payload의 정보를 얻어온다
    //----------------------------------------------------------------------
    void RecvPayloadPacket(JSONNode response, Errors error)
    {
        // The flag and overlay are reset first, so the ALREADY_BUY and failure branches leave the
        // popup usable again.
        _IsWaitServerResponse = false;
        DeletePurchasingPopup();

        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // The flag is raised again for the store step, with a new overlay, and the buy
                    // button stays hidden until DoneBuy.
                    _IsWaitServerResponse = true;
                    CreatePurchasingPopup();

                    string payload = response["payload"].Value;
                    string productID = response["product_id"].Value;
                    m_BuyBtn.gameObject.SetActive(false);

                    // The server-issued payload and product id are passed to the store, and
                    // SuccessBuy receives the result.
                    IAP.Instance.Purchase(m_CurShop, payload, productID, SuccessBuy);
                }
                break;

            case Errors.ALREADY_BUY:
                {
                    GameExtern.OkBox(Extern.GetMsg("ALREADY_BUY"));
                }
                break;

            default:
                {
                    GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
                }
                break;
        }
    }

    void CreatePurchasingPopup()
    {
        GameObject eventObj = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", "Purchasing"));
        MyAssetBundle.ChangeShader(eventObj);
        m_PurchasingPopup = eventObj.AddComponent<PurchasingPopup>();
        m_PurchasingPopup.Init();
    }

    void DeletePurchasingPopup()
    {
        // Releases the current overlay and drops the reference. Each call pairs with an earlier
        // CreatePurchasingPopup.
        m_PurchasingPopup.Release();
        m_PurchasingPopup = null;
    }

    void SendBuyTestPacket(string payload)
    {
        ModelManager modelManager = ModelManager.Instance;

        GameObject packet = new GameObject("Request");
        Request request = packet.AddComponent<Request>();

        request.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        request.JsonInsertString(payload, "payload");

        request.DoneFun = RecvBuyTestPacket;
        request.m_nCmd = Cmds.SHOP_TESTER;
        VirtualServer.Instance.PushPacket(request);
    }

    void RecvBuyTestPacket(JSONNode response, Errors error)
    {
        DeletePurchasingPopup();
        _IsWaitServerResponse = false;

        if (error == Errors.NO_ERROR)
        {
            UserMoneyUI.Instance.UpdateUserMoney();

            DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2f);

            ClickClose();
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
        }
    }
}
