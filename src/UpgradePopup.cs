/*
 * Shows a two-tab upgrade popup, tab 0 for kitchen items and tab 1 for interior items, and sends
 * item upgrade requests for the current area. Init reads item data into per-attribute dictionaries
 * and two ordered lists, then builds the popup prefab. When the open animation ends, EndOpen loads
 * the button prefabs and starts CreateScroll, which adds one cell per frame to the grid of the
 * current tab. A click on a cell's button sends a request, and the reply updates that cell's data
 * and plays an effect. The effect refreshes the cell halfway through and clears
 * isWaitServerResponse when it completes. Closing saves the look stage, plays the close animation
 * and then destroys everything through Release.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using System.Linq;

/// <summary>
/// One popup at a time is expected; the static instance is cleared in OnDestroy so the next access
/// finds or creates a new one.
/// </summary>
public class UpgradePopup : MonoBehaviour
{
	private static UpgradePopup _instance = null;

	/// <summary>
	/// Lazily returns the instance: it first searches the scene for an existing component and only
	/// adds a new GameObject with this component when none is found.
	/// </summary>
	public static UpgradePopup Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType(typeof(UpgradePopup)) as UpgradePopup;

				if (!_instance) {
					GameObject obj = new GameObject("UpgradePopup");
					_instance = obj.AddComponent(typeof(UpgradePopup)) as UpgradePopup;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reports whether the static field is set, without creating an instance the way Instance does.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if(null == _instance) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Clears the static instance and drops the loaded prefab references, so a later popup reloads
	/// them instead of reusing references from this one.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objUpgradeCell_Close_Resource = null;
		objUpgradeCell_Open_Resource = null;
		objUpgradeBtn_Max_Resource = null;
		objUpgradeBtn_CoinGem_Resource = null;
		objUpgradeBtn_Gem_Resource = null;
		objUpgradeBtn_Coin_Resource = null;
	}
	
	private GameObject objPrefab;
	
	/// <summary>
	/// Indexed by tab: 0 holds the grid named "KitchenGrid" and 1 the grid named "InteriorGrid";
	/// the same index selects _UpgradeList.
	/// </summary>
	private UIGrid[] _UIGrid = new UIGrid[2];

	private UIButton btnKitchenTap;
	private UIButton btnInteriorTap;

	private UIScrollBar _UIScrollBar;

	private UISprite sprKitchenTitle;
	private UISprite sprInteriorTitle;

	/// <summary>
	/// These sprite and label fields point at parts of whichever cell was scanned last, and
	/// SetTypeAndValue and CreateCell write through them, so each cell must be scanned before it is
	/// filled.
	/// </summary>
	private UISprite sprTypeIcon;
	private UISprite sprGrade;

	private UISprite sprCoinIcon;
	private UISprite sprGemIcon;

	private UILabel labelExplain;

	private UIPanel _ScrollViewUIPanel;
	private UIScrollView _UIScrollView;

	private UIWidget widgetBg;

	/// <summary>
	/// Current tab, 0 or 1, used as the index into _UIGrid and _UpgradeList.
	/// </summary>
	private int iCurTapKind = 0;

	/// <summary>
	/// Keyed by item ID as a string, one dictionary per upgrade attribute; RecvItemUpgradePacket
	/// picks the dictionary from the attribute in the reply, so the same ID can appear once in
	/// each.
	/// </summary>
	private Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellSlotDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellTimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellPriceDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();

	private Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellPlaytimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellWaittimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string, UPGRADE_CELL_INFOMATION> m_CellBonusDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();

	/// <summary>
	/// Display order of the cells for each tab, built from the dictionary values; the entries are
	/// the same objects the dictionaries hold, so SetLevel on one updates both views.
	/// </summary>
	private List<UPGRADE_CELL_INFOMATION>[] _UpgradeList = new List<UPGRADE_CELL_INFOMATION>[2];

	/// <summary>
	/// Stays false until the open animation calls EndOpen; upgrade clicks and closing are ignored
	/// before that.
	/// </summary>
	private bool isOpenCompleted = false;
	/// <summary>
	/// Set when a request is sent and cleared only when the upgrade effect completes or the reply
	/// is an error, so tab changes, clicks and closing are blocked for the whole round trip and
	/// animation.
	/// </summary>
	private bool isWaitServerResponse = false;

	/// <summary>
	/// Cell-building progress for CreateScroll: curCellCount is the next index and maxCellCount the
	/// size of the current tab's list.
	/// </summary>
	private int curCellCount = 0;
	private int maxCellCount = 0;

	/// <summary>
	/// Highest stage already seen in the upgrade popup for this area; a kitchen cell with a higher
	/// OpenStage shows its NewIcon.
	/// </summary>
	private int lastLookStage = 0;

	/// <summary>
	/// The cell being animated after a successful upgrade, kept so EndUpdateEffect can refresh it
	/// when its Invoke fires.
	/// </summary>
	private UPGRADE_CELL_INFOMATION curUpgradeCellInfo;
	private GameObject curUpgradeCellObject;

	private SkeletonAnimation upgradeAni;

	/// <summary>
	/// Cell prefabs are loaded in Init and button prefabs in EndOpen; CreateScroll needs both,
	/// since open cells also get a button.
	/// </summary>
	private GameObject objUpgradeCell_Close_Resource;
	private GameObject objUpgradeCell_Open_Resource;

	private GameObject objUpgradeBtn_Max_Resource;
	private GameObject objUpgradeBtn_CoinGem_Resource;
	private GameObject objUpgradeBtn_Gem_Resource;
	private GameObject objUpgradeBtn_Coin_Resource;

	/// <summary>
	/// Stage passed in by the caller; with the tutorial on it picks the tutorial key and the
	/// starting scroll position.
	/// </summary>
	private int focusStage;

	private bool isTutorial;

	/// <summary>
	/// Order matters: both data lists are built before CreatePopup and before any cell is made, and
	/// the open animation is started last so EndOpen can begin building cells.
	/// </summary>
	public void Init(int Tap, bool tutorial, int stage)
	{
		isOpenCompleted = false;

		isTutorial = tutorial;

		iCurTapKind = Tap;

		focusStage = stage;

		// Reads the stored look stage for the current area from config JSON by the area's name.
		lastLookStage = ((JSONNode)Config.Instance.m_UpgradeLookStage) [GameExtern.Instance.AreaItem.ToString()].AsInt;

		PopupUIManager.Instance.AddPopup(gameObject);

		UserMoneyUI.Instance.UpdateUserMoney(true);

		// Both tabs' data are built up front, so switching tabs only needs to build cells, not
		// read item data again.
		SetKitchenData();
		SetInteriorData();

		CreatePopup();

		// The cell prefabs are needed only once CreateScroll runs, which starts after the open
		// animation, so loading them after CreatePopup is soon enough.
		objUpgradeCell_Close_Resource = Resources.Load("Over100/StageUI/UpgradeCell_Close") as GameObject;
		objUpgradeCell_Open_Resource = Resources.Load("Over100/StageUI/UpgradeCell_Open") as GameObject;

		UIWidget[] allWidget = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget obj in allWidget) {
			if(obj.name.Equals("Bg")) {
				widgetBg = obj;
				// Passes "EndOpen" by name as the end-of-animation callback; renaming EndOpen
				// would break that link.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(obj.gameObject, gameObject, "EndOpen");
				break;
			}
		}

		Sound.Play(SND.UPGRADE_BT_SND, false, false);

		// The delay gives the popup time to start opening before the tutorial step is shown.
		if(isTutorial) {
			Invoke("CheckTutorial", 0.3f);
		}
	}

	/// <summary>
	/// Stage 2 starts one tutorial key and any other stage starts the other.
	/// </summary>
	private void CheckTutorial()
	{
		if(focusStage == 2) {
			UITutorialManager.Instance.InitUITutorialManager("Upgrade_T_3001", true);
		} else {
			UITutorialManager.Instance.InitUITutorialManager("Upgrade_S_3007", true);
		}
	}

	/// <summary>
	/// Runs when the open animation ends: it marks the popup as open, loads the button prefabs that
	/// SetUpgradeBtn needs, and starts building the current tab's cells from index 0.
	/// </summary>
	private void EndOpen()
	{
		isOpenCompleted = true;

		objUpgradeBtn_Max_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_Max") as GameObject;
		objUpgradeBtn_CoinGem_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_CoinGem") as GameObject;
		objUpgradeBtn_Gem_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_Gem") as GameObject;
		objUpgradeBtn_Coin_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_Coin") as GameObject;

		curCellCount = 0;
		maxCellCount = _UpgradeList[iCurTapKind].Count;
		StartCoroutine("CreateScroll");
	}

	/// <summary>
	/// Instantiates the popup prefab under "UI Root" and finds its parts by object name, so renamed
	/// objects in the prefab would leave these fields null.
	/// </summary>
	private void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/UpgradePopup")) as GameObject;

		GameObject objParent = GameObject.Find("UI Root");
		objPrefab.transform.parent = objParent.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = new Vector3(0f, -110, 0f);

		_UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_ScrollViewUIPanel = _UIScrollView.GetComponent<UIPanel>();

		_UIScrollBar = objPrefab.GetComponentInChildren<UIScrollBar>();
		
		UIGrid[] allGrid = objPrefab.GetComponentsInChildren<UIGrid>();
		foreach(UIGrid obj in allGrid) {
			if(obj.name.Equals("KitchenGrid")) {
				_UIGrid[0] = obj;
			} else if(obj.name.Equals("InteriorGrid")) {
				_UIGrid[1] = obj;
			}
		}

		UIButton[] allButton = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton obj in allButton) {
			if(obj.name.Equals("CloseBtn")) {
				obj.onClick.Add(new EventDelegate(ClickClose));
			} else if(obj.name.Equals("KitchenTapBtn")) {
				btnKitchenTap = obj;
				btnKitchenTap.onClick.Add(new EventDelegate(ClickKitchenTap));
			} else if(obj.name.Equals("InteriorTapBtn")) {
				btnInteriorTap = obj;
				btnInteriorTap.onClick.Add(new EventDelegate(ClickInteriorTap));
			}
		}
		// Tab buttons stay disabled until CreateScroll has built every cell of the tab, so a tab
		// switch cannot start a second build midway.
		btnKitchenTap.enabled = false;
		btnInteriorTap.enabled = false;
		
		UISprite[] allSprite = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite obj in allSprite) {
			if(obj.name.Equals("KitchenIcon")) {
				sprKitchenTitle = obj;
				obj.spriteName = "title_kitchen_ko";
			} else if(obj.name.Equals("InteriorIcon")) {
				sprInteriorTitle = obj;
				obj.spriteName = "title_interior_ko";
			}
		}
		
		// Sets the tab visuals for the tab passed to Init.
		ChangeTapButton();
	}
	
	/// <summary>
	/// Builds one cell, yields for one frame, then starts itself again for the next index,
	/// spreading the work across frames. With 3 items it runs for indexes 0, 1 and 2 and finishes
	/// on the third pass.
	/// </summary>
	private IEnumerator CreateScroll()
	{
		bool load = CreateCell(curCellCount);
		
		yield return load;
		
		// With an empty list maxCellCount is 0, CreateCell(0) returns at once, and since 0 < -1 is
		// false the buttons are enabled on the first pass.
		if(curCellCount < maxCellCount - 1) {
			curCellCount++;
			StartCoroutine("CreateScroll");
		} else {
			btnKitchenTap.enabled = true;
			btnInteriorTap.enabled = true;

			// In the kitchen tutorial the list is scrolled to the position for the tutorial step
			// and then locked; ClickUpgrade enables the scroll view again.
			if(iCurTapKind == 0 && isTutorial) {
				if(focusStage == 2) {
					_UIScrollView.SetDragAmount(0.25f, 0f, false);
					_UIScrollBar.value = 0.25f;
				} else if(focusStage == 4) {
					_UIScrollView.SetDragAmount(0.75f, 0f, false);
					_UIScrollBar.value = 0.75f;
				}
				
				_UIScrollView.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Instantiates the closed or open cell prefab for one list entry, fills its labels and icons,
	/// and repositions the grid. It always returns true, and an out-of-range index adds nothing.
	/// </summary>
	private bool CreateCell(int Index)
	{
		List<UPGRADE_CELL_INFOMATION> upgradeList = _UpgradeList[iCurTapKind];
		
		if(Index >= upgradeList.Count) {
			return true;
		}
		
		UPGRADE_CELL_INFOMATION upgradeInfo = upgradeList[Index];
		
		GameObject objCell = null;
		// Level 0 means the item is still locked: it gets the closed prefab, a faded icon and the
		// open-stage text, while other levels get values and an upgrade button.
		if(upgradeInfo.Lv == 0) {
			objCell = GameObject.Instantiate(objUpgradeCell_Close_Resource);
		} else {
			objCell = GameObject.Instantiate(objUpgradeCell_Open_Resource);
		}
		// The name carries the item KEY after "cell_", and ClickUpgrade, UpdateCell and
		// UpdatePriceColor all strip that prefix to find the data again.
		objCell.name = "cell_" + upgradeInfo.KEY;
		objCell.transform.parent = _UIGrid[iCurTapKind].gameObject.transform;
		objCell.transform.localScale = new Vector3(1f, 1f, 1f);
		
		UILabel[] allLabel = objCell.GetComponentsInChildren<UILabel>();
		foreach(UILabel obj in allLabel) {
			if(obj.name.Equals("Name")) {
				obj.trueTypeFont = Config.Instance.FONT;
				obj.text = upgradeInfo.Name;
			} else if(obj.name.Equals("Explain")) {
				obj.trueTypeFont = Config.Instance.FONT;
				// Kept so the locked branch below can write the open-stage text into this cell's
				// label.
				labelExplain = obj;
			}
		}
		
		UISprite[] allSprite = objCell.GetComponentsInChildren<UISprite>();
		foreach(UISprite obj in allSprite) {
			if(obj.name.Equals("TypeIcon")) {
				sprTypeIcon = obj;
			} else if(obj.name.Equals("Grade")) {
				sprGrade = obj;
			} else if(obj.name.Equals("coin_icon")) {
				sprCoinIcon = obj;
			} else if(obj.name.Equals("gem_icon")) {
				sprGemIcon = obj;
			} else if(obj.name.Equals("NewIcon")) {
				obj.gameObject.SetActive(false);

				// The NEW marker is shown only on the kitchen tab and only for items whose
				// OpenStage is beyond the stage stored when the popup was last closed.
				if(iCurTapKind == 0) {
					if(upgradeInfo.OpenStage > lastLookStage) {
						obj.gameObject.SetActive(true);
					}
				}
			}
		}
		
		SetGrade(objCell, upgradeInfo);
		
		// Locked cells use alpha 0.4 on the icon; open cells use full alpha.
		if(upgradeInfo.Lv == 0) {
			SetIconImage(objCell, upgradeInfo, 1f, 0.4f);
			
			labelExplain.text = string.Format(Extern.GetMsg("OPEN_STAGE"), upgradeInfo.OpenStage);
		} else {
			SetIconImage(objCell, upgradeInfo, 1f, 1f);
			
			SetTypeAndValue(objCell, upgradeInfo);
			
			SetUpgradeBtn(objCell, upgradeInfo);
		}
		
		// Repositioning after every cell keeps the grid laid out while cells arrive one per frame.
		_UIGrid[iCurTapKind].Reposition();
		_ScrollViewUIPanel.Refresh();
		
		return true;
	}
	
	/// <summary>
	/// The selected tab gets the "_0" texture, a full-alpha title and scale 1; the other gets the
	/// "_1" texture, alpha 0.7 and scale 0.8. The scroll bar is reset to the start.
	/// </summary>
	private void ChangeTapButton()
	{
		UITexture textureKitchen = btnKitchenTap.gameObject.GetComponent<UITexture>();
		if(iCurTapKind == 0) {
			textureKitchen.mainTexture = (Texture)Resources.Load("Over100/Texture/title_mail_0");
			sprKitchenTitle.alpha = 1f;
			sprKitchenTitle.transform.localScale = new Vector3(1f, 1f, 1f);
		} else {
			textureKitchen.mainTexture = (Texture)Resources.Load("Over100/Texture/title_mail_1");
			sprKitchenTitle.alpha = 0.7f;
			sprKitchenTitle.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		}
		
		UITexture textureInterior = btnInteriorTap.gameObject.GetComponent<UITexture>();
		if(iCurTapKind == 1) {
			textureInterior.mainTexture = (Texture)Resources.Load("Over100/Texture/title_message_0");
			sprInteriorTitle.alpha = 1f;
			sprInteriorTitle.transform.localScale = new Vector3(1f, 1f, 1f);
		} else {
			textureInterior.mainTexture = (Texture)Resources.Load("Over100/Texture/title_message_1");
			sprInteriorTitle.alpha = 0.7f;
			sprInteriorTitle.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		}

		_UIScrollBar.value = 0f;
	}
	
	/// <summary>
	/// Picks the grade sprite named "MaxLv_Lv" and resizes the widget to that atlas sprite's size;
	/// a max level of 5 at level 2 uses "5_2".
	/// </summary>
	private void SetGrade(GameObject cellObejct, UPGRADE_CELL_INFOMATION Info)
	{
		UISprite[] allSprite = cellObejct.GetComponentsInChildren<UISprite>();
		foreach(UISprite obj in allSprite) {
			if(obj.name.Equals("Grade")) {
				obj.spriteName = string.Format("{0}_{1}", Info.MaxLv, Info.Lv);

				obj.width = obj.GetAtlasSprite().width;
				obj.height = obj.GetAtlasSprite().height;

				return;
			}
		}
		
		return;
	}
	
	/// <summary>
	/// Loads the icon texture from the current area's asset bundle by the item's ImageIcon and
	/// applies it with the given percent and alpha.
	/// </summary>
	private void SetIconImage(GameObject cellObject, UPGRADE_CELL_INFOMATION Info, float Percent, float Alpha = 1f)
	{
		UITexture imgIcon = cellObject.GetComponentInChildren<UITexture>();
		
		Texture textureIcon = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), Info.ImageIcon);
		
		GameExtern.ChangeUITextures(imgIcon, textureIcon, Percent, Alpha);
	}
	
	/// <summary>
	/// Sets the type icon and the localized type text from the attribute, then writes the current
	/// and next values.
	/// </summary>
	private void SetTypeAndValue(GameObject cellObject, UPGRADE_CELL_INFOMATION Info)
	{
		string strType = string.Empty;
		
		// sprTypeIcon must already point at this cell's TypeIcon, which the scan in CreateCell or
		// EndUpdateEffect sets just before.
		switch(Info.m_ItemAttribute.Attr) {
		case UpgradeAttribute.OperationTime:
			sprTypeIcon.spriteName = "time";
			strType = Extern.GetMsg("OPERATION_LV");
			break;
		case UpgradeAttribute.PlayTime:
			sprTypeIcon.spriteName = "playtime";
			strType = Extern.GetMsg("PLAY_TIME_LV");
			break;
		case UpgradeAttribute.WaitTime:
			sprTypeIcon.spriteName = "guesttime";
			strType = Extern.GetMsg("WAIT_TIME_LV");
			break;
		case UpgradeAttribute.Bonus:
			sprTypeIcon.spriteName = "tip";
			strType = Extern.GetMsg("BONUS_LV");
			break;
		case UpgradeAttribute.Price:
			sprTypeIcon.spriteName = "price";
			strType = Extern.GetMsg("PRICE_LV");
			break;
		case UpgradeAttribute.Slot:
			sprTypeIcon.spriteName = "slot";
			strType = Extern.GetMsg("SLOT_LV");
			break;
		}
		
		UILabel[] allLabel = cellObject.GetComponentsInChildren<UILabel>();
		foreach(UILabel obj in allLabel) {
			if(obj.name.Equals("CurValue")) {
				obj.text = Info.m_ItemAttribute.Now.ToString();
			} else if(obj.name.Equals("NextValue")) {
				obj.text = Info.m_ItemAttribute.Next.ToString();
			} else if(obj.name.Equals("TypeName")) {
				obj.trueTypeFont = Config.Instance.FONT;
				obj.text = strType;
			}
		}
	}
	
	/// <summary>
	/// Replaces the cell's button: a max-level cell gets the Max prefab, and other cells get the
	/// prefab that matches which of Coin and Gem are above zero. The click is bound to ClickUpgrade
	/// with the cell object as its argument.
	/// </summary>
	private void SetUpgradeBtn(GameObject objCell, UPGRADE_CELL_INFOMATION Info)
	{
		// 이전 or 빈 버튼 삭제
		UIButton existBtn = objCell.GetComponentInChildren<UIButton>();
		// The old button is removed first so a refresh after an upgrade does not leave two buttons
		// in the cell.
		if(existBtn != null) {
			Destroy(existBtn.gameObject);
		}
		
		// 종류에 따른 버튼 생성
		GameObject objUpgradeBtn = null;
		
		if(Info.Lv == Info.MaxLv) {
			objUpgradeBtn = GameObject.Instantiate(objUpgradeBtn_Max_Resource);
		} else {
			if(Info.Coin > 0 && Info.Gem > 0) {
				objUpgradeBtn = GameObject.Instantiate(objUpgradeBtn_CoinGem_Resource);
			} else if(Info.Coin == 0 && Info.Gem > 0) {
				objUpgradeBtn = GameObject.Instantiate(objUpgradeBtn_Gem_Resource);
			} else if(Info.Coin > 0 && Info.Gem == 0) {
				objUpgradeBtn = GameObject.Instantiate(objUpgradeBtn_Coin_Resource);
			}
		}
		
		// The name uses the item ID so the tutorial can check which button was pressed through
		// IsButtonDown.
		objUpgradeBtn.name = "UpgradeBtn_" + Info.ID;
		objUpgradeBtn.transform.parent = objCell.transform;
		objUpgradeBtn.transform.localPosition = new Vector3(0f, -230, -1f);
		objUpgradeBtn.transform.localScale = new Vector3(1f, 1f, 1f);
		
		UIButton cellUpgradeBtn = objUpgradeBtn.GetComponent<UIButton>();
		if(cellUpgradeBtn != null) {
			// The method is bound by name with one GameObject parameter, so ClickUpgrade receives
			// the cell, not the button.
			EventDelegate ed = new EventDelegate(this, "ClickUpgrade");
			ed.parameters[0] = new EventDelegate.Parameter();
			ed.parameters[0].obj = objCell;
			ed.parameters[0].expectedType = typeof(GameObject);
			
			EventDelegate.Add(cellUpgradeBtn.onClick, ed);
		}
		
		// 비용에 따른 색상 갱신
		UpgradeBtnPriceColor(objUpgradeBtn, Info);
	}
	
	/// <summary>
	/// Writes the coin and gem costs with thousands separators and colors a cost red when the
	/// user's balance is below it; a 1200 coin cost with 1000 coins on hand shows red.
	/// </summary>
	private void UpgradeBtnPriceColor(GameObject objUpgradeBtn, UPGRADE_CELL_INFOMATION Info)
	{
		UILabel[] allLabel = objUpgradeBtn.GetComponentsInChildren<UILabel>();
		
		foreach(UILabel obj in allLabel) {
			if(obj.name.Equals("coin_count")) {
				obj.text = Extern.GetByTheThousands(Info.Coin);
				obj.color = Color.white;
				
				if(ModelManager.Instance.GetUserData().Coin < Info.Coin) {
					obj.color = Color.red;
				}
			} else if(obj.name.Equals("gem_count")) {
				obj.text = Extern.GetByTheThousands(Info.Gem);
				obj.color = Color.white;
				
				if(ModelManager.Instance.GetUserData().Gem < Info.Gem) {
					obj.color = Color.red;
				}
			}
		}
	}

	/// <summary>
	/// Builds the kitchen list from item groups "M", "T", "B" and "S" of the current area. An item
	/// gets a cell for an attribute only when that attribute's max level is above 1, so items still
	/// at level 0 are listed and shown as locked.
	/// </summary>
	private void SetKitchenData()
	{
		List<ItemStruct> listM = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "M");
		foreach(ItemStruct obj in listM) {
			int itemLevel = ModelManager.Instance.GetItemData().GetSlotLv(obj.ID);
			// M items can yield both a Slot cell and an OperationTime cell, and T items add to the
			// same slot dictionary, so Add throws if an ID appears in both groups.
			if(obj.MaxSlotLevel > 1) {
				m_CellSlotDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxSlotLevel, UpgradeAttribute.Slot));
			}
			
			itemLevel = ModelManager.Instance.GetItemData().GetOperationLv(obj.ID);
			if(obj.MaxOperationLevel > 1) {
				m_CellTimeDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxOperationLevel, UpgradeAttribute.OperationTime));
			}
		}
		
		List<ItemStruct> listT = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "T");
		foreach(ItemStruct obj in listT) {
			int itemLevel = ModelManager.Instance.GetItemData().GetSlotLv(obj.ID);
			if(obj.MaxSlotLevel > 1) {
				m_CellSlotDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxSlotLevel, UpgradeAttribute.Slot));
			}
		}
		
		List<ItemStruct> listB = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "B");
		foreach(ItemStruct obj in listB) {
			int itemLevel = ModelManager.Instance.GetItemData().GetPriceLv(obj.ID);
			if(obj.MaxPriceLevel > 1) {
				m_CellPriceDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxPriceLevel, UpgradeAttribute.Price));
			}
		}
		
		List<ItemStruct> listS = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "S");
		foreach(ItemStruct obj in listS) {
			int itemLevel = ModelManager.Instance.GetItemData().GetPriceLv(obj.ID);
			if(obj.MaxPriceLevel > 1) {
				m_CellPriceDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxPriceLevel, UpgradeAttribute.Price));
			}
		}
		
		// Dictionary value order decides the cell order inside each attribute, and the final order
		// is every slot entry, then time, then price.
		List<UPGRADE_CELL_INFOMATION> listSlot = m_CellSlotDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> listTime = m_CellTimeDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> listPrice = m_CellPriceDic.Values.ToList();
		
		// For this one area the last price entry is moved to index 1 of the price list before the
		// lists are joined.
		if(GameExtern.Instance.AreaItem == AreaItems.A_0016) {
			// 마지막 인덱스 아이템을 1번으로 옮겨줌
			Insert(listPrice, 1, (listPrice.Count - 1));
		}
		
		_UpgradeList[0] = listSlot.Concat(listTime).Concat(listPrice).ToList();
	}

	/// <summary>
	/// Shifts items right from focus, putting list[value] at focus. With [a,b,c,d], focus 1 and
	/// value 3, the loop writes d, b, c into indexes 1 to 3 and gives [a,d,b,c]. It acts as a move
	/// when value is the last index, as in the call above.
	/// </summary>
	public static void Insert<T> (IList<T> list, int focus, int value) {
		
		T item = list[value];
		
		for (int i = focus; i < list.Count; ++i) {
			T item_next = list[i];
			list[i] = item;
			
			item = item_next;
		}
	}
	
	/// <summary>
	/// Builds the interior list. Unlike the kitchen tab, an entry is added only when the item's
	/// current level for that attribute is above 0, so items not yet owned at that attribute get no
	/// cell.
	/// </summary>
	private void SetInteriorData()
	{
		List<ItemStruct> listI = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "I");
		foreach(ItemStruct obj in listI) {
			int itemLevel = ModelManager.Instance.GetItemData().GetPlaytimeLv(obj.ID);
			if(itemLevel > 0) {
				m_CellPlaytimeDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxPlaytimeLevel, UpgradeAttribute.PlayTime));
			}
			
			itemLevel = ModelManager.Instance.GetItemData().GetWaittimeLv(obj.ID);
			if(itemLevel > 0) {
				m_CellWaittimeDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxWaittimeLevel, UpgradeAttribute.WaitTime));
			}
			
			itemLevel = ModelManager.Instance.GetItemData().GetBonusLv(obj.ID);
			if(itemLevel > 0) {
				m_CellBonusDic.Add(obj.ID.ToString(), new UPGRADE_CELL_INFOMATION(obj.ID, obj.Name, itemLevel, obj.MaxBonusLevel, UpgradeAttribute.Bonus));
			}
		}
		
		List<UPGRADE_CELL_INFOMATION> listPlaytime = m_CellPlaytimeDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> listWaittime = m_CellWaittimeDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> listBonus = m_CellBonusDic.Values.ToList();
		
		// The final order is every play-time entry, then wait-time, then bonus.
		_UpgradeList[1] = listPlaytime.Concat(listWaittime).Concat(listBonus).ToList();
	}
	
	/// <summary>
	/// Switches to the kitchen grid. Cells are built only the first time, when the grid has no
	/// children; after that the existing cells are just shown again.
	/// </summary>
	private void ClickKitchenTap()
	{
		if(PopupUIManager.Instance.CanNotClickButton()) {
			return;
		}
		
		if(isWaitServerResponse) {
			return;
		}
		
		iCurTapKind = 0;

		_UIGrid[0].gameObject.SetActive(true);
		_UIGrid[1].gameObject.SetActive(false);
		
		// The tab buttons are disabled while building, and CreateScroll enables them again once
		// the last cell is made.
		if(_UIGrid[0].GetChildList().Count < 1) {
			btnKitchenTap.enabled = false;
			btnInteriorTap.enabled = false;
			curCellCount = 0;
			maxCellCount = _UpgradeList[iCurTapKind].Count;
			StartCoroutine("CreateScroll");
		}
		
		ChangeTapButton();
		
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}
	
	/// <summary>
	/// Mirrors ClickKitchenTap for tab 1, building the interior cells on the first visit only.
	/// </summary>
	private void ClickInteriorTap()
	{
		if(PopupUIManager.Instance.CanNotClickButton()) {
			return;
		}
		
		if(isWaitServerResponse) {
			return;
		}
		
		iCurTapKind = 1;

		_UIGrid[1].gameObject.SetActive(true);
		_UIGrid[0].gameObject.SetActive(false);
		
		if(_UIGrid[1].GetChildList().Count < 1) {
			btnKitchenTap.enabled = false;
			btnInteriorTap.enabled = false;
			curCellCount = 0;
			maxCellCount = _UpgradeList[iCurTapKind].Count;
			StartCoroutine("CreateScroll");
		}
		
		ChangeTapButton();
		
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}
	
	/// <summary>
	/// Finds the clicked cell's data in the current tab's list by KEY and sends the request. During
	/// the tutorial only the expected button goes through and the free command is used; otherwise
	/// both balances are checked locally first.
	/// </summary>
	private void ClickUpgrade(GameObject cellObj)
	{
		if(!isOpenCompleted) {
			return;
		}
		
		if(isWaitServerResponse) {
			return;
		}
		
		// Replace removes every "cell_" in the name, leaving the KEY that CreateCell put after the
		// prefix.
		string keyItem = cellObj.name.Replace("cell_", string.Empty);
		
		UPGRADE_CELL_INFOMATION[] upgradeList = _UpgradeList[iCurTapKind].ToArray();
		foreach(UPGRADE_CELL_INFOMATION obj in upgradeList) {
			if(keyItem.Equals(obj.KEY)) {
				// In the tutorial there is no balance check; the free upgrade command is sent and
				// the scroll view locked by CreateScroll is enabled again.
				if(UITutorialManager.Instance.m_IsTutorial) {
					if(!UITutorialManager.Instance.IsButtonDown("UpgradeBtn_" + obj.ID)) {
						return;
					}

					_UIScrollView.enabled = true;
					SendItemUpgradePacketFromFree(obj);
				} else {
					if(ModelManager.Instance.GetUserData().Coin < obj.Coin || ModelManager.Instance.GetUserData().Gem < obj.Gem) {
						GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"), null);
						return;
					}
					
					SendItemUpgradePacket(obj);
				}

				break;
			}
		}

		return;
	}
	
	/// <summary>
	/// Finds the cell on the current tab whose name matches info.KEY, keeps it and its data for
	/// EndUpdateEffect, and starts the upgrade effect on it.
	/// </summary>
	private void UpdateCell(UPGRADE_CELL_INFOMATION info)
	{
		Transform[] childs = _UIGrid[iCurTapKind].GetChildList().ToArray();
		if(childs == null) {
			return;
		}
		
		foreach(Transform obj in childs) {
			string thisKey = obj.gameObject.name.Replace("cell_", string.Empty);
			if(thisKey.Equals(info.KEY)) {
				curUpgradeCellInfo = info;
				curUpgradeCellObject = obj.gameObject;

				SetUpdateEffect(obj.gameObject, info);

				break;
			}
		}
		
		return;
	}
			
	/// <summary>
	/// Plays the Spine effect on the cell icon at 1.5x speed, using "maxlevel" when the new level
	/// is the maximum and "upgrade" otherwise, and times the refresh and the icon tween from the
	/// clip length.
	/// </summary>
	private void SetUpdateEffect(GameObject obj, UPGRADE_CELL_INFOMATION info)
	{
		GameObject objAni = Instantiate(Resources.Load("Prefabs/Effect/Upgrade")) as GameObject;
		
		UITexture texture = obj.GetComponentInChildren<UITexture>();
		
		objAni.transform.parent = texture.transform;
		objAni.transform.localPosition = new Vector3(0f, -100f, 0f);
		objAni.transform.localScale = new Vector3(1f, 1f, 1f);
		
		upgradeAni = objAni.GetComponent<SkeletonAnimation>();
		// DeleteUpdateEffect runs when the clip completes and ends the wait that started when the
		// request was sent.
		upgradeAni.state.Complete += DeleteUpdateEffect;
		
		upgradeAni.skeleton.SetToSetupPose();
		
		upgradeAni.state.TimeScale = 1.5f;
		
		Spine.Animation objAnimation;
		
		if(info.MaxLv == info.Lv) {
			upgradeAni.state.SetAnimation(0, "maxlevel", false);
			objAnimation = upgradeAni.Skeleton.Data.FindAnimation("maxlevel");
		} else {
			upgradeAni.state.SetAnimation(0, "upgrade", false);
			objAnimation = upgradeAni.Skeleton.Data.FindAnimation("upgrade");
		}
		
		float aniDuration = objAnimation.duration;
		
		// Real time is clip time divided by TimeScale, so with a 2 second clip the cell is
		// refreshed after 1 / 1.5 ≈ 0.67 s, halfway through the effect.
		Invoke("EndUpdateEffect", (objAnimation.duration * 0.5f) / upgradeAni.state.TimeScale);
		
		// With the same 2 second clip the icon waits (1 - 0.2) / 1.5 ≈ 0.53 s, then shrinks from
		// 1.5x to 1x over 0.3 / 1.5 = 0.2 s, ending near the refresh point.
		TweenScale ts = texture.gameObject.AddComponent<TweenScale>();
		ts.delay = (objAnimation.duration * 0.5f - 0.2f) / upgradeAni.state.TimeScale;
		ts.from = new Vector3(1.5f, 1.5f, 1f);
		ts.to = new Vector3(1f, 1f, 1f);
		ts.duration = (objAnimation.duration * 0.5f * 0.3f) / upgradeAni.state.TimeScale;
		ts.method = UITweener.Method.EaseInOut;
	}
	
	/// <summary>
	/// Destroys the effect object and frees the popup: scrolling comes back and new clicks, tab
	/// changes and closing are allowed again.
	/// </summary>
	private void DeleteUpdateEffect(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		Destroy(upgradeAni.gameObject);
		
		_UIScrollView.enabled = true;
		isWaitServerResponse = false;
	}
	
	/// <summary>
	/// Scans the upgraded cell again so the shared sprite fields point into it, then redraws grade,
	/// icon, values and button with the new level. All prices are recolored, since the upgrade
	/// changed the balance.
	/// </summary>
	private void EndUpdateEffect()
	{
		UISprite[] allSprite = curUpgradeCellObject.GetComponentsInChildren<UISprite>();
		foreach(UISprite obj in allSprite) {
			if(obj.name.Equals("TypeIcon")) {
				sprTypeIcon = obj;
			} else if(obj.name.Equals("Grade")) {
				sprGrade = obj;
			} else if(obj.name.Equals("coin_icon")) {
				sprCoinIcon = obj;
			} else if(obj.name.Equals("gem_icon")) {
				sprGemIcon = obj;
			}
		}
		
		SetGrade(curUpgradeCellObject, curUpgradeCellInfo);
		SetIconImage(curUpgradeCellObject, curUpgradeCellInfo, 1f);
		SetTypeAndValue(curUpgradeCellObject, curUpgradeCellInfo);
		SetUpgradeBtn(curUpgradeCellObject, curUpgradeCellInfo);

		UpdatePriceColor();
	}
	
	/// <summary>
	/// Walks every cell in both grids, skips cells with no UIButton, looks up each cell's data by
	/// the KEY in its name, and recolors its price labels.
	/// </summary>
	public void UpdatePriceColor()
	{
		for(int i = 0; i < _UIGrid.Length; i++) {
			for(int j = 0; j < _UIGrid[i].GetChildList().Count; j++) {
				GameObject obj = _UIGrid[i].GetChildList()[j].gameObject;
				
				UIButton cellUpgradeBtn = obj.GetComponentInChildren<UIButton>();
				if(cellUpgradeBtn == null) {
					continue;
				}
				
				string key = obj.name.Replace("cell_", string.Empty);
				
				// The lookup uses list i, which lines up with grid i because cells are built from
				// _UpgradeList with the same tab index.
				UPGRADE_CELL_INFOMATION info = _UpgradeList[i].Find(item => item.KEY.Equals(key));
				
				UpgradeBtnPriceColor(cellUpgradeBtn.gameObject, info);
			}
		}
	}
	
	/// <summary>
	/// Locks input and scrolling, then queues a paid upgrade request with the session, area, item
	/// ID and attribute number. RecvItemUpgradePacket handles the reply.
	/// </summary>
	private void SendItemUpgradePacket(UPGRADE_CELL_INFOMATION info)
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		
		isWaitServerResponse = true;
		
		_UIScrollView.enabled = false;
		
		ModelManager modelmanager = ModelManager.Instance;
		GameObject obj = new GameObject("Request");
		Request request = obj.AddComponent<Request>();
		request.JsonInsertString(modelmanager.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertString(info.ID, "item_id");
		request.JsonInsertInt((int)(info.UpgradeAttr), "func_id");
		request.DoneFun = RecvItemUpgradePacket;
		request.m_nCmd = Cmds.ITEM_UPGRADE;
		
		VirtualServer.Instance.PushPacket(request);
	}
	
	/// <summary>
	/// Same request as SendItemUpgradePacket but with the free upgrade command, used on the
	/// tutorial path.
	/// </summary>
	private void SendItemUpgradePacketFromFree(UPGRADE_CELL_INFOMATION info)
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		
		isWaitServerResponse = true;
		
		_UIScrollView.enabled = false;
		
		ModelManager modelmanager = ModelManager.Instance;
		GameObject obj = new GameObject("Request");
		Request request = obj.AddComponent<Request>();
		request.JsonInsertString(modelmanager.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertString(info.ID, "item_id");
		request.JsonInsertInt((int)(info.UpgradeAttr), "func_id");
		request.DoneFun = RecvItemUpgradePacket;
		request.m_nCmd = Cmds.ITEM_UPGRADE_FREE;
		
		VirtualServer.Instance.PushPacket(request);
	}
	
	/// <summary>
	/// On success, uses the reply's item ID and attribute to find the cell data, logs the spend,
	/// sets the new level, and starts the cell effect, which later releases the input lock. On any
	/// error it unlocks at once and shows the not-enough-money message.
	/// </summary>
	private void RecvItemUpgradePacket(JSONNode response, Errors error)
	{
		if(error == Errors.NONE) {
			Sound.Play(SND.UPGRADE_SND, false, false);
			
			string curID = response["upgrade"]["item_id"].Value;
			int curItemLevel = response["upgrade"]["item_lv"].AsInt;
			// The attribute number in the reply picks the dictionary; the ID must exist in that
			// dictionary, or the indexer throws.
			UpgradeAttribute attr = (UpgradeAttribute)response["upgrade"]["func_id"].AsInt;
			UPGRADE_CELL_INFOMATION upgradeInfo = null;
			
			switch(attr) {
			case UpgradeAttribute.Slot:
				upgradeInfo = m_CellSlotDic[curID];
				break;
			case UpgradeAttribute.OperationTime:
				upgradeInfo = m_CellTimeDic[curID];
				break;
			case UpgradeAttribute.Price:
				upgradeInfo = m_CellPriceDic[curID];
				break;
			case UpgradeAttribute.PlayTime:
				upgradeInfo = m_CellPlaytimeDic[curID];
				break;
			case UpgradeAttribute.WaitTime:
				upgradeInfo = m_CellWaittimeDic[curID];
				break;
			case UpgradeAttribute.Bonus:
				upgradeInfo = m_CellBonusDic[curID];
				break;
			}

			// Currency use is logged under the current tab's page name, once per currency that
			// costs more than zero.
			if(iCurTapKind == 0) {
				if(upgradeInfo.Gem > 0) {
					GameAnalyticsManager.Instance.GAMoenyUseLog("kitchen upgrade page", curID, "Gems", System.Math.Abs(upgradeInfo.Gem));
				}
				
				if(upgradeInfo.Coin > 0) {
					GameAnalyticsManager.Instance.GAMoenyUseLog("kitchen upgrade page", curID, "Conys", System.Math.Abs(upgradeInfo.Coin));
				}
			} else if(iCurTapKind == 1) {
				if(upgradeInfo.Gem > 0) {
					GameAnalyticsManager.Instance.GAMoenyUseLog("interior upgrade page", curID, "Gems", System.Math.Abs(upgradeInfo.Gem));
				}
				
				if(upgradeInfo.Coin > 0) {
					GameAnalyticsManager.Instance.GAMoenyUseLog("interior upgrade page", curID, "Conys", System.Math.Abs(upgradeInfo.Coin));
				}
			}

			// SetLevel runs before UpdateCell so the effect choice and the refreshed cell both use
			// the new level. The cost fields logged below are read after it.
			upgradeInfo.SetLevel(curItemLevel);
			
			UpdateCell(upgradeInfo);
			
			UserMoneyUI.Instance.UpdateUserMoney(true);
			
			// Each successful upgrade adds one to the guest quest trigger.
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1002, 1);

			var dicParam = new Dictionary<string, object>();
			dicParam.Clear();
			dicParam.Add("Item ID", curID);
			dicParam.Add("Item Level", curItemLevel);
			
			GameLog.Instance.LogEvent("Item Upgrade", dicParam);

			
			// The second analytics event uses a fixed parameter set, with cost and resulting level
			// filled in and unused fields left as zero or empty.
			var analyticsParameters = new Dictionary<string, object>(); 
			analyticsParameters.Clear();
			analyticsParameters.Add("LogNo", "30105");
			analyticsParameters.Add("UseCoin", upgradeInfo.Coin);
			analyticsParameters.Add("GainCoin",0);
			analyticsParameters.Add("GainpCoin",0);
			analyticsParameters.Add("UseGem",upgradeInfo.Gem);
			analyticsParameters.Add("GainGem",0);
			analyticsParameters.Add("GainpGem",0);
			analyticsParameters.Add("UseVitamin","0");
			analyticsParameters.Add("GainVitamin",0);
			analyticsParameters.Add("GainpVitamin",0);
			analyticsParameters.Add("GainTiara",0);
			analyticsParameters.Add("GainpTiara",0);
			analyticsParameters.Add("UseTiara",0);
			analyticsParameters.Add("GainTicket",0);
			analyticsParameters.Add("UseTicket",0);
			analyticsParameters.Add("BeforeHair",string.Empty);
			analyticsParameters.Add("BeforeEye",string.Empty);
			analyticsParameters.Add("BeforeBody",string.Empty);
			analyticsParameters.Add("BeforeShoulder",string.Empty);
			analyticsParameters.Add("MailSender",string.Empty);
			analyticsParameters.Add("MailMessage",string.Empty);
			analyticsParameters.Add("Content", KochavaManager.Instance.GetContentName(GameExtern.Instance.AreaItem));
			analyticsParameters.Add("Product_ID", upgradeInfo.ID);
			analyticsParameters.Add("Result", upgradeInfo.Lv);
			analyticsParameters.Add("ETC", upgradeInfo.ID);
			
			KochavaManager.Instance.SendEvent ("Purchase for Stage Upgrade", analyticsParameters);
		} else {
			_UIScrollView.enabled = true;
			isWaitServerResponse = false;
			
			Sound.Play(SND.LACK_SND, false, false);
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"), null);
		}
	}
	
	/// <summary>
	/// Closing is ignored during the tutorial, before the open animation ends, and while a request
	/// or its effect is pending.
	/// </summary>
	private void ClickClose()
	{
		if(UITutorialManager.Instance.m_IsTutorial) {
			return;
		}
		
		if(!isOpenCompleted) {
			return;
		}
		
		if(isWaitServerResponse) {
			return;
		}

		// Saving the current try stage means items that opened up to this stage no longer show the
		// NEW marker the next time the popup opens.
		Config.Instance.SetUpgradeLookStage(GameExtern.Instance.AreaItem, ModelManager.Instance.GetStageModel().GetNormalTryStage());

		PopupUIManager.Instance.RemoveObject(gameObject);

		// Passes "Release" by name to be called when the close animation ends.
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");

		if(GameExtern.Instance.m_GameMode != GameMode.RANKING) {
			StageMenuUI.Instance.SetKitchenPercent();
			StageMenuUI.Instance.SetInteriorPercent();

			CircleManager.Instance.SendTriggerPacket();
			CircleManager.Instance.ShowStageHand();
		}

		Sound.Play(SND.SELECT_BT_SND, false, false);
	}
	
	/// <summary>
	/// Called after the close animation. In ranking mode it first unloads the selected area's asset
	/// bundle and refreshes the ranking lobby's item info.
	/// </summary>
	private void Release()
	{
		if(GameExtern.Instance.m_GameMode == GameMode.RANKING) {
			MyAssetBundle.UnloadAssetBundle(RankingEvent.Instance.m_nowSelectAreaItem.ToString());

			RankingLobbyManager.GetClass().UpdateItemInfo();
		}
		
		// Destroys the prefab and this object; OnDestroy then clears the static instance and the
		// resource references.
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
