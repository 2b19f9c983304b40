/*
 * Builds the popup for choosing friends to send gift tickets to, in pages of up to 50 cells. Init
 * lists each non-self friend from myFriendDic, instantiates the popup and fills the grid one cell
 * per frame through CreateScroll. Paging, the select-all toggle and single-cell clicks all work
 * through each friend's SEND_TICKET: 2 marks a selection, 3 a friend already sent to (grayed, with
 * no click handler), and 1 an entry that select-all may check. dicCellList maps ObnenixID to the
 * current page's sprites and is rebuilt on each page change. ClickOk passes the whole list to
 * SendSocialGiftPacket, and CompletedServerResponse grays out sent cells and reports rewards,
 * quest progress and analytics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Holds one cell's sprites so the selection and sent states can be shown without searching the
/// cell again.
/// </summary>
class CELL_INFO
{
	public UISprite sprCheckBack;
	public UISprite sprCheck;
	public UISprite sprIcon;
	public UISprite sprBack;
}

public class FriendsGiftSendPopup : MonoBehaviour {
	
	/// <summary>
	/// Page size: at most this many cells exist at once, and all paging math steps by it.
	/// </summary>
	private const int MAX_SCROLL_VIEW_FRIEND_COUNT = 50;
	
	private static FriendsGiftSendPopup _instance = null;
	public static FriendsGiftSendPopup Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType (typeof(FriendsGiftSendPopup)) as FriendsGiftSendPopup;
				if (!_instance)
				{
					GameObject container = new GameObject();
					container.name = "FriendsGiftSendPopup";
					_instance = container.AddComponent(typeof(FriendsGiftSendPopup)) as FriendsGiftSendPopup;
				}
			}
			return _instance;
		}
	}
	
	private GameObject objPrefab;
	private GameObject objGiftSendCell;
	
	private List<ObnenixFriend> giftFriendsList = new List<ObnenixFriend>();
	/// <summary>
	/// Keyed by ObnenixID, this covers only the cells of the current page.
	/// </summary>
	private Dictionary<string, CELL_INFO> dicCellList = new Dictionary<string, CELL_INFO>();
	
	private bool isOpenCompleted;
	private bool isWaitServerResponse;
	
	private UIScrollView _ScrollView;
	private UIGrid _UIGrid;
	private UIPanel _ScrollViewUIPanel;
	private UIScrollBar _UIScrollBar;
	
	private UIButton btnAllSelect;
	private UIButton btnOk;
	
	private int iCurCellCount;
	private int iMaxCellCount;
	
	private UILabel labelSendLimitCount;
	private int iMaxSocialSendCount;
	
	private UIButton btnNextPage;
	private UIButton btnPreviousPage;
	private int iCurPage;
	/// <summary>
	/// Number of selected friends at ClickOk time, kept for the quest and analytics calls in
	/// CompletedServerResponse.
	/// </summary>
	private int sendCount;
	
	public static bool IsCreatedInstance()
	{
		if(_instance == null)
		{
			return false;
		}
		return true;
	}
	
	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objGiftSendCell = null;
	}
	
	public bool IsWait()
	{
		if(isWaitServerResponse || !isOpenCompleted)
			return true;
		return false;
	}
	
	public void Init()
	{
		isOpenCompleted = true;
		isWaitServerResponse = false;
		iCurPage = 0;
		CreatePopup();
		
		iMaxSocialSendCount = JsonParse.Instance.GetSettingValue(SettingType.FaceBookSendCount);
		
		foreach(KeyValuePair<string, ObnenixFriend> data in ObnenixSDKManager.Instance.myFriendDic)
		{
			if(data.Value.ME)
				continue;
			
			giftFriendsList.Add(data.Value);
		}
		
		objGiftSendCell = Resources.Load ("Over100/SocialUI/FriendsGiftSendCell") as GameObject;
		iCurCellCount = 0;
		
		// Only the first page is built here; for example, 73 friends give 50 cells now and the
		// other 23 through ClickNextPage.
		if(giftFriendsList.Count > MAX_SCROLL_VIEW_FRIEND_COUNT)
		{
			iMaxCellCount = MAX_SCROLL_VIEW_FRIEND_COUNT;
		}
		else
		{		
			iMaxCellCount = giftFriendsList.Count;
		}
        
		// With no friends the coroutine is skipped, isOpenCompleted stays true, and the paging
		// buttons stay hidden as CreatePopup left them.
		if(iMaxCellCount > 0)
		{
			isOpenCompleted = false;
			StartCoroutine("CreateScroll");
		}
        
		// Runs after the list is filled so the label and OK button count any entries already at 2;
		// labelSendLimitCount must already have been found by CreatePopup.
		SetSendLimitCount();
	}
	
	public void Show()
	{
		objPrefab.SetActive(true);
	}
	
	public void Hide()
	{
		objPrefab.SetActive(false);
	}
	
	private void CreatePopup()
	{
		objPrefab = Instantiate( Resources.Load("Over100/SocialUI/FriendsGiftSendPopup") ) as GameObject;
		objPrefab.transform.parent = FriendsPopupBase.Instance.widgetBg.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		_ScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid = _ScrollView.GetComponentInChildren<UIGrid>();
		_ScrollViewUIPanel = _ScrollView.GetComponent<UIPanel>();
		_UIScrollBar = objPrefab.GetComponentInChildren<UIScrollBar>();
		
		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton curBtn in btns)
		{
			if(curBtn.name.Equals("OkBtn"))
			{
				btnOk = curBtn;
				btnOk.onClick.Add( new EventDelegate(ClickOk) );
				UISprite[] sprites = curBtn.gameObject.GetComponentsInChildren<UISprite>();
				UISprite okName = System.Array.Find(sprites, (delegate(UISprite a)
				{
					return a.name.Equals("OkName");
				}));
				if(okName != null)
				{
					okName.spriteName = "btn_send_ko";
				}
			}
			else if(curBtn.name.Equals("AllCheckBtn"))
			{
				btnAllSelect = curBtn;
				curBtn.onClick.Add( new EventDelegate(ClickAllCheck) );
				UISprite[] sprites = curBtn.gameObject.GetComponentsInChildren<UISprite>();
				UISprite checkName = System.Array.Find(sprites, (delegate(UISprite a)
				{
					return a.name.Equals("CheckName");
				}));
				if(checkName != null)
				{
					checkName.spriteName = "check_all_ko";
				}
			}
			else if(curBtn.name.Equals("NextBtn"))
			{
				btnNextPage = curBtn;
				btnNextPage.onClick.Add( new EventDelegate(ClickNextPage) );
				// Paging buttons start hidden, and SetNextPreviousBtn shows them once a page
				// finishes loading.
				btnNextPage.gameObject.SetActive(false);
			}
			else if(curBtn.name.Equals("PreviousBtn"))
			{
				btnPreviousPage = curBtn;
				btnPreviousPage.onClick.Add( new EventDelegate(ClickPreviousPage) );
				btnPreviousPage.gameObject.SetActive(false);
			}
		}
		
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel curLabel in labels)
		{
			if(curLabel.name.Equals("Explain"))
			{
				curLabel.trueTypeFont = Config.Instance.FONT;
				curLabel.text = Extern.GetMsg("FRIEND_GIFTSEND_MENT");
			}
			else if(curLabel.name.Equals("SendLimitCount"))
			{
				labelSendLimitCount = curLabel;
			}
		}
	}
	
	void SetSendLimitCount()
	{
		int giftCount = ObnenixSDKManager.Instance.m_GiftTodayCnt;
		// The local sendCount hides the field of the same name, which only ClickOk sets.
		int sendCount = giftFriendsList.FindAll((ObnenixFriend item) => item.SEND_TICKET == 2).Count;
        
		// Gifts already sent today plus current selections over the total friend count; for
		// example, 3 sent, 2 selected and 60 friends gives 5/60.
		labelSendLimitCount.text = (giftCount+sendCount) + "/" + giftFriendsList.Count;
		
		ChangeOkBtnImage(sendCount);
	}

	void ChangeOkBtnImage(int Count)
	{
		// A zero count grays the OK button and disables its collider so it cannot be pressed.
		if(Count < 1)
		{
			btnOk.normalSprite = "btn_send_1";
			btnOk.GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			btnOk.normalSprite = "btn_send_0";
			btnOk.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// Same one-cell-per-frame loop as the receive popup, but iCurCellCount starts at the page's
	/// first index and iMaxCellCount is one past its last, so the loop stops after index
	/// iMaxCellCount-1.
	/// </summary>
	private IEnumerator  CreateScroll()
	{
		bool load = CreateCell(iCurCellCount);
		yield return load;
		if(iCurCellCount < iMaxCellCount-1)
		{
			iCurCellCount++;
			StartCoroutine("CreateScroll");
		}
		else
		{
			isOpenCompleted = true;
			SetNextPreviousBtn();
		}
	}
	
	private bool CreateCell(int Index)
	{
		if(Index >= giftFriendsList.Count)
		{
			return true;
		}
		
		ObnenixFriend friend = giftFriendsList[Index];
		GameObject cell = Instantiate(objGiftSendCell) as GameObject;
		// The cell name carries the ObnenixID; ClickFriendCheck strips the "cell_" prefix to find
		// the entry in dicCellList.
		cell.name = "cell_" + friend.ObnenixID;
		cell.transform.parent = _UIGrid.gameObject.transform;
		cell.transform.localScale = new Vector3(1f, 1f, 1f);
		
		CELL_INFO curCell = new CELL_INFO();
		// Back Sprite
		UISprite[] sprites = cell.GetComponentsInChildren<UISprite>();
		foreach(UISprite curSprite in sprites)
		{
			// The back sprite is recognized by sharing the cell's new name, so the renaming above
			// must come first.
			if(curSprite.name.Equals(cell.name))
			{
				curCell.sprBack = curSprite;
			}
			else if(curSprite.name.Equals("check_button"))
			{
				curCell.sprCheckBack = curSprite;
			}
			else if(curSprite.name.Equals("check_mark"))
			{
				curCell.sprCheck = curSprite;
				// Check marks start hidden; their visibility is what ClickFriendCheck toggles and
				// what CompletedServerResponse tests.
				curCell.sprCheck.gameObject.SetActive(false);
			}
			else if(curSprite.name.Equals("icon"))
			{
				curCell.sprIcon = curSprite;
			}
		}
		
		// Dictionary.Add throws on a repeated key, so each ObnenixID may appear only once per page.
		dicCellList.Add(friend.ObnenixID, curCell);
		
		// Profile Image
		UITexture profile = cell.GetComponentInChildren<UITexture>();
		Photo photo = cell.AddComponent(typeof(Photo)) as Photo;
		photo.SetInfoFromUrl(friend.PictureUrl, profile, LayerMask.NameToLayer("NGUI"));
		
		// Name
		UILabel name = cell.GetComponentInChildren<UILabel>();
		name.trueTypeFont = Config.Instance.FONT;
		name.text = friend.UserName;
		
		// ClickBtn
		UIButton objBtn = cell.GetComponent<UIButton>();
		
		if(friend.SEND_TICKET == 3)		// 선물을 보냈으면
		{
			objBtn.GetComponent<UIButtonScale>().enabled = false;
			SetFriendCell(curCell, false);
		}
		else
		{
			// The cell GameObject is passed as the click parameter so ClickFriendCheck can recover
			// the ObnenixID from its name.
			EventDelegate Event = new EventDelegate(this, "ClickFriendCheck");
			Event.parameters[0] = new EventDelegate.Parameter();
			Event.parameters[0].obj = cell;
			Event.parameters[0].expectedType = typeof(GameObject);
            
			EventDelegate.Add(objBtn.onClick, Event);
		}
		
		_UIGrid.Reposition();
		
		_ScrollViewUIPanel.Refresh();
		
		return true;
	}
	
	
	/// <summary>
	/// True shows the check box and selectable sprites; false hides the check box and shows the
	/// sent sprites, and the hidden box makes ClickFriendCheck ignore the cell.
	/// </summary>
	void SetFriendCell(CELL_INFO curCell, bool IsActive)
	{
		if(IsActive)
		{
			curCell.sprCheckBack.gameObject.SetActive(true);
			curCell.sprBack.spriteName = "profile_1";
			curCell.sprIcon.spriteName = "profile_send_0";
		}
		else
		{
			curCell.sprCheckBack.gameObject.SetActive(false);
			curCell.sprBack.spriteName = "profile_2";
			curCell.sprIcon.spriteName = "profile_send_1";
		}
	}
	
	void ClickAllCheck()
	{
        int giftCount = iMaxSocialSendCount - ObnenixSDKManager.Instance.m_GiftTodayCnt;
		int iStartIndex = iCurPage * MAX_SCROLL_VIEW_FRIEND_COUNT;
		int iDataIndex = 0;
		
		// Toggles by the button's current sprite: from check_0 it turns every 1 on the current
		// page into 2 and shows its check mark; otherwise it returns every 2 on the page to 1, and
		// entries at 3 are never touched.
		if(btnAllSelect.normalSprite.Equals("check_0"))
		{
			btnAllSelect.normalSprite = "check_1";
			for(int i=0; i<MAX_SCROLL_VIEW_FRIEND_COUNT; ++i)
			{
				// Page 1 starts at index 50, and the loop stops early at the end of the list.
				iDataIndex = iStartIndex + i;
				
				if(iDataIndex >= giftFriendsList.Count)
					break;
				
				if(giftFriendsList[iDataIndex].SEND_TICKET != 1)
					continue;
				
				giftFriendsList[iDataIndex].SEND_TICKET = 2;
				CELL_INFO curCell = null;
				if(dicCellList.ContainsKey(giftFriendsList[iDataIndex].ObnenixID))
				{
					curCell = dicCellList[giftFriendsList[iDataIndex].ObnenixID];
				}
				
				if(curCell != null)
				{
					curCell.sprCheck.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			btnAllSelect.normalSprite = "check_0";
			for(int i=0; i<MAX_SCROLL_VIEW_FRIEND_COUNT; ++i)
			{
				iDataIndex = iStartIndex + i;
				
				if(iDataIndex >= giftFriendsList.Count)
					break;
				
				if(giftFriendsList[iDataIndex].SEND_TICKET != 2)
					continue;
				
				giftFriendsList[iDataIndex].SEND_TICKET = 1;
				CELL_INFO curCell = null;
				if(dicCellList.ContainsKey(giftFriendsList[iDataIndex].ObnenixID))
				{
					curCell = dicCellList[giftFriendsList[iDataIndex].ObnenixID];
				}
				
				if(curCell != null)
				{
					curCell.sprCheck.gameObject.SetActive(false);
				}
			}
		}
		
		SetSendLimitCount();
	}
	
	void ClickFriendCheck(GameObject objCell)
	{
		// Recovers the ObnenixID from the name CreateCell gave the cell.
		string user_id = objCell.name.Replace("cell_",string.Empty);
		CELL_INFO curCell = dicCellList[user_id];
		
		// A hidden check box means the friend was already sent to, so the click does nothing.
		if(!curCell.sprCheckBack.gameObject.activeSelf)
		{
			return;
		}
		
		// The check mark's visibility decides the new state, and SEND_TICKET follows it.
		if(curCell.sprCheck.gameObject.activeSelf)
		{
			curCell.sprCheck.gameObject.SetActive(false);
			giftFriendsList.Find((ObnenixFriend item) => item.ObnenixID.Equals(user_id)).SEND_TICKET = 1;
		}
		else
		{
			curCell.sprCheck.gameObject.SetActive(true);
			giftFriendsList.Find((ObnenixFriend item) => item.ObnenixID.Equals(user_id)).SEND_TICKET = 2;
		}
        
		SetSendLimitCount();
	}
    
	void SetNextPreviousBtn()
	{
		// Friends left after this page; for example, 120 friends on page 1 leave 20, so Next is
		// shown.
		int data_over_cnt = giftFriendsList.Count - ((iCurPage+1) * MAX_SCROLL_VIEW_FRIEND_COUNT);

		if(data_over_cnt > 0)
		{
			btnNextPage.gameObject.SetActive(true);
		}
		else
		{
			btnNextPage.gameObject.SetActive(false);
		}
		
		if(iCurPage > 0)
		{
			btnPreviousPage.gameObject.SetActive(true);
		}
		else
		{
			btnPreviousPage.gameObject.SetActive(false);
		}
	}
	
	void ClickNextPage()
	{
		// Ignored while cells are still loading so two page builds never overlap.
		if(!isOpenCompleted)
			return;
		
		iCurPage++;
		ResetCreateScroll();
	}
	
	void ClickPreviousPage()
	{
		if(!isOpenCompleted)
			return;
		
		iCurPage--;
		ResetCreateScroll();
	}
	
	void ResetCreateScroll()
	{
		_UIScrollBar.value = 0f;
		
		// Selections are dropped across the whole list, so picks made on another page never carry
		// into a send.
		for(int i=0; i<giftFriendsList.Count; ++i)
		{
			if(giftFriendsList[i].SEND_TICKET ==2)
			{
				giftFriendsList[i].SEND_TICKET =1;
			}
		}
		
		List<Transform> listChild = _UIGrid.GetChildList();
		for(int i=0; i<listChild.Count; ++i)
		{
			Transform childTransform = listChild[i];
			Destroy(childTransform.gameObject);
		}
		// Destroy waits until frame end, so DetachChildren empties the grid now and the new cells
		// are laid out alone.
		_UIGrid.transform.DetachChildren();
		
		dicCellList.Clear();
		btnAllSelect.normalSprite = "check_0";
		
		ChangeOkBtnImage(0);
		
		// Example with 120 friends: page 1 builds indices 50 to 99 since 70 remain, and page 2
		// builds 100 to 119 since only 20 remain.
		iCurCellCount = iCurPage * MAX_SCROLL_VIEW_FRIEND_COUNT;
		if(giftFriendsList.Count - (iCurPage * MAX_SCROLL_VIEW_FRIEND_COUNT)> MAX_SCROLL_VIEW_FRIEND_COUNT)
		{
			iMaxCellCount = iCurCellCount + MAX_SCROLL_VIEW_FRIEND_COUNT;
		}
		else
		{
			iMaxCellCount = iCurCellCount + (giftFriendsList.Count - (iCurPage*MAX_SCROLL_VIEW_FRIEND_COUNT));
		}
        
		// The two counts are equal only when the page has no friends, in which case nothing is
		// built and isOpenCompleted keeps its value.
		if(iMaxCellCount > iCurCellCount)
		{
			isOpenCompleted = false;
			StartCoroutine("CreateScroll");
		}
	}
	
	void ClickOk()
	{
		if(!isOpenCompleted)
			return;
		if(isWaitServerResponse)
			return;
		
		// Counted over the whole list, but page changes reset every 2, so this equals the current
		// page's selections.
		sendCount = giftFriendsList.FindAll((ObnenixFriend item) => item.SEND_TICKET == 2).Count;
		if(sendCount < 1)
			return;
		
		isWaitServerResponse = true;
		
		// The full list is passed, not just the selected entries.
		ObnenixSDKManager.Instance.SendSocialGiftPacket(giftFriendsList);
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}
	
	public void CompletedServerResponse(int add_coin)
	{
		isWaitServerResponse = false;
		
		// 성공 Cell 변경.
		int iStartIndex = iCurPage * MAX_SCROLL_VIEW_FRIEND_COUNT;
		int iDataIndex = 0;
		
		for(int i=0; i<MAX_SCROLL_VIEW_FRIEND_COUNT; ++i)
		{
			iDataIndex = iStartIndex + i;
			
			if(iDataIndex >= giftFriendsList.Count)
				break;
			
			// Only cells on this page whose entry now reads 3 and whose check mark is still
			// visible are grayed, which limits the change to friends picked in this send.
			if(giftFriendsList[iDataIndex].SEND_TICKET == 3)
			{
				CELL_INFO curCell = null;
				dicCellList.TryGetValue(giftFriendsList[iDataIndex].ObnenixID, out curCell);
				if(curCell != null && curCell.sprCheck.gameObject.activeSelf)
				{
					// The button is found from the back sprite's object, matching the
					// UIButtonScale that CreateCell disables for friends already sent to.
					UIButton objBtn = curCell.sprBack.gameObject.GetComponentInChildren<UIButton>();
					objBtn.GetComponent<UIButtonScale>().enabled = false;
					SetFriendCell(curCell, false);
				}
			}
		}
		
		// Recounts the label and OK button from the updated SEND_TICKET values.
		SetSendLimitCount();
		// 돈 갱신.
		UserMoneyUI.Instance.UpdateUserMoney(true);
		
		// 토스트 띄우기
		DefaultToast.Instance.Init(Extern.GetMsg("FRIEND_TICKET_OKMENT"), 2f);
		
		// Effect
		Vector3 btnPos = btnOk.gameObject.transform.localPosition;
		GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Coin, add_coin, btnPos);

		// Uses the count stored by ClickOk.
		ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1001, sendCount);
		WorldManager.Instance.SendQuestPacket(true);
		
		Dictionary<string, object> options = new Dictionary<string, object>();
		options.Clear();
		// Send log: LogNo 40101 with the receive and invite counts fixed at 0; the dictionary is
		// then reused for a separate retention event.
		options.Add ("LogNo", "40101");
		options.Add("Receive_CNT", 0);
		options.Add("Send_CNT", sendCount);
		options.Add("Invite_CNT", 0);
		options.Add("VER", GameSetting.GetVersionFromString());
		
		KochavaManager.Instance.SendEvent("Send Tickets", options);
		
		options.Clear();
		options.Add("Log", "social_send gift");
		KochavaManager.Instance.SendRetention("retention", options);
	}
	
	public void ErrorServerResponse()
	{
		// Only clears the wait flag; selections and cells are left as they were, so OK can be
		// pressed again.
		isWaitServerResponse = false;
	}
	
	public void Release()
	{
		// Destroying this GameObject triggers OnDestroy, which resets the singleton reference.
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
