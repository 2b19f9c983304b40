using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The beauty salon's costume room: one tab per costume part (dress, hair, eyes, doll) listing the
/// costumes of the table, each marked when the player owns it or wears it. A costume on show in
/// the costume display is bought with game money ("BuyBtn", COSTUME_BUY); an owned one, or a part's
/// costume that is not sold, is put on ("WearBtn", COSTUME_EQUIP). A cell opens the costume's info
/// popup and the info button the salon's explanation. The store, when closed over it, asks it to
/// refresh through UpdatePriceColor.
/// </summary>
public class BeautyShopPopup : MonoBehaviour
{
	#region Singleton
	static BeautyShopPopup _instance = null;
	public static BeautyShopPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(BeautyShopPopup)) as BeautyShopPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("BeautyShopPopup");
					_instance = obj.AddComponent(typeof(BeautyShopPopup)) as BeautyShopPopup;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	void OnDestroy()
	{
		_instance = null;
		m_objPopup = null;
	}
	#endregion

	/// <summary>
	/// The tabs, in the order of the view's buttons "PartBtn_0" to "PartBtn_3".
	/// </summary>
	static readonly CostumeParts[] PARTS = new CostumeParts[] { CostumeParts.DRESS, CostumeParts.HAIR, CostumeParts.EYE, CostumeParts.DOLL };

	GameObject m_objPopup;
	GameObject m_objCellPrefab;
	UIWidget m_widgetBg;
	UIGrid m_Grid;
	bool m_bClose = false;
	bool m_bWaitServer = false;
	int m_nCurPart = 0;

	Dictionary<string, CostumeStructV2> m_CellCostume = new Dictionary<string, CostumeStructV2>();

	public void Init()
	{
		m_bClose = false;
		m_nCurPart = 0;

		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();
		CreateCells();

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, "EndOpen");
		}
	}

	void EndOpen() { }

	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load("Over100/WorldUI/BeautyShopPopup")) as GameObject;
		GameObject objParent = GameObject.Find("UI Root");
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		m_objCellPrefab = Resources.Load("Over100/WorldUI/BeautyShopCell") as GameObject;

		UIWidget[] widgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if (widget.name.Equals("Back"))
			{
				m_widgetBg = widget;
				break;
			}
		}

		m_Grid = m_objPopup.GetComponentInChildren<UIGrid>();

		UILabel[] labels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("TitleLabel"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("BEAUTY_SHOP");
			}
		}

		UIButton[] buttons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("CloseBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickClose));
			}
			else if (button.name.Equals("InfoBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickInfo));
			}
			else if (button.name.StartsWith("PartBtn_"))
			{
				EventDelegate del = new EventDelegate(this, "ClickPart");
				del.parameters[0] = new EventDelegate.Parameter();
				del.parameters[0].obj = button.gameObject;
				del.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(button.onClick, del);
			}
		}
	}

	/// <summary>
	/// Cells are named "Costume_" plus the costume id, e.g. "Costume_CUS_2001".
	/// </summary>
	void CreateCells()
	{
		List<Transform> children = m_Grid.GetChildList();
		for (int i = 0; i < children.Count; ++i)
		{
			Destroy(children[i].gameObject);
		}
		m_Grid.transform.DetachChildren();
		m_CellCostume.Clear();

		List<CostumeStructV2> costumes = JsonParse.Instance.GetCostumeV2(PARTS[m_nCurPart]);
		for (int i = 0; i < costumes.Count; ++i)
		{
			CostumeStructV2 costume = costumes[i];

			GameObject cell = Instantiate(m_objCellPrefab) as GameObject;
			cell.name = "Costume_" + costume.ID;
			cell.transform.parent = m_Grid.transform;
			cell.transform.localScale = new Vector3(1f, 1f, 1f);
			m_CellCostume[cell.name] = costume;

			UILabel[] labels = cell.GetComponentsInChildren<UILabel>();
			foreach (UILabel label in labels)
			{
				if (label.name.Equals("Name"))
				{
					label.trueTypeFont = Config.Instance.FONT;
					label.text = costume.Name;
				}
			}

			UIButton button = cell.GetComponent<UIButton>();
			if (button != null)
			{
				AddCellDelegate(button, "ClickCostume", cell);
			}

			UIButton[] buttons = cell.GetComponentsInChildren<UIButton>(true);
			foreach (UIButton btn in buttons)
			{
				if (btn.name.Equals("BuyBtn"))
				{
					AddCellDelegate(btn, "ClickBuy", cell);
				}
				else if (btn.name.Equals("WearBtn"))
				{
					AddCellDelegate(btn, "ClickWear", cell);
				}
			}
		}

		m_Grid.Reposition();

		RefreshCells();
	}

	void AddCellDelegate(UIButton button, string method, GameObject cell)
	{
		EventDelegate del = new EventDelegate(this, method);
		del.parameters[0] = new EventDelegate.Parameter();
		del.parameters[0].obj = cell;
		del.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(button.onClick, del);
	}

	/// <summary>
	/// Marks the owned costumes ("Own") and the worn one ("Wear") of the shown part; a costume on
	/// sale and not owned shows its price on "BuyBtn", an owned one not worn shows "WearBtn".
	/// </summary>
	void RefreshCells()
	{
		CostumeParts part = PARTS[m_nCurPart];
		CostumeData costumeData = ModelManager.Instance.GetCostumeData();
		string wearID = costumeData.GetWear(part).ID;

		List<Transform> children = m_Grid.GetChildList();
		for (int i = 0; i < children.Count; ++i)
		{
			GameObject cell = children[i].gameObject;
			if (!m_CellCostume.ContainsKey(cell.name))
				continue;

			string id = m_CellCostume[cell.name].ID;
			bool own = IsOwned(m_CellCostume[cell.name]);
			bool wear = (id == wearID);
			CostumeDisplayV2 display = JsonParse.Instance.GetCostumeDisplayV2(id);

			Transform mark = cell.transform.Find("Own");
			if (mark != null)
				mark.gameObject.SetActive(own);

			mark = cell.transform.Find("Wear");
			if (mark != null)
				mark.gameObject.SetActive(wear);

			Transform buy = cell.transform.Find("BuyBtn");
			if (buy != null)
			{
				buy.gameObject.SetActive(!own && display != null);
				UILabel price = buy.GetComponentInChildren<UILabel>(true);
				if (price != null && display != null)
				{
					price.trueTypeFont = Config.Instance.FONT;
					price.text = string.Format("{0} {1}", display.Price.ToString("#,##0"), display.PriceType);
				}
			}

			Transform wearBtn = cell.transform.Find("WearBtn");
			if (wearBtn != null)
				wearBtn.gameObject.SetActive(own && !wear);
		}
	}

	/// <summary>
	/// Bought, or a costume the costume display does not sell (a part's basic costume), which
	/// every player has.
	/// </summary>
	bool IsOwned(CostumeStructV2 costume)
	{
		if (JsonParse.Instance.GetCostumeDisplayV2(costume.ID) == null)
			return true;

		List<CostumeStructV2> possess = ModelManager.Instance.GetCostumeData().GetPossess(costume.Parts);
		return possess.Exists(c => c.ID == costume.ID);
	}

	/// <summary>
	/// Called by the store when it closes over the salon: what a store purchase can change (the
	/// owned costumes, the money the prices are checked against at the next tap) is shown again.
	/// </summary>
	public void UpdatePriceColor()
	{
		if (m_objPopup == null)
			return;

		RefreshCells();
	}

	void ClickPart(GameObject button)
	{
		if (m_bClose)
			return;

		int index = System.Convert.ToInt32(button.name.Replace("PartBtn_", string.Empty));
		if (index < 0 || index >= PARTS.Length || index == m_nCurPart)
			return;

		Sound.Play(SND.SELECT_BT_SND);

		m_nCurPart = index;
		CreateCells();
	}

	void ClickCostume(GameObject cell)
	{
		if (m_bClose)
			return;

		if (!m_CellCostume.ContainsKey(cell.name))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		CostumeInfoPopup.Instance.Init(m_CellCostume[cell.name]);
	}

	//---------------------------------------------------------
	// Buy (COSTUME_BUY) and wear (COSTUME_EQUIP)
	//---------------------------------------------------------
	CostumeStructV2 m_BuyCostume = null;

	/// <summary>
	/// The price is checked here first; the server checks again and answers NOT_ENOUGHT_COIN /
	/// NOT_ENOUGHT_GEM or ALREADY_BUY, which the reply shows.
	/// </summary>
	void ClickBuy(GameObject cell)
	{
		if (m_bClose || m_bWaitServer)
			return;

		if (!m_CellCostume.ContainsKey(cell.name))
			return;

		CostumeStructV2 costume = m_CellCostume[cell.name];
		CostumeDisplayV2 display = JsonParse.Instance.GetCostumeDisplayV2(costume.ID);
		if (display == null || IsOwned(costume))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		UserData user = ModelManager.Instance.GetUserData();
		int have = 0;
		string lack = "NOT_ENOUGH_MONEY";
		switch (display.PriceType)
		{
			case MoneyTypes.Coin: have = user.Coin; lack = "NOT_ENOUGH_COIN"; break;
			case MoneyTypes.Gem: have = user.Gem; lack = "NOT_ENOUGH_GEM"; break;
			case MoneyTypes.Tiara: have = user.Tiara; lack = "NOT_ENOUGH_TIARA"; break;
		}
		if (have < display.Price)
		{
			GameExtern.OkBox(Extern.GetMsg(lack), null);
			Sound.Play(SND.LACK_SND, false);
			return;
		}

		m_BuyCostume = costume;
		GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), SendBuyPacket);
	}

	void SendBuyPacket()
	{
		if (m_BuyCostume == null || m_bWaitServer)
			return;
		m_bWaitServer = true;

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(m_BuyCostume.ID, "costume_id");
		request.DoneFun = RecvBuyPacket;
		request.m_nCmd = Cmds.COSTUME_BUY;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// ModelManager has already taken the money (output.user) and added output.costume to the
	/// owned costumes.
	/// </summary>
	void RecvBuyPacket(SimpleJSON.JSONNode response, Errors error)
	{
		m_bWaitServer = false;
		m_BuyCostume = null;
		if (m_objPopup == null)
			return;

		switch (error)
		{
			case Errors.NO_ERROR:
				UserMoneyUI.Instance.UpdateUserMoney(true);
				DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2f);
				RefreshCells();
				break;
			case Errors.NOT_ENOUGHT_COIN:
				GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
				break;
			case Errors.NOT_ENOUGHT_GEM:
				GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
				break;
			case Errors.ALREADY_BUY:
				GameExtern.OkBox(Extern.GetMsg("ALREADY_BUY"), null);
				break;
			case Errors.NOT_EXIST_ITEM:
				GameExtern.OkBox(Extern.GetMsg("NOT_EXIST_ITEM"), null);
				break;
		}
	}

	/// <summary>
	/// The reply's equip ({part number: costume id}) is kept by Config, as the user info's is, and
	/// the worn costumes are read again; Norma wears them the next time she is shown.
	/// </summary>
	void ClickWear(GameObject cell)
	{
		if (m_bClose || m_bWaitServer)
			return;

		if (!m_CellCostume.ContainsKey(cell.name))
			return;

		CostumeStructV2 costume = m_CellCostume[cell.name];
		if (!IsOwned(costume))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		m_bWaitServer = true;

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertInt((int)costume.Parts, "parts");
		request.JsonInsertString(costume.ID, "costume_id");
		request.DoneFun = RecvWearPacket;
		request.m_nCmd = Cmds.COSTUME_EQUIP;
		VirtualServer.Instance.PushPacket(request);
	}

	void RecvWearPacket(SimpleJSON.JSONNode response, Errors error)
	{
		m_bWaitServer = false;

		switch (error)
		{
			case Errors.NO_ERROR:
				if (response["equip"] is SimpleJSON.JSONClass)
				{
					Config.Instance.SetCostume(response["equip"]);
					ModelManager.Instance.GetCostumeData().LoadData();
				}
				if (m_objPopup != null)
					RefreshCells();
				break;
			case Errors.NOT_EXIST_ITEM:
				GameExtern.OkBox(Extern.GetMsg("NOT_EXIST_ITEM"), null);
				break;
			case Errors.EXPIRED_COSTUME:
				// ModelManager shows EXPIRED_COSTUME.
				break;
		}
	}

	void ClickInfo()
	{
		if (m_bClose)
			return;

		Sound.Play(SND.SELECT_BT_SND);

		BeautyShopInfoPopup.Instance.Init();
	}

	void ClickClose()
	{
		if (m_bClose || m_bWaitServer)
			return;
		m_bClose = true;

		Sound.Play(SND.SELECT_BT_SND);

		PopupUIManager.Instance.RemoveObject(gameObject);

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartCloseShow_GrowEdge(m_widgetBg.gameObject, gameObject, "Release");
		}
		else
		{
			Release();
		}
	}

	void Release()
	{
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
