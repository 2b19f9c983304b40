/*
 * Runs a special-store popup that sells up to three in-game items for gems and starter packages
 * through in-app purchase. Init loads the item and package lists, builds the UI from a prefab and
 * starts an open animation whose end callback unlocks input. Item buys go from ClickItemBuy
 * through a confirm box, BuyOk and SendBuyPacket to RecvBuyItemPacket. Package buys go from
 * ClickPackage through BuyPackage, SendPayloadPacket and RecvPayloadPacket to
 * IAP.Instance.Purchase, which reports back to SuccessBuy. The flags isOpenCompleted and
 * isWaitServerResponse gate every click so nothing fires before the popup opens or while a request
 * is pending.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class SpecialStorePopup : MonoBehaviour
{
	//-------------------------------------------------
	private static SpecialStorePopup _instance = null;
	public static SpecialStorePopup Instance
	{
		// Finds an existing component in the scene first and only creates a new GameObject when
		// none is found, so reading Instance never returns null.
		get
		{
			if(_instance == null)
			{
				_instance 			= FindObjectOfType(typeof(SpecialStorePopup)) as SpecialStorePopup;
				
				if(_instance == null)
				{
					GameObject obj 	= new GameObject( "SpecialStorePopup" );
					_instance 		= obj.AddComponent(typeof(SpecialStorePopup)) as SpecialStorePopup;
				}
			}
			return _instance;
		}
	}

	void OnDestroy() 
	{
		// Clearing the static reference lets the next Instance read or IsCreatedInstance call see
		// that no popup exists.
		_instance = null;
		objPrefab = null;
	}
	
	/// <summary>
	/// Unlike Instance, this only checks the static field and never creates a popup.
	/// </summary>
	public static bool IsCreatedInstance()
	{ 
		if(_instance == null) 
		{ 
			return false; 
		}
		
		return true;
	}
	//-------------------------------------------------
	const int MAX_SPECIAL_ITEM_COUNT = 3;
	GameObject objPrefab;

	UIWidget widgetBg;
	/// <summary>
	/// Each per-item array is indexed by the number after "SpecialItem_" in the prefab names, so
	/// those names must run 0 to 2.
	/// </summary>
	UIButton[] btnItemBg = new UIButton[MAX_SPECIAL_ITEM_COUNT];
	UIButton[] btnItemBuy = new UIButton[MAX_SPECIAL_ITEM_COUNT];
	UITexture[] textureItemBg = new UITexture[MAX_SPECIAL_ITEM_COUNT];
	UITexture[] textureIcon = new UITexture[MAX_SPECIAL_ITEM_COUNT];
	UITexture[] texturePriceBg = new UITexture[MAX_SPECIAL_ITEM_COUNT];
	UISprite[] sprShadow = new UISprite[MAX_SPECIAL_ITEM_COUNT];
	UISprite[] sprHelp = new UISprite[MAX_SPECIAL_ITEM_COUNT];
	UILabel[] labelItemExplain = new UILabel[MAX_SPECIAL_ITEM_COUNT];
	UILabel[] labelItemName = new UILabel[MAX_SPECIAL_ITEM_COUNT];
	UILabel[] labelItemPrice = new UILabel[MAX_SPECIAL_ITEM_COUNT];
	List<InGameItemShop> listInGameItemShop;
	UILabel labelBuyExplain;

	//----------------------------------------
	UIButton[] btnPackageBuy = new UIButton[2];
	InappShopV2 m_CurShop;
	List<InappShopV2> listStartPack;
	/// <summary>
	/// Stays false until the open animation calls EndOpen. Every click handler returns early while
	/// it is false.
	/// </summary>
	bool isOpenCompleted = false;
	/// <summary>
	/// Set while a server request or store purchase is pending, so repeated taps cannot send a
	/// second request.
	/// </summary>
	bool isWaitServerResponse = false;

	/// <summary>
	/// Remembered between the request and its response callback, which uses it to pick the row to
	/// grey out.
	/// </summary>
	int iCurClickItemIndex = 0;
	int iCurClickPackageIndex = 0;

	PurchasingPopup						m_PurchasingPopup = null;

  Dictionary<string, object> logParams = new Dictionary<string, object>();

	//---------------------------------------
	
	public void Init()
	{
		isOpenCompleted = false;
		isWaitServerResponse = false;
		
		UserMoneyUI.Instance.UpdateUserMoney();
		
		PopupUIManager.Instance.AddPopup(gameObject);
		// Both lists depend on the current area. CreatePopup reads items 0 to 2 and a package
		// entry for every Package_ button, so both lists must be at least that long.
		listInGameItemShop = JsonParse.Instance.GetInGameItemShopDisplay(GameExtern.Instance.AreaItem);
		listStartPack = JsonParse.Instance.GetStarterPackDisplay(GameExtern.Instance.AreaItem);
		
		CreatePopup();
		
		UIWidget[] listWidget = objPrefab.GetComponentsInChildren<UIWidget>();
		
		foreach(UIWidget widget in listWidget)
		{
			// If no widget is named "Bg", no open animation starts, EndOpen is never called and
			// the popup ignores all clicks, including close.
			if(widget.name.Equals("Bg"))
			{
				widgetBg = widget;
				
				// The grow animation calls EndOpen by name on this GameObject when it finishes.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
				break;
			}
		}
		
		GameAnalyticsManager.Instance.GAPurchaseSpecialLog("shop page show");
	}
	
	void EndOpen()
	{
		isOpenCompleted = true;
	}
	
	void CreatePopup()
	{
        // The prefab is loaded from Resources and parented under the object named "UI Root", which
        // must exist or the parenting step throws.
        objPrefab = Instantiate(Resources.Load("Over100/StageUI/SpecialStorePopup")) as GameObject;
		
		GameObject objUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objPrefab.transform.localPosition = new Vector3(0.0f, -80.0f, 1.0f);
		
		//----------------------------
		UIButton[] listBtn = objPrefab.GetComponentsInChildren<UIButton>();
		
		foreach(UIButton btn in listBtn)
		{
			if(btn.name.Equals("CloseBtn"))
			{
				btn.onClick.Add( new EventDelegate(ClickClose));
			}
			else if(btn.name.Contains("Package_"))
			{
				// The name suffix is parsed as the index, for example "Package_1" gives 1. A
				// suffix that is not a number throws, and anything above 1 falls outside
				// btnPackageBuy.
				int iIndex = Convert.ToInt32(btn.name.Replace("Package_", string.Empty));
				
				btnPackageBuy[iIndex] = btn;
				
				UITexture textureTemp = btn.gameObject.GetComponent<UITexture>();
				
				string strIcon = string.Empty;
				// The package icon is a format string filled with the lowercased language name
				// plus "_google". For example, if Icon is "pack_{0}" and the language prints as
				// "KO", the texture name becomes "pack_ko_google".
				strIcon = string.Format(listStartPack[iIndex].Icon, Config.Instance.LANGUAGE.ToString().ToLower()+"_google");
				
				textureTemp.mainTexture = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), strIcon);
				
				// The button's own GameObject is passed as the parameter so ClickPackage can read
				// the index back from its name.
				EventDelegate onPressEvent = new EventDelegate(this, "ClickPackage");
				onPressEvent.parameters[0] = new EventDelegate.Parameter();
				onPressEvent.parameters[0].obj = btn.gameObject;
				onPressEvent.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(btn.onClick, onPressEvent);	

			}
			else if(btn.name.Contains("SpecialItem_"))
			{
				int iIndex = Convert.ToInt32(btn.name.Replace("SpecialItem_", string.Empty));
				btnItemBg[iIndex] = btn;
				
				EventDelegate onPressEvent = new EventDelegate(this, "ClickSpecialItem");
				onPressEvent.parameters[0] = new EventDelegate.Parameter();
				onPressEvent.parameters[0].obj = btnItemBg[iIndex].gameObject;
				onPressEvent.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(btnItemBg[iIndex].onClick, onPressEvent);		
			}
		}	
		
		//----------------------------
		UILabel[] listLabel = objPrefab.GetComponentsInChildren<UILabel>();

		foreach(UILabel label in listLabel)
		{
			if(label.name.Equals("BuyExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				labelBuyExplain = label;
				break;
			}		
		}
		//---------------------------
		UITexture[] listTexture = objPrefab.GetComponentsInChildren<UITexture>();
				
		foreach(UITexture texture in listTexture)
		{
			if(texture.name.Contains("SpecialItem_"))
			{
				// Each "SpecialItem_N" texture owns that row's children, so the nested searches
				// below only look inside it and fill slot N of each array.
				int iIndex = Convert.ToInt32(texture.name.Replace("SpecialItem_", string.Empty));
				textureItemBg[iIndex] = texture;
				
				UITexture[] listPriceBg = texture.gameObject.GetComponentsInChildren<UITexture> ();
	
				foreach(UITexture priceBg in listPriceBg)
				{
					if(priceBg.name.Equals("BuyBtn"))
					{
						texturePriceBg[iIndex] = priceBg;
					}else if(priceBg.name.Equals("Icon"))
					{
						textureIcon[iIndex] = priceBg;
					}
				}
				
				UISprite[] listSp = texture.gameObject.GetComponentsInChildren<UISprite> ();
						
				foreach(UISprite     sp in listSp)
				{
					if(sp.name.Equals("Shadow"))
					{
						sprShadow[iIndex] = sp;
					}else if(sp.name.Equals("Help"))
					{
						sprHelp[iIndex] = sp;
					}
				}
				
				//--------------------------------
				UILabel[] listLabel2 = texture.gameObject.GetComponentsInChildren<UILabel> ();
	
				foreach(UILabel label in listLabel2)
				{
					if(label.name.Equals("Name"))
					{
						label.trueTypeFont = Config.Instance.FONT;
						labelItemName[iIndex] = label;
					}
					else if(label.name.Equals("Explain"))
					{
						label.trueTypeFont = Config.Instance.FONT;
						labelItemExplain[iIndex] = label;
					}
                    else if (label.name.Equals("BuyCount"))
					{
						labelItemPrice[iIndex] = label;
					}
				}
				
				//---------------
				UIButton[] listBtn2 = texture.gameObject.GetComponentsInChildren<UIButton> ();
	
				foreach(UIButton btn in listBtn2)
				{
					if(btn.name.Equals("BuyBtn"))
					{
						btnItemBuy[iIndex] = btn;
						// The buy button is renamed to "BuyBtn_N" here because BuyOk parses the
						// row index back out of that name.
						btnItemBuy[iIndex].name = "BuyBtn_"+iIndex;
						
						EventDelegate onPressEvent = new EventDelegate(this, "ClickItemBuy");
						onPressEvent.parameters[0] = new EventDelegate.Parameter();
						onPressEvent.parameters[0].obj = btnItemBuy[iIndex].gameObject;
						onPressEvent.parameters[0].expectedType = typeof(GameObject);
						EventDelegate.Add(btnItemBuy[iIndex].onClick, onPressEvent);
						break;
					}
				}				
			}
		}
		
		//----------------------------
		UISprite[] listSp3 = objPrefab.GetComponentsInChildren<UISprite>();
						
		foreach(UISprite sp in listSp3)
		{
			if(sp.name.Equals("TitleText"))
			{
				// The title sprite is set to one fixed sprite name whatever the language is.
				sp.spriteName = "title_special_ko";
			}
		}

        //-----------------

		for(int i = 0 ; i < MAX_SPECIAL_ITEM_COUNT ; i++)
		{
			SetItemInfo(i);
			
			if(listInGameItemShop[i].IsSale == SaleState.SoldOut)
			{
				DisableItemButton(i);
			}
		}
		
		// The shared explanation text is taken from the first item's second description.
		labelBuyExplain.text = listInGameItemShop[0].Description2;
		
		// Only package 0 is checked against the user's sold-out records.
		for(int i = 0 ; i < 1; i++)
		{
			if(IsSoldOut(i))
			{
				DisablePackageButton(i);
			}
		}
		
		// Package 1 is only affected by the item states, and only when all three items are sold
		// out.
		if(listInGameItemShop[0].IsSale == SaleState.SoldOut && listInGameItemShop[1].IsSale == SaleState.SoldOut
		    && listInGameItemShop[2].IsSale == SaleState.SoldOut)
		{
			DisablePackageButton(1);
		}
	}
	
	/// <summary>
	/// Looks up the package's product id and asks the user data whether it is sold out. Any
	/// exception, such as a failed lookup, is swallowed and reported as not sold out.
	/// </summary>
	bool IsSoldOut(int Index)
	{
		try
		{
			InappShopV2 shopStartPack = JsonParse.Instance.GetStarterPackDisplay(GameExtern.Instance.AreaItem, Index);

			return ModelManager.Instance.GetUserData().IsSoldOutSpecialShop(shopStartPack.ProductId);
		}
        catch (Exception)
		{
		}
		return false;
	}
	
	/// <summary>
	/// Fills one row's icon, name, explanation and price from the item list, then hides the shadow
	/// and explanation so the row starts in its collapsed state.
	/// </summary>
	void SetItemInfo(int Index)
	{
		//icon
		string strItemName = string.Empty;
		
		// Any Icon value divisible by 3, including 0, shares the texture "IT_0003". Any other
		// value is zero-padded to four digits, for example 7 gives "IT_0007".
		if(listInGameItemShop[Index].Icon % 3 == 0)
		{
			strItemName = "IT_0003";
		}else
		{
            strItemName = string.Format("IT_{0:D4}", listInGameItemShop[Index].Icon);
		}
        Texture t = (Texture)Resources.Load("Over100/SpecialItem/" + strItemName);
		textureIcon[Index].mainTexture = t;
		// The widget is sized to the loaded texture, which must exist or this line throws.
		textureIcon[Index].width = t.width;
		textureIcon[Index].height = t.height;
		
		labelItemName[Index].text = listInGameItemShop[Index].Name;
		labelItemExplain[Index].text = listInGameItemShop[Index].Description1;
		labelItemPrice[Index].text = listInGameItemShop[Index].Price.ToString();
		
		sprShadow[Index].gameObject.SetActive(false);
		labelItemExplain[Index].gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Switches between two states: shadow and explanation shown with help hidden, or the reverse.
	/// The shadow's active state decides which way it switches.
	/// </summary>
	void SetItemExplain(int Index)
	{
		if(sprShadow[Index].gameObject.activeSelf)
		{
			sprShadow[Index].gameObject.SetActive(false);
			labelItemExplain[Index].gameObject.SetActive(false);
			sprHelp[Index].gameObject.SetActive(true);
		}
		else
		{
			sprShadow[Index].gameObject.SetActive(true);
			labelItemExplain[Index].gameObject.SetActive(true);
			sprHelp[Index].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Disables both the button component and its collider, so the row no longer takes taps. A gray
	/// shader is applied to the icon, the row background and the price background.
	/// </summary>
	void DisableItemButton(int Index)
	{
		btnItemBuy[Index].enabled = false;
		btnItemBuy[Index].GetComponent<BoxCollider>().enabled = false;

		sprShadow[Index].gameObject.SetActive(false);
		labelItemPrice[Index].color = Color.gray;
		
		Shader shader = Shader.Find ("Unlit/Gray");

		textureIcon[Index].shader = shader;
		textureItemBg[Index].shader = shader;
		texturePriceBg[Index].shader = shader;
	}
	
	void DisablePackageButton(int Index)
	{
		// Only package 0 is greyed out here. Any index of 1 or more leaves the button as it is.
		if(Index >= 1)
		{
			return;
		}
		
		btnPackageBuy[Index].enabled = false;
		btnPackageBuy[Index].GetComponent<BoxCollider>().enabled = false;
		
		UITexture btn = btnPackageBuy[Index].GetComponent<UITexture>();
		Shader shader = Shader.Find ("Unlit/Gray");
		btn.shader = shader;
	}
	
	/// <summary>
	/// Tapping a row's background toggles its explanation. The index is parsed from the
	/// "SpecialItem_N" name the delegate passed in.
	/// </summary>
	void ClickSpecialItem(GameObject objCell)
	{
		if(!isOpenCompleted)
		{
			return;
		}
		
		int Index = Convert.ToInt32(objCell.name.Replace("SpecialItem_", string.Empty));

		SetItemExplain(Index);
	}
	
	void ClickPackage(GameObject objButton)
	{
		if(!isOpenCompleted)
		{
			return;
		}
		
		if(isWaitServerResponse)
		{
			return;
		}
		
		iCurClickPackageIndex = Convert.ToInt32(objButton.name.Replace("Package_", string.Empty));
		
		
		// For package 1, if any of the three items is already sold out, a confirm box is shown
		// first and BuyPackage runs only if the user accepts. Otherwise the purchase goes straight
		// on.
		if(iCurClickPackageIndex == 1)
		{
			int cnt = 0;
			
			for(int i = 0 ; i < MAX_SPECIAL_ITEM_COUNT ; i++)
			{
				if(listInGameItemShop[i].IsSale == SaleState.SoldOut)
				{
					cnt++;
				}
			}
			
			if(cnt > 0)
			{
				GameExtern.ConfirmBox(Extern.GetMsg("PERFECTPACK_CONFIRM"), new PopupCallBackFunc( BuyPackage ), null);
				return;
			}
		}
		
		BuyPackage();
	}

	/// <summary>
	/// Saves the chosen package in m_CurShop for SendPayloadPacket and SuccessBuy. A logged-in user
	/// sends at once, and any other user must accept a confirm box first.
	/// </summary>
	void BuyPackage()
	{
		m_CurShop = JsonParse.Instance.GetStarterPackDisplay(GameExtern.Instance.AreaItem, iCurClickPackageIndex);
		
		if(ObnenixSDKManager.Instance.Login)
		{
			SendPayloadPacket();
		}
		else
		{
			GameExtern.ConfirmBox("게스트 계정으로 구매를 하면 게임 삭제나 기기변동, 휴대폰 초기화 시 구매 데이터가 사라질 수 있습니다.\n(다른 기기에서 컨텐츠를 이용하려면 계정 연동이 필요합니다)", new PopupCallBackFunc(SendPayloadPacket), null);
		}
	}
	
	void ClickItemBuy(GameObject objCell)
	{
		if(!isOpenCompleted)
		{
			return;
		}
		
		if(isWaitServerResponse)
		{
			return;
		}

        // The tapped cell is kept in a field because the confirm box callback takes no arguments.
        curSelectedCell = objCell;
		
        GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), new PopupCallBackFunc(BuyOk), null);
        Sound.Play(SND.SELECT_BT_SND);
    }
		
    GameObject	curSelectedCell;
    /// <summary>
    /// Runs after the sale confirmation. The row index comes from the "BuyBtn_N" name set in
    /// CreatePopup.
    /// </summary>
    void BuyOk()
	{
		if(curSelectedCell == null)
		{
			return;
		}
		
		iCurClickItemIndex = Convert.ToInt32(curSelectedCell.name.Replace("BuyBtn_", string.Empty));
		
		// A local check against the cached gem count avoids a request the user cannot afford. The
		// server can still answer NOT_ENOUGHT_GEM.
		if(ModelManager.Instance.GetUserData().Gem < listInGameItemShop[iCurClickItemIndex].Price)
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"));
			return;
		}
		
		// The busy flag is set before sending, and RecvBuyItemPacket clears it whatever the
		// result.
		isWaitServerResponse = true;
		SendBuyPacket(listInGameItemShop[iCurClickItemIndex]);
	}
	
	void SendBuyPacket(InGameItemShop ItemShop)
	{        
		ModelManager modelManager = ModelManager.Instance;
		// Each request is a new GameObject carrying a Request component. The product id, version
		// and a fixed "0" sale flag go into its JSON before it is queued to VirtualServer with
		// RecvBuyItemPacket as its callback.
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(modelManager.GetSessionKey(), "session_key");
		req.JsonInsertString(ItemShop.ProductId.ToString(), "item");
		req.JsonInsertString(ItemShop.Version, "version");
		req.JsonInsertString("0", "is_sale");
		req.DoneFun = RecvBuyItemPacket;
		req.m_nCmd = Cmds.SHOP_ITEM;
		VirtualServer.Instance.PushPacket(req);
	}
	
	/// <summary>
	/// The busy flag is cleared first so the user can retry after any error.
	/// </summary>
	void RecvBuyItemPacket(JSONNode response, Errors error)
	{		
		isWaitServerResponse = false;
		
		switch(error)
		{
			case Errors.NO_ERROR:
			{
				// iCurClickItemIndex still holds the row set in BuyOk, because the busy flag
				// blocked any other buy in between.
				DisableItemButton(iCurClickItemIndex);
				
				// This rechecks the cached sale states, so package 1 is only touched when all
				// three items are already marked sold out.
				if(listInGameItemShop[0].IsSale == SaleState.SoldOut && listInGameItemShop[1].IsSale == SaleState.SoldOut
				    && listInGameItemShop[2].IsSale == SaleState.SoldOut)
				{
					DisablePackageButton(1);
				}
				
				UserMoneyUI.Instance.UpdateUserMoney();
				
				DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"));
				
				GooglePlayManager.Instance.Achievements(AchievementsID.BUY_SOMETHING);
				
				GameAnalyticsManager.Instance.GAPurchaseSpecialLog("purchase succeed");
			
				// The detailed analytics event is sent only when the purchased product id resolves
				// to a special item.
				InGameItemsStruct item = JsonParse.Instance.GetSpcialGameItem(GameExtern.Instance.AreaItem, listInGameItemShop[iCurClickItemIndex].ProductId);
				if(item != null)
				{
					GameAnalyticsManager.Instance.GAPurchaseSpecialSuccess("Gems", item.ItemType, listInGameItemShop[iCurClickItemIndex].ProductId.ToString(), GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
				}
				
				Dictionary<string, object> logParams = new Dictionary<string, object>();
                logParams.Clear();
                logParams.Add("Current Thema", GameExtern.Instance.GetAreaString());
                logParams.Add("Item ID", listInGameItemShop[iCurClickItemIndex].ProductId);
                GameLog.Instance.LogEvent("Special Store Buy", logParams);


                // A resource-change record for KochavaManager. Only UseGem carries the item price,
                // and every other currency field is zero or empty.
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Clear();
                param.Add("LogNo", "30106");
                param.Add("UseCoin", 0);
                param.Add("GainCoin", 0);
                param.Add("GainpCoin", 0);
                param.Add("UseGem", listInGameItemShop[iCurClickItemIndex].Price);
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
                param.Add("Content", KochavaManager.Instance.GetContentName(listInGameItemShop[iCurClickItemIndex].Area));
                param.Add("Product_ID", listInGameItemShop[iCurClickItemIndex].ProductId);
                param.Add("Result", 0);
                param.Add("ETC", KochavaManager.Instance.GetSpecialStoreItemName(listInGameItemShop[iCurClickItemIndex].Icon));
                KochavaManager.Instance.SendEvent("Purchase for Special Item(Gem)", param);
			}
			break;
			case Errors.NOT_ENOUGHT_GEM:
			{
				Sound.Play(SND.LACK_SND);
				
				GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"));
			}
			break;
			default:
			{
				// Any other error is shown by its raw enum name.
				GameExtern.OkBox(error.ToString());
			}
			break;
		}
	}
	
	void ClickClose()
	{
		// Closing is refused while an IAP instance exists, so the popup cannot close during a
		// store purchase.
		if(IAP.IsCreatedInstance())
		{
			return;
		}
		
		if(!isOpenCompleted)
		{
			return;
		}
		
		// The popup is taken off the manager's list before the close animation, which calls
		// Release by name when it ends.
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	void Release()
	{
		// The prefab lives under UI Root rather than under this object, so both must be destroyed
		// separately.
		Destroy(objPrefab);
		Destroy(gameObject);
	}
	
	//----------------------------------------------
	void SendPayloadPacket()
	{
		// The guard matters because this can be reached both directly and from the guest confirm
		// box callback.
		if(isWaitServerResponse)
		{
			return;
		}
		
		isWaitServerResponse = true;
		
		// The purchasing overlay created here must be removed by DeletePurchasingPopup in
		// RecvPayloadPacket.
		CreatePurchasingPopup();
		
		Sound.Play(SND.SELECT_BT_SND);
		
		ModelManager modelManager = ModelManager.Instance;
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(modelManager.GetSessionKey(), "session_key");
		req.JsonInsertString(m_CurShop.ProductId, "product_id");
		req.JsonInsertString(m_CurShop.Version, "version");
		req.JsonInsertInt((int)Extern.GetMarket(), "market");
		req.JsonInsertString(m_CurShop.EventID, "event_id");
		req.DoneFun = RecvPayloadPacket;
		req.m_nCmd = Cmds.SHOP_INFO;
		VirtualServer.Instance.PushPacket(req);
		GameAnalyticsManager.Instance.GAPurchaseSpecialLog("click purchase");
		logParams.Clear();
		logParams.Add("Purchase Version", m_CurShop.Version);
		logParams.Add("Purchase ItemID", m_CurShop.ProductId);
		GameLog.Instance.LogEvent("Purchase Try", logParams);
	}
	
	/// <summary>
	/// The first overlay and busy flag are cleared here. On success both are set again right away,
	/// because the store purchase that follows is still pending.
	/// </summary>
	void RecvPayloadPacket(JSONNode response, Errors error)
	{
		isWaitServerResponse = false;
		DeletePurchasingPopup();
		
		switch(error)
		{
			case Errors.NO_ERROR:
			{
				isWaitServerResponse = true;
				CreatePurchasingPopup();
				
				string payload = response["payload"].Value;
				string productId = response["product_id"].Value;
				
				// The server's payload and product id are passed to the store purchase, which
				// reports back through SuccessBuy.
				IAP.Instance.Purchase(m_CurShop, payload, productId, SuccessBuy);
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
	
	/// <summary>
	/// Removes the overlay before anything else, so a null json still clears it. SuccessBuy leaves
	/// isWaitServerResponse set, and DoneBuy is the member here that clears it.
	/// </summary>
	public void SuccessBuy(JSONNode json)
	{
		DeletePurchasingPopup();
		
		if(json == null)
		{
			return;
		}
		
		// The server's numeric result field is read as an Errors value. Anything other than
		// NO_ERROR shows the purchase-fail box.
		Errors result = (Errors)json["result"].AsInt;
		
		switch(result)
        {
            case Errors.NO_ERROR:
            {                	
                Sound.Play(SND.ITEM_BUY_SND);
                DisablePackageButton(iCurClickPackageIndex);
                UserMoneyUI.Instance.UpdateUserMoney();
                DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"));
                    
                // If the user's game_item node is a JSON object rather than an array or value,
                // every item row is greyed out.
                if(json["user"]["game_item"].GetType().Name.Equals("JSONClass"))
                {
                    for(int i = 0 ; i < listInGameItemShop.Count ; i++)
                    {
                        DisableItemButton(i);
                    }                    	
                }
                	
                if(iCurClickPackageIndex == 1)
                {
                    //google Achievements call
                    GooglePlayManager.Instance.Achievements(AchievementsID.BUY_SOMETHING);
                }
                
                GameAnalyticsManager.Instance.GAPurchaseSpecialLog("purchase succeed");
                
                GameAnalyticsManager.Instance.GAPurchaseSpecialSuccess("USD", 4, m_CurShop.ProductId, GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
                
                Dictionary<string, object> logParams = new Dictionary<string, object>();
                logParams.Clear();
                logParams.Add("Current Thema", GameExtern.Instance.GetAreaString());
                logParams.Add("Package ID", iCurClickPackageIndex);
                GameLog.Instance.LogEvent("Special Store Buy", logParams);

                // Package purchase record. The gained currency fields come from the package's
                // conyCount, gem, energy and tiara counts, and ETC holds its event id.
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Clear();
                param.Add("LogNo", "30103");
                param.Add("UseCoin", 0);
                param.Add("GainCoin", 0);
                param.Add("GainpCoin", m_CurShop.ConyCount);
                param.Add("UseGem", 0);
                param.Add("GainGem", 0);
                param.Add("GainpGem", m_CurShop.GemCount);
                param.Add("UseVitamin", "0");
                param.Add("GainVitamin", 0);
                param.Add("GainpVitamin", m_CurShop.EnergyFreeTime);
                param.Add("GainTiara", 0);
                param.Add("GainpTiara", m_CurShop.TiaraCount);
                param.Add("UseTiara", 0);
                param.Add("GainTicket", 0);
                param.Add("UseTicket", 0);
                param.Add("BeforeHair", string.Empty);
                param.Add("BeforeEye", string.Empty);
                param.Add("BeforeBody", string.Empty);
                param.Add("BeforeShoulder", string.Empty);
                param.Add("MailSender", string.Empty);
                param.Add("MailMessage", string.Empty);
                param.Add("Content", KochavaManager.Instance.GetContentName(GameExtern.Instance.AreaItem));
                param.Add("Product_ID", m_CurShop.ProductId);
                param.Add("Result", 0);
                param.Add("ETC", m_CurShop.EventID);
                KochavaManager.Instance.SendEvent("Purchase Special", param);
            }
            break;
            default:
                GameExtern.OkBox(Extern.GetMsg("PURCHASE_FAIL"));
                break;
        }
	}
	
	/// <summary>
	/// Only clears the busy flag. It touches no UI and does not remove the purchasing overlay.
	/// </summary>
	public void DoneBuy()
	{
		isWaitServerResponse = false;
	}
	
	/// <summary>
	/// Queues the payload under the SHOP_TESTER command with RecvBuyTestPacket as its callback.
	/// </summary>
	void SendBuyTestPacket(string payload)
	{		
		ModelManager modelManager = ModelManager.Instance;
		Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        req.JsonInsertString(payload, "payload");
		req.DoneFun = RecvBuyTestPacket;
        req.m_nCmd = Cmds.SHOP_TESTER;
		VirtualServer.Instance.PushPacket(req);
	}
	
	/// <summary>
	/// Mirrors the success path of SuccessBuy. It removes the overlay, clears the busy flag and
	/// greys out the purchased package and, when game_item is a JSON object, every item row.
	/// </summary>
	void RecvBuyTestPacket(JSONNode response, Errors error)
	{
		DeletePurchasingPopup();
		
		isWaitServerResponse = false;
		
		switch(error)
		{
			case Errors.NO_ERROR:
			{		
				DisablePackageButton(iCurClickPackageIndex);
				
				UserMoneyUI.Instance.UpdateUserMoney();
				
				DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"));
				
				if(response["game_item"].GetType().Name.Equals("JSONClass"))
				{
					for(int i = 0 ; i < listInGameItemShop.Count ; i++)
					{
						DisableItemButton(i);
					}
				}
				
				GameAnalyticsManager.Instance.GAPurchaseSpecialLog("purchase succeed");
				GameAnalyticsManager.Instance.GAPurchaseSpecialSuccess("USD", 4, m_CurShop.ProductId, GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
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
        // Loads the overlay prefab from the "interface" bundle and adds a PurchasingPopup
        // component to the new instance, which is kept so DeletePurchasingPopup can release it.
        GameObject prefabPurchasing = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", "Purchasing"));
        MyAssetBundle.ChangeShader(prefabPurchasing);
        m_PurchasingPopup = prefabPurchasing.AddComponent<PurchasingPopup>();
        m_PurchasingPopup.Init();
    }
	
	void DeletePurchasingPopup()
	{
		// This expects an overlay to exist. Calling it when m_PurchasingPopup is null throws.
		m_PurchasingPopup.Release();
		m_PurchasingPopup = null;
	}
}
