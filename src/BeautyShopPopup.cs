using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The beauty salon's costume room: one tab per costume part (dress, hair, eyes, doll) listing the
/// costumes of the table, each marked when the player owns it or wears it. A cell opens the
/// costume's info popup and the info button the salon's explanation. The store, when closed over
/// it, asks it to refresh through UpdatePriceColor.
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
				EventDelegate del = new EventDelegate(this, "ClickCostume");
				del.parameters[0] = new EventDelegate.Parameter();
				del.parameters[0].obj = cell;
				del.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(button.onClick, del);
			}
		}

		m_Grid.Reposition();

		RefreshCells();
	}

	/// <summary>
	/// Marks the owned costumes ("Own") and the worn one ("Wear") of the shown part.
	/// </summary>
	void RefreshCells()
	{
		CostumeParts part = PARTS[m_nCurPart];
		CostumeData costumeData = ModelManager.Instance.GetCostumeData();
		List<CostumeStructV2> possess = costumeData.GetPossess(part);
		string wearID = costumeData.GetWear(part).ID;

		List<Transform> children = m_Grid.GetChildList();
		for (int i = 0; i < children.Count; ++i)
		{
			GameObject cell = children[i].gameObject;
			if (!m_CellCostume.ContainsKey(cell.name))
				continue;

			string id = m_CellCostume[cell.name].ID;
			bool own = possess.Exists(c => c.ID == id);
			bool wear = (id == wearID);

			Transform mark = cell.transform.Find("Own");
			if (mark != null)
				mark.gameObject.SetActive(own);

			mark = cell.transform.Find("Wear");
			if (mark != null)
				mark.gameObject.SetActive(wear);
		}
	}

	/// <summary>
	/// Called by the store when it closes over the salon. The costume tables carry no money
	/// price, so nothing here depends on the coins or gems; what a store purchase can change is
	/// which costumes are owned, so the marks are refreshed.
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

	void ClickInfo()
	{
		if (m_bClose)
			return;

		Sound.Play(SND.SELECT_BT_SND);

		BeautyShopInfoPopup.Instance.Init();
	}

	void ClickClose()
	{
		if (m_bClose)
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
