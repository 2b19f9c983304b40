/*
 * Runs the store's item tabs on one lazily created host. Display shows one of six tab widgets,
 * which are built on first use, cached by StoreTapKind and hidden when another tab is chosen. Each
 * Goods_N button on a tab is bound to ClickGoods. Energy items are paid in gems: after a confirm
 * box and checks on gems and energy, a VITAMIN_SHOP request is sent. Other items first send a
 * SHOP_INFO request for a payload, then go through IAP, which reports back to SuccessBuy.
 * _IsWaitServerResponse and a Purchasing popup cover the wait between those steps.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class StoreDisplayPopup : MonoBehaviour
{
	//#################### Member ####################
	private static StoreDisplayPopup _instance = null;
	//#################### Cache ####################
	private GameObject[] objPrefab = new GameObject[6];
	/// <summary>
	/// Indexed by the number after Goods_, so buttons must be named Goods_0 to Goods_4. The slots
	/// are shared by all tabs, and each newly built tab overwrites them.
	/// </summary>
	private UIButton[] btnGoods = new UIButton[5];
	//#################### Cache ####################
	private StoreTapKind curDisplayKind;
	/// <summary>
	/// Set while a payload request or IAP purchase is pending. While it is set, Display, ClickGoods
	/// and SendPayloadPacket return early.
	/// </summary>
	private bool _IsWaitServerResponse = false;
	/// <summary>
	/// Set only by non-energy clicks. SendPayloadPacket, SuccessBuy and the energy log read it.
	/// </summary>
	private InappShopV2 m_CurShop;
	private int iCurClickIndex = 0;
	private PurchasingPopup m_PurchasingPopup;
	
	public static StoreDisplayPopup Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(StoreDisplayPopup)) as StoreDisplayPopup;
				
				if (!_instance)
				{
					GameObject obj = new GameObject("StoreDisplayPopup");
					_instance = obj.AddComponent(typeof(StoreDisplayPopup)) as StoreDisplayPopup;
				}
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Unlike Instance, this never creates a host.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;

		return true;
	}

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}
	
	public bool IsWait()
	{
		if(_IsWaitServerResponse)
		{
			return true;
		}
		
		return false;
	}

	public void Display(StoreTapKind Kind)
	{
		if(_IsWaitServerResponse)
			return;

		curDisplayKind = Kind;
		_IsWaitServerResponse = false;

		for(int i=0; i<6; i++)
		{
			if(objPrefab[i] != null)
				objPrefab[i].SetActive(false);
		}

		// A tab is built only on its first visit. Later visits reuse it, so grayed sold-out event
		// buttons stay grayed.
		if(objPrefab[(int)Kind] == null)
		{
			CreatePopup(Kind);
		}
		else
		{
			objPrefab[(int)Kind].SetActive(true);
		}
	}
	
	private void CreatePopup(StoreTapKind Kind)
	{
		switch(Kind)
		{
		case StoreTapKind.Energy:
			objPrefab[(int)StoreTapKind.Energy] = Instantiate(MyAssetBundle.LoadPrefab("interface", "EnergyWidget")) as GameObject;
			break;
		case StoreTapKind.Gem:
			objPrefab[(int)StoreTapKind.Gem] = Instantiate(MyAssetBundle.LoadPrefab("interface", "GemWidget")) as GameObject;
			break;
		case StoreTapKind.Coin:
			objPrefab[(int)StoreTapKind.Coin] = Instantiate(MyAssetBundle.LoadPrefab("interface", "CoinWidget")) as GameObject;
			break;
		case StoreTapKind.Tiara:
			objPrefab[(int)StoreTapKind.Tiara] = Instantiate(MyAssetBundle.LoadPrefab("interface", "TiaraWidget")) as GameObject;
			break;
		case StoreTapKind.Package:
			objPrefab[(int)StoreTapKind.Package] = Instantiate(MyAssetBundle.LoadPrefab("interface", "PackageWidget")) as GameObject;
			break;
		case StoreTapKind.Event:
			objPrefab[(int)StoreTapKind.Event] = Instantiate(MyAssetBundle.LoadPrefab("interface", "EventWidget")) as GameObject;
			break;
		}
		MyAssetBundle.ChangeShader(objPrefab[(int)Kind]);
		// Parents the tab under the store panel with unit scale.
		objPrefab[(int)Kind].transform.parent = StorePopupBase.Instance._UIPanel.transform;
		objPrefab[(int)Kind].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		if(Kind == StoreTapKind.Energy)
		{
			Vector3 pos = Vector3.zero;
			UILabel label = objPrefab[(int)Kind].GetComponentInChildren<UILabel>();
			label.trueTypeFont = Config.Instance.FONT;
			// Inserts the max-energy setting into the explanation text, using the first UILabel
			// found in the widget.
			label.text = string.Format(Extern.GetMsg("ENERGY_SHOP_EXPLANATION"), JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy));
		}
		
		UIButton[] Buttons = objPrefab[(int)Kind].GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in Buttons)
		{
			if(btn.name.Contains("Goods_"))
			{
				// Parses the index from the name, so Goods_3 gives 3. A non-numeric suffix makes
				// Convert.ToInt32 throw a FormatException.
				int iIndex = Convert.ToInt32(btn.name.Replace("Goods_", string.Empty));
				btnGoods[iIndex] = btn;
				
				string iconName = GetIconName(Kind, iIndex);
				UITexture texture = btn.gameObject.GetComponent<UITexture>();
				
				// An icon name shorter than two characters means the slot is empty. A filled slot
				// loads the icon plus _google from the shop bundle for the lowercased language, so
				// icon gem_01 loads gem_01_google.
				if(iconName.Length > 1)
				{
					texture.mainTexture = MyAssetBundle.LoadTexture("shop_"+Config.Instance.LANGUAGE.ToString().ToLower(), iconName+"_google");
					
					if (Kind == StoreTapKind.Event && IsSoldOut(iIndex))
						DisableEventButton(iIndex);
					
				}
				else
				{
					// Only empty Event slots lose their collider; empty slots on other tabs stay
					// clickable.
					if (Kind == StoreTapKind.Event)
					{
						btn.GetComponent<BoxCollider>().enabled = false;
					}
				}
				
				// NGUI resolves ClickGoods by its name and passes the button's GameObject as the
				// argument, so renaming ClickGoods breaks the binding.
				EventDelegate evt = new EventDelegate(this, "ClickGoods");
				evt.parameters[0] = new EventDelegate.Parameter();
				evt.parameters[0].obj = btn.gameObject;
				evt.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(btn.onClick, evt);
			}
		}
	}
	
	/// <summary>
	/// Reads the Icon of the item at Index in the kind's display list. Only the Event lookup is
	/// guarded: if it fails, the result is an empty string, which CreatePopup treats as an empty
	/// slot.
	/// </summary>
	private string GetIconName(StoreTapKind Kind, int Index)
	{
		string retStr = string.Empty;
		switch(Kind)
		{
		case StoreTapKind.Energy:
			List<EnergyShop> listEnergyShop = JsonParse.Instance.GetEnergyShopDisplayV2();
			retStr = listEnergyShop[Index].Icon;
			break;
		case StoreTapKind.Gem:
			List<InappShopV2> listGemShop = JsonParse.Instance.GetGemShopDisplayV2();
			retStr = listGemShop[Index].Icon;
			break;
		case StoreTapKind.Coin:
			List<InappShopV2> listCoinShop = JsonParse.Instance.GetCoinShopDisplayV2();
			retStr = listCoinShop[Index].Icon;
			break;
		case StoreTapKind.Tiara:
			List<InappShopV2> listTiaraShop = JsonParse.Instance.GetTiaraShopDisplayV2();
			retStr = listTiaraShop[Index].Icon;
			break;
		case StoreTapKind.Package:
			List<InappShopV2> listSpcialShop = JsonParse.Instance.GetSpcialShopDisplayV2();
			retStr = listSpcialShop[Index].Icon;
			break;
		case StoreTapKind.Event:
			try
			{
				List<InappShopV2> listSpcialEventShop = JsonParse.Instance.GetEventShopDisplayV2();
				retStr = listSpcialEventShop[Index].Icon;
			}
			catch(System.Exception e)
			{

			}
			break;
		}
		return retStr;
	}
	
	bool IsSoldOut(int Index)
	{
		// If the lookup fails, the item counts as not sold out.
		try
		{
			InappShopV2 shopItem = JsonParse.Instance.GetEventShopDisplayV2(Index);
			return ModelManager.Instance.GetUserData().IsSoldOutSpecialEvent(shopItem.EventID, shopItem.ProductId);
		}
		catch( System.Exception e)
		{
			
		}
			
		return false;
	}
	
	public void DisableEventButton(int Index)
	{
		// Finds the button again by its exact name, including inactive children. First throws if
		// there is no match. It then turns off the button and its collider and gives its texture
		// the Unlit/Gray shader.
		btnGoods[Index] = objPrefab[(int)StoreTapKind.Event].GetComponentsInChildren<UIButton>(true).First(b => b.name == "Goods_" + Index);
		btnGoods[Index].enabled = false;
		
		btnGoods[Index].gameObject.GetComponent<BoxCollider>().enabled = false;
		UITexture texture = btnGoods[Index].gameObject.GetComponent<UITexture>();
		Shader shader = Shader.Find("Unlit/Gray");
		texture.shader = shader;
	}
	
	private void ClickGoods(GameObject objButton)
	{
		if(_IsWaitServerResponse)
		{
			return;
		}
		
		// The same name parsing as in CreatePopup, so Goods_2 gives index 2.
		iCurClickIndex = Convert.ToInt32(objButton.name.Replace("Goods_", string.Empty));
		
		switch(curDisplayKind)
		{
		case StoreTapKind.Energy:
			// Energy goes through the confirm box to BuyOk and returns before m_CurShop is set.
			GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), new PopupCallBackFunc(BuyOk));
			return;
		case StoreTapKind.Gem:
			m_CurShop = JsonParse.Instance.GetGemShopDisplayV2(iCurClickIndex);
			break;
		case StoreTapKind.Coin:
			m_CurShop = JsonParse.Instance.GetCoinShopDisplayV2(iCurClickIndex);
			break;
		case StoreTapKind.Tiara:
			m_CurShop = JsonParse.Instance.GetTiaraShopDisplayV2(iCurClickIndex);
			break;
		case StoreTapKind.Package:
			m_CurShop = JsonParse.Instance.GetSpcialShopDisplayV2(iCurClickIndex);
			break;
		case StoreTapKind.Event:
			try
			{
				m_CurShop = JsonParse.Instance.GetEventShopDisplayV2(iCurClickIndex);
			}
			catch(System.Exception e)
			{
				// If the event item lookup fails, the click does nothing.
				return;
			}
			break;
		}

		// A logged-in user sends the request at once. Otherwise SendPayloadPacket runs only as the
		// confirm box callback.
		if (ObnenixSDKManager.Instance.Login)
		{
			SendPayloadPacket();
		}
		else
		{
			GameExtern.ConfirmBox("게스트 계정으로 구매를 하면 게임 삭제나 기기변동, 휴대폰 초기화 시 구매 데이터가 사라질 수 있습니다.\n(다른 기기에서 컨텐츠를 이용하려면 계정 연동이 필요합니다)", new PopupCallBackFunc(SendPayloadPacket));
		}
		return;
	}
	
	private void BuyOk()
	{
		// For example, 5 gems against a price of 10 shows the not-enough-gem message.
		if(ModelManager.Instance.GetUserData().Gem < JsonParse.Instance.GetEnergyShopDisplayV2(iCurClickIndex).Price)
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"));
		}	
		else
		{
			
			int maxEnergy = JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy);
			// The purchase is refused when energy equals the maximum or IsFreeTime is set.
			if(ModelManager.Instance.GetUserData().Energy == maxEnergy || ModelManager.Instance.GetUserData().IsFreeTime)
			{
				GameExtern.OkBox(Extern.GetMsg("ENERGY_SHOP_EXPLANATION_FULL"));
			}
			else
			{
				BuyEnergy();
			}
		}
	}
	
	private void BuyEnergy()
	{
		// Fetches the same display entry again by the index saved at click time.
		EnergyShop eShop = JsonParse.Instance.GetEnergyShopDisplayV2(iCurClickIndex);
		
		SendBuyVitaminPacket(eShop.ProductId, eShop.Version);
	}
	
	/// <summary>
	/// Destroys every cached tab and then the host; OnDestroy then clears the singleton.
	/// </summary>
	public void Release()
	{
		for(int i=0; i<6; i++)
		{
			if(objPrefab[i] != null)
				Destroy(objPrefab[i]);
		}
		
		Destroy(this.gameObject);
	}

// ##################################################################
// 에너지 구매
// ##################################################################
	private void SendBuyVitaminPacket(string product_id, string version)
	{
		// The energy path neither sets the wait flag nor shows the Purchasing popup.
		Sound.Play(SND.SELECT_BT_SND);
		
		GameObject obj = new GameObject("Request");
		Request req = obj.AddComponent<Request>();
		
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(product_id, "product_id");
		req.JsonInsertString(version, "version");
		
		// The request object carries the session key, product and version. The server reply comes
		// back through RecvBuyVitaminPacket.
		req.DoneFun = new DoneFunc(RecvBuyVitaminPacket);
		
		req.m_nCmd = Cmds.VITAMIN_SHOP;
		VirtualServer.Instance.PushPacket(req);
	}
	
	private void RecvBuyVitaminPacket(SimpleJSON.JSONNode response, Errors error)
	{
		switch(error)
		{
		case Errors.NO_ERROR:
			
			UserMoneyUI.Instance.UpdateUserMoney(true);
			StorePopupBase.Instance.SetBuySuccessAction();
			
			DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f, 0);

			EnergyShop eShop = JsonParse.Instance.GetEnergyShopDisplayV2(iCurClickIndex);
			
			var data = new Dictionary<string, object>();
			data.Clear();
			data.Add("LogNo", "30104");			//로그NO
			data.Add("UseCoin", 0);				//소진벌스(사용후잔고)
			data.Add("GainCoin", 0);			//보유벌스
			data.Add("GainpCoin", 0);			//증감벌스
			data.Add("UseGem", 0);				//소진샤인스톤(사용후잔고)
			data.Add("GainGem", 0);				//보유샤인스톤
			data.Add("GainpGem", 0);			//증감샤인스톤
			data.Add("UseVitamin", "0");		//소진하트
			data.Add("GainVitamin", 0);			//보유하트
			// Logs the item's FreeTime as the energy change.
			data.Add("GainpVitamin", eShop.FreeTime);	//증감하트
			data.Add("GainTiara", 0);			//보유티아라
			data.Add("GainpTiara", 0);			//증감티아라
			data.Add("UseTiara", 0);			//소진티아라(사용후잔고)
			data.Add("GainTicket", 0);			//보유뽑기권
			data.Add("UseTicket", 0);			//소진뽑기권(사용후잔고)
			data.Add("BeforeHair", string.Empty);		//보유했었던 헤어(탈의직전)
			data.Add("BeforeEye", string.Empty);		//보유했었던 눈(탈의직전)
			data.Add("BeforeBody", string.Empty);		//보유했었던 몸(탈의직전)
			data.Add("BeforeShoulder", string.Empty);		//보유했었던 어깨(탈의직전))
			data.Add("MailSender", string.Empty);		//우편 보낸사람
			data.Add("MailMessage", string.Empty);		//우편 제목
			data.Add("Content", string.Empty);			//우편 내용
			data.Add("Product_ID", eShop.ProductId);	//아이템 코드
			data.Add("Result", 0);				//결과(1:성공, 0:실패)
			// m_CurShop is set only by non-energy clicks, so ETC is added only after one of those
			// and carries that item's EventID.
			if(m_CurShop != null)
				data.Add("ETC", m_CurShop.EventID);						//기타: 이벤트 ID

			KochavaManager.Instance.SendEvent("Purchase Vitamin", data);
			break;
		case Errors.NOT_ENOUGHT_GEM:
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"));
			break;
		// Any other error is ignored without a message.
		default:
			break;
		}
	}

	private void SendPayloadPacket()
	{
		// This guard stops a second request while one is pending, such as a double tap or a
		// confirm box callback.
		if(_IsWaitServerResponse)
			return;

		_IsWaitServerResponse = true;

		// The flag and popup are set before sending, and RecvPayloadPacket removes the popup, so
		// every send must be paired with exactly one reply.
		CreatePurchasingPopup();

		Sound.Play(SND.SELECT_BT_SND);
		
		GameObject obj = new GameObject("Request");
		Request req = obj.AddComponent<Request>();
		
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(m_CurShop.ProductId, "product_id");
		req.JsonInsertString(m_CurShop.Version, "version");
		// The market is sent as the integer value of Extern.GetMarket().
		req.JsonInsertInt((int)Extern.GetMarket(), "market");
		req.JsonInsertString(m_CurShop.EventID, "event_id");
		
		req.DoneFun = new DoneFunc(RecvPayloadPacket);
		
		req.m_nCmd = Cmds.SHOP_INFO;
		VirtualServer.Instance.PushPacket(req);

		GameAnalyticsManager.Instance.GAPurchaseNormalLog("click purchase");

		var data = new Dictionary<string, object>();
		data.Clear();
		data.Add("Purchase Version", m_CurShop.Version);
		data.Add("Purchase ItemID", m_CurShop.ProductId);
		GameLog.Instance.LogEvent("Purchase Try", data);
	}
	
	private void RecvPayloadPacket(SimpleJSON.JSONNode response, Errors error)
	{
		// Clears the wait state for every reply. Both the flag and a new popup are then restored
		// on success for the IAP stage.
		_IsWaitServerResponse = false;
		DeletePurchasingPopup();

		switch(error)
		{
			case Errors.NO_ERROR:
				_IsWaitServerResponse = true;
				CreatePurchasingPopup();

				string sPayload = response["payload"].Value;
				string product_id = response["product_id"].Value;

				// Passes the payload and product_id from the response to IAP, with SuccessBuy as
				// the callback.
				IAP.Instance.Purchase(m_CurShop, sPayload, product_id, new IapFunc(this.SuccessBuy));
				break;
				
			case Errors.ALREADY_BUY:
				GameExtern.OkBox(Extern.GetMsg("ALREADY_BUY"));
				break;
			default:
				GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
				break;
		}
	}
	
	public void SuccessBuy(JSONNode json)
	{
		// Removes the popup but leaves the wait flag set; only DoneBuy clears it on this path.
		DeletePurchasingPopup();
		if(json == null)
			return;

		// The result field is read as an integer and cast to Errors.
		Errors error = (Errors)json ["result"].AsInt;
		
		if(error == Errors.NO_ERROR)
		{
			Sound.Play(SND.ITEM_BUY_SND);
			
			if(curDisplayKind == StoreTapKind.Event)
				DisableEventButton(iCurClickIndex);
			UserMoneyUI.Instance.UpdateUserMoney(true);
			StorePopupBase.Instance.SetBuySuccessAction();
			
			DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f, 0);

			GameAnalyticsManager.Instance.GAPurchaseNormalSuccess(curDisplayKind, m_CurShop.ProductId);
			GameAnalyticsManager.Instance.GAPurchaseNormalLog("purchase succeed");

			var data = new Dictionary<string, object>();
			data.Clear();
			data.Add("Purchase Kind", curDisplayKind.ToString());
			GameLog.Instance.LogEvent("Purchase Success", data);

			var purchaseData = new Dictionary<string, object>();
			purchaseData.Clear();
			purchaseData.Add("LogNo", "30103");				//로그NO
			purchaseData.Add("UseCoin", 0);					//소진벌스(사용후잔고)
			purchaseData.Add("GainCoin", 0);				//보유벌스
			purchaseData.Add("GainpCoin", m_CurShop.ConyCount);			//증감벌스
			purchaseData.Add("UseGem", 0);					//소진샤인스톤(사용후잔고)
			purchaseData.Add("GainGem", 0);					//보유샤인스톤
			purchaseData.Add("GainpGem", m_CurShop.GemCount);				//증감샤인스톤
			purchaseData.Add("UseVitamin", "0");			//소진하트
			purchaseData.Add("GainVitamin", 0);				//보유하트
			purchaseData.Add("GainpVitamin", m_CurShop.EnergyFreeTime);			//증감하트
			purchaseData.Add("GainTiara", 0);				//보유티아라
			purchaseData.Add("GainpTiara", m_CurShop.TiaraCount);				//증감티아라
			purchaseData.Add("UseTiara", 0);				//소진티아라(사용후잔고)
			purchaseData.Add("GainTicket", 0);				//보유뽑기권
			purchaseData.Add("UseTicket", 0);				//소진뽑기권(사용후잔고)
			purchaseData.Add("BeforeHair", string.Empty);			//보유했었던 헤어(탈의직전)
			purchaseData.Add("BeforeEye", string.Empty);			//보유했었던 눈(탈의직전)
			purchaseData.Add("BeforeBody", string.Empty);			//보유했었던 몸(탈의직전)
			purchaseData.Add("BeforeShoulder", string.Empty);		//보유했었던 어깨(탈의직전))
			purchaseData.Add("MailSender", string.Empty);			//우편 보낸사람
			purchaseData.Add("MailMessage", string.Empty);			//우편 제목
			purchaseData.Add("Content", string.Empty);				//우편 내용
			purchaseData.Add("Product_ID", m_CurShop.ProductId);		//아이템 코드
			purchaseData.Add("Result", 0);					//결과(1:성공, 0:실패)
			purchaseData.Add("ETC", string.Empty);						//기타

			// Energy has no case here, so no per-kind event is sent for it.
			switch(curDisplayKind)
			{
			case StoreTapKind.Coin:
				KochavaManager.Instance.SendEvent("Purchase Cony", purchaseData);
				break;
			case StoreTapKind.Gem:
				KochavaManager.Instance.SendEvent("Purchase Gem", purchaseData);
				break;
			case StoreTapKind.Tiara:
				KochavaManager.Instance.SendEvent("Purchase Tiara", purchaseData);
				break;
			case StoreTapKind.Package:
				KochavaManager.Instance.SendEvent("Purchase Package", purchaseData);
				break;
			case StoreTapKind.Event:
				KochavaManager.Instance.SendEvent("Purchase Event", purchaseData);
				break;
			}
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
		}
	}
	
	/// <summary>
	/// This is the only method that clears the wait flag after SuccessBuy.
	/// </summary>
	public void DoneBuy()
	{
		_IsWaitServerResponse = false;
	}
	
	/// <summary>
	/// Sends a payload with the SHOP_TESTER command. RecvBuyTestPacket then removes the popup,
	/// clears the flag and runs the same success steps as SuccessBuy, but without the event logs.
	/// </summary>
	private void SendBuyTestPacket(string payload)
	{
		ModelManager mManager = ModelManager.Instance;
		
		GameObject obj = new GameObject("Request");
		Request req = obj.AddComponent<Request>();
		
		req.JsonInsertString(mManager.GetSessionKey(), "session_key");
		req.JsonInsertString(payload, "payload");
		
		req.DoneFun = new DoneFunc(RecvBuyTestPacket);
		
		req.m_nCmd = Cmds.SHOP_TESTER;
		VirtualServer.Instance.PushPacket(req);
	}
	
	private void RecvBuyTestPacket(SimpleJSON.JSONNode response, Errors error)
	{
		DeletePurchasingPopup();
		_IsWaitServerResponse = false;
		switch(error)
		{
		case Errors.NO_ERROR:
			if(curDisplayKind == StoreTapKind.Event)
				DisableEventButton(iCurClickIndex);
			UserMoneyUI.Instance.UpdateUserMoney(true);
			StorePopupBase.Instance.SetBuySuccessAction();
			
			DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f, 0);
			
			GameAnalyticsManager.Instance.GAPurchaseNormalSuccess(curDisplayKind, m_CurShop.ProductId);
			GameAnalyticsManager.Instance.GAPurchaseNormalLog("purchase succeed");
			break;
		default:
			GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
			break;
		}
	}

	private void CreatePurchasingPopup()
	{
		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab("interface", "Purchasing")) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		// The field holds only the latest popup, so each create must be matched by one
		// DeletePurchasingPopup.
		m_PurchasingPopup = obj.AddComponent<PurchasingPopup>();
		m_PurchasingPopup.Init();
	}

	private void DeletePurchasingPopup()
	{
		// A popup must exist here, because Release is called on the field without a null check.
		m_PurchasingPopup.Release();
		m_PurchasingPopup = null;
	}
}
