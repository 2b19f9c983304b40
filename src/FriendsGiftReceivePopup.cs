/*
 * Builds and runs the popup that lists friends holding pending gifts and claims them all with one
 * button. Init gathers each non-self entry of myFriendDic and each entry of myUnknownFriendDic
 * whose Gift is above zero. It then instantiates the popup under FriendsPopupBase's background and
 * fills the grid one cell per frame through CreateScroll. ClickOk sends a single claim packet, and
 * CompletedServerResponse or ErrorServerResponse clears the wait flag when the answer arrives.
 * IsWait reports busy while cells are still being built or a claim is outstanding, and Release
 * destroys both the popup and this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class FriendsGiftReceivePopup : MonoBehaviour {
	
	private static FriendsGiftReceivePopup _instance = null;
	/// <summary>
	/// Returns the live component, first searching the scene and otherwise creating a new
	/// GameObject to host one; the Unity null check also treats a destroyed instance as missing.
	/// </summary>
	public static FriendsGiftReceivePopup Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType (typeof(FriendsGiftReceivePopup)) as FriendsGiftReceivePopup;
				if (!_instance)
				{
					GameObject container = new GameObject();
					container.name = "FriendsGiftReceivePopup";
					_instance = container.AddComponent(typeof(FriendsGiftReceivePopup)) as FriendsGiftReceivePopup;
				}
			}
			return _instance;
		}
	}
	
	private GameObject objPrefab;
	private GameObject objGiftReceiveCell;
	
	private List<ObnenixFriend> giftFriendsList = new List<ObnenixFriend>();
	
	private bool _isOpenCompleted;
	private bool _IsWaitServerResponse;
	
	private UIScrollView _ScrollView;
	private UIGrid _UIGrid;
	private UIPanel _ScrollViewUIPanel;
	
	private UIButton btnOk;
	
	private int curCellCount;
	private int maxCellCount;
	
	/// <summary>
	/// Unlike Instance, this never creates anything, and it turns false once OnDestroy clears the
	/// static reference.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if(_instance == null)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Clearing the static reference makes the next Instance access build a fresh popup instead of
	/// returning a destroyed one.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objGiftReceiveCell = null;
	}
	
	/// <summary>
	/// True while CreateScroll has not finished or a claim still awaits its response.
	/// </summary>
	public bool IsWait()
	{
		if(_IsWaitServerResponse || !_isOpenCompleted)
			return true;
		return false;
	}
	
	public void Init()
	{
		_isOpenCompleted = true;
		_IsWaitServerResponse = false;
		// CreatePopup has to run first because it assigns btnOk, which ChangeOkBtnImage reads.
		CreatePopup();
		foreach(KeyValuePair<string, ObnenixFriend> data in ObnenixSDKManager.Instance.myFriendDic)
		{
			if(data.Value.ME)
				continue;
			if(data.Value.Gift > 0)
			{
				giftFriendsList.Add(data.Value);
			}
		}
		
		// Entries here are added without the ME check applied to myFriendDic above.
		foreach(KeyValuePair<string, ObnenixFriend> data in ObnenixSDKManager.Instance.myUnknownFriendDic)
		{
			if(data.Value.Gift > 0)
			{
				giftFriendsList.Add(data.Value);
			}
		}
		
		objGiftReceiveCell = Resources.Load ("Over100/SocialUI/FriendsGiftReceiveCell") as GameObject;
		curCellCount = 0;
		maxCellCount = giftFriendsList.Count;
		
		// With no gifts the coroutine is skipped, so _isOpenCompleted stays true and the OK button
		// is disabled at once; otherwise ClickOk is ignored until the last cell exists.
		if(maxCellCount > 0)
		{
			_isOpenCompleted = false;
			StartCoroutine("CreateScroll");
		}
		else
		{
			ChangeOkBtnImage();
		}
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
		objPrefab = Instantiate( Resources.Load("Over100/SocialUI/FriendsGiftReceivePopup") ) as GameObject;
		objPrefab.transform.parent = FriendsPopupBase.Instance.widgetBg.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		_ScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid = _ScrollView.GetComponentInChildren<UIGrid>();
		_ScrollViewUIPanel = _ScrollView.GetComponent<UIPanel>();
		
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
					okName.spriteName = "btn_get_ko";
				}
			}
		}
	}
	
	private void ChangeOkBtnImage()
	{
		if(giftFriendsList.Count < 1)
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
	/// Builds one cell, waits a frame because yielding a non-null value defers to the next frame,
	/// then restarts itself for the next index. For example, with 3 gifts it creates indices 0, 1
	/// and 2, and on the third pass, since 2 is not below 2, it marks the popup complete and sets
	/// the OK button.
	/// </summary>
	private IEnumerator  CreateScroll()
	{
		bool load = CreateCell(curCellCount);
		yield return load;
		if(curCellCount < maxCellCount-1)
		{
			curCellCount++;
			StartCoroutine("CreateScroll");
		}
		else
		{
			_isOpenCompleted = true;
			ChangeOkBtnImage();
		}
	}
	
	private bool CreateCell(int Index)
	{
		if(Index >= giftFriendsList.Count)
		{
			return true;
		}
		
		GameObject cell = Instantiate(objGiftReceiveCell) as GameObject;
		// Cells are named by list position, not by friend.
		cell.name = "cell_" + Index;
		cell.transform.parent = _UIGrid.gameObject.transform;
		cell.transform.localScale = new Vector3(1f, 1f, 1f);
		
		ObnenixFriend friend = giftFriendsList[Index];
		// Profile Image
		
		UITexture profile = cell.GetComponentInChildren<UITexture>();
		Photo photo = cell.AddComponent(typeof(Photo)) as Photo;
		photo.SetInfoFromUrl(friend.PictureUrl, profile, LayerMask.NameToLayer("NGUI"));
		
		UILabel[] labels = cell.GetComponentsInChildren<UILabel>();
		foreach(UILabel curLabel in labels)
		{
			if(curLabel.name.Equals("name"))
			{
				curLabel.trueTypeFont = Config.Instance.FONT;
				curLabel.text = friend.UserName;
			}
			else if(curLabel.name.Equals("count"))
			{
				curLabel.text = friend.Gift.ToString();
			}
		}
		
		
		// Reposition and Refresh run after every cell so the grid layout and panel clipping follow
		// the growing list.
		_UIGrid.Reposition();
		
		_ScrollViewUIPanel.Refresh();
		
		return true;
	}
	
	
	void ClickOk()
	{
		// Both guards keep a second packet from going out while cells are loading or before the
		// first answer comes back.
		if(!_isOpenCompleted)
			return;
		if(_IsWaitServerResponse)
			return;

		_IsWaitServerResponse = true;
	
		ObnenixSDKManager.Instance.SendRecvSocialGiftPacket();
		
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}
	
	/// <summary>
	/// Clears Gift in both dictionaries by ObnenixID so a reopened popup or new mark no longer counts
	/// these friends.
	/// </summary>
	public void CompletedServerResponse(int add_ticket)
	{
		_IsWaitServerResponse = false;
		
		foreach(ObnenixFriend friend in giftFriendsList)
		{
			if(ObnenixSDKManager.Instance.myFriendDic.ContainsKey(friend.ObnenixID))
			{
				ObnenixSDKManager.Instance.myFriendDic[friend.ObnenixID].Gift = 0;
			}
			if(ObnenixSDKManager.Instance.myUnknownFriendDic.ContainsKey(friend.ObnenixID))
			{
				ObnenixSDKManager.Instance.myUnknownFriendDic[friend.ObnenixID].Gift = 0;
			}
		}
		// With the list empty, ChangeOkBtnImage disables the OK button, so the same gifts cannot
		// be claimed twice from this popup.
		giftFriendsList.Clear();
		ChangeOkBtnImage();
		
		List<Transform> listChild = _UIGrid.GetChildList();
		for(int i=0; i<listChild.Count; ++i)
		{
			Transform childTransform = listChild[i];
			Destroy(childTransform.gameObject);
		}
		// Destroy only takes effect at frame end, so DetachChildren removes the cells from the
		// grid immediately.
		_UIGrid.transform.DetachChildren();
		
		Vector3 btnPos = btnOk.gameObject.transform.localPosition;
		// The effect shows the add_ticket amount at the OK button's local position.
		GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Ticket, add_ticket, btnPos);
		
		// CheckNewMark runs only if the world menu already exists, so this never creates it.
		if(WorldMenuUI.IsCreatedInstance())
		{
			WorldMenuUI.Instance.CheckNewMark();
		}
		
		// 돈 갱신.
		UserMoneyUI.Instance.UpdateUserMoney(true);
		
		// The claimed ticket count feeds both the guest quest progress and the analytics event
		// below.
		ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1002, add_ticket);
		WorldManager.Instance.SendQuestPacket(true);
		
		Dictionary<string, object> options = new Dictionary<string, object>();
		options.Clear();
		// Receive log: LogNo 40102 with the send and invite counts fixed at 0.
		options.Add ("LogNo", "40102");
		options.Add("Receive_CNT", add_ticket);
		options.Add("Send_CNT", 0);
		options.Add("Invite_CNT", 0);
		options.Add("VER", GameSetting.GetVersionFromString());
		
		KochavaManager.Instance.SendEvent("Receive Tickets", options);
	}
	
	public void ErrorServerResponse()
	{
		_IsWaitServerResponse = false;
	}
	
	/// <summary>
	/// Destroying this GameObject triggers OnDestroy, which resets the singleton.
	/// </summary>
	public void Release()
	{
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
