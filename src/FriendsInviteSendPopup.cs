/*
 * Runs the invite tab of the friends popup. It builds its prefab under FriendsPopupBase.widgetBg
 * and requests invitable friends from ObnenixSDKManager, then fills a scrolling grid one cell per
 * frame through the CreateScroll coroutine. The paging buttons fetch another page and rebuild the
 * grid through the same CompletedList path. An invite click stores the cell and its ObnenixID,
 * asks for confirmation and sends the invite; the response handlers then update the cell, the
 * gauge and the rewards, and at milestone counts send a SOCIAL packet. isWaitServerResponse and
 * isOpenCompleted together mark the popup busy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class FriendsInviteSendPopup : MonoBehaviour 
{
	private GameObject objPrefab = null;
	private GameObject objInviteSendCell = null;
	
	//팝업 생성 완료 여부
	private bool isOpenCompleted = false;
	
	//friend list 서버 대기중
	private bool isWaitServerResponse = false;
	
	private UIScrollView _ScrollView = null;
	private UIGrid _UIGrid = null;
	private UIPanel _ScrollViewUIPanel = null;
	private UIScrollBar _UIScrollBar = null;
	private int iCurCellCount = 0;
	private int iMaxCellCount = 0;
	private UILabel labelCurInvitedCount = null;
	private UIProgressBar progressInvitedGage = null;
	/// <summary>
	/// Cell of the last invite clicked; both response handlers change its button, so it must stay
	/// set until a response arrives.
	/// </summary>
	private GameObject objCurrentInviteCell = null;
	
	private UISprite[] sprRewardIcon = new UISprite[3];
	private UISprite[] sprRewardBallon = new UISprite[3];
	private UISprite[] sprMailReward = new UISprite[5];
	private UIButton btnNextPage = null;
	private UIButton btnPreviousPage = null;
	
	/// <summary>
	/// ObnenixID of the friend whose invite is being confirmed or sent; set by ClickInvite and read
	/// by SendInviteFriend.
	/// </summary>
	private string curUserID = string.Empty;
	
	/// <summary>
	/// Entries of the manager's dictionary for the current page; cell index N shows entry N.
	/// </summary>
	private List<ObnenixFriend> invitableFriendsList = new List<ObnenixFriend>();
	
	
	//-------------------------------------------------------------------------------------------
	private static FriendsInviteSendPopup _instance = null;
	
	/// <summary>
	/// Searches the scene and then creates a new GameObject with this component, so reading
	/// Instance always yields one; use IsCreatedInstance to test without creating it.
	/// </summary>
	public static FriendsInviteSendPopup Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof (FriendsInviteSendPopup)) as FriendsInviteSendPopup;
				if(!_instance)
				{
					GameObject container = new GameObject("FriendsInviteSendPopup");
					_instance = container.AddComponent(typeof(FriendsInviteSendPopup)) as FriendsInviteSendPopup;
				}
			}
			return _instance;
		}
	}
	
	public static bool IsCreatedInstance()
	{
		if (_instance == null) return false;
		return true;
	}
	
	/// <summary>
	/// Clears the static reference so later IsCreatedInstance checks report no popup.
	/// </summary>
	void OnDestroy()
	{ 
		_instance = null;
		
		objPrefab = null;
		objInviteSendCell = null;
	}
	
	//-------------------------------------------------------------------------------------------
	public bool IsWait()
	{
		// Busy while a server request is pending or while CreateScroll is still adding cells;
		// FriendsPopupBase uses this to block tab switches and closing.
		if(isWaitServerResponse || !isOpenCompleted) return true;
		return false;
	}
	
	/// <summary>
	/// Must run before the other members: it builds the prefab, which needs
	/// FriendsPopupBase.widgetBg already set, and loads the cell template that CompletedList's
	/// cells are made from.
	/// </summary>
	public void Init()
	{
		// Cleared in CompletedList only when there are cells to build, so an empty list leaves the
		// popup not busy once the request returns.
		isOpenCompleted = true;
		
		CreatePopup();
		objInviteSendCell = Resources.Load("Over100/SocialUI/FriendsInviteSendCell") as GameObject;
		
		isWaitServerResponse = true;
		
		// CompletedList is the callback; it reads the friend dictionary from ObnenixSDKManager
		// rather than any argument, so the flag passed in is ignored.
		ObnenixSDKManager.Instance.RequestInvitableFriendsList(CompletedList);
	}
	
	/// <summary>
	/// Shared by the first load and by page changes: it copies the manager's current dictionary,
	/// resets the cell counter and starts CreateScroll only for at least one friend. With zero
	/// friends no cells are built and the paging buttons are not updated.
	/// </summary>
	public void CompletedList(bool flag)
	{
		isWaitServerResponse = false;

		invitableFriendsList.Clear();
		invitableFriendsList = ObnenixSDKManager.Instance.invitableFriendsList.Values.ToList();
		
		iCurCellCount = 0;
		iMaxCellCount = invitableFriendsList.Count;
		
		if(iMaxCellCount > 0)
		{
			isOpenCompleted = false;
			// The coroutine is started by its name string, so renaming CreateScroll breaks this
			// call.
			StartCoroutine("CreateScroll");
		}
	}
	
	//-------------------------------------------------------------------------------------------
	public void Show()
	{
		// Show and Hide only toggle the prefab and keep cells and state, which is why
		// FriendsPopupBase calls Show rather than Init once the instance exists.
		objPrefab.SetActive(true);
	}
	
	public void Hide()
	{
		objPrefab.SetActive(false);
	}
	
	//-------------------------------------------------------------------------------------------
	private void CreatePopup()
	{
		// Resets scale and position so the popup sits at the centre of the base popup's background
		// widget.
		objPrefab = Instantiate(Resources.Load("Over100/SocialUI/FriendsInviteSendPopup")) as GameObject;
		objPrefab.transform.parent = FriendsPopupBase.Instance.widgetBg.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objPrefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		_ScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid = _ScrollView.GetComponentInChildren<UIGrid>();
		_ScrollViewUIPanel = _ScrollView.GetComponent<UIPanel>();
		_UIScrollBar = objPrefab.GetComponentInChildren<UIScrollBar>();
		
		UIProgressBar[] progress = objPrefab.GetComponentsInChildren<UIProgressBar>();
		foreach(UIProgressBar item in progress)
		{
			if(item.name.Equals("InviteGage"))
			{
				progressInvitedGage = item;
				break;
			}
		}
		
		// The number after each prefix is the array slot, e.g. "RewardIcon_2" goes to
		// sprRewardIcon[2]. Suffixes must parse as integers in 0–2 for icons and balloons and 0–4
		// for mail rewards, or Convert.ToInt32 or the array index throws.
		UISprite[] sprite = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite item in sprite)
		{
			if(item.name.Equals("CurInvitedText"))
			{
				item.spriteName = "invite_ko";
			}
			else if(item.name.Contains("RewardIcon_"))
			{
				int idx = Convert.ToInt32(item.name.Replace("RewardIcon_", string.Empty));
				sprRewardIcon[idx] = item;
			}
			else if(item.name.Contains("RewardBallon_"))
			{
				int idx = Convert.ToInt32(item.name.Replace("RewardBallon_", string.Empty));
				sprRewardBallon[idx] = item;
			}
			else if(item.name.Contains("MailReward_"))
			{
				int idx = Convert.ToInt32(item.name.Replace("MailReward_", string.Empty));
				sprMailReward[idx] = item;
				// Every mail reward starts in the on state; SetCurrentInvitedCount switches the
				// cleared ones off.
				sprMailReward[idx].spriteName = "ballon_on_ko";
			}
		}
		
		UIButton[] button = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton item in button)
		{
			if(item.name.Equals("NextBtn"))
			{ 
				btnNextPage = item;
				btnNextPage.onClick.Add(new EventDelegate(ClickNextPage));
				// Paging buttons start hidden; SetNextPreviousBtn shows them once the cells are
				// built.
				btnNextPage.gameObject.SetActive(false);
			}
			else if(item.name.Equals("PreviousBtn"))
			{
				btnPreviousPage = item;
				btnPreviousPage.onClick.Add(new EventDelegate(ClickPreviousPage));
				btnPreviousPage.gameObject.SetActive(false);
			}
		}
		
		UILabel[] label = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel item in label)
		{
			if(item.name.Equals("Explain"))
			{
				item.trueTypeFont = Config.Instance.FONT;
				item.text = Extern.GetMsg("KAKAOFRIEND_INVITE_MENT");
			}
			else if(item.name.Equals("CurInvitedCount"))
			{
				labelCurInvitedCount = item;
				labelCurInvitedCount.text = string.Empty;
			}
		}
		
		objPrefab.transform.Find("Back/Bg_3").gameObject.SetActive(false);
		
		// Draws the gauge and rewards from the manager's current count before the friend list
		// arrives.
		SetCurrentInvitedCount();
	}
	
	//-------------------------------------------------------------------------------------------
	private IEnumerator CreateScroll()
	{
		// Builds one cell, then yields a bool, which Unity treats as waiting one frame, so cells
		// appear one per frame. For 3 friends it builds cells 0, 1 and 2; at index 2 the test 2 <
		// 2 fails, so the popup is marked open-complete and the paging buttons are updated.
		bool load = CreateCell(iCurCellCount);
		yield return load;
		
		if(iCurCellCount < iMaxCellCount - 1)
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
		// Returns true without building anything when Index is past the end of the list.
		if(Index >= invitableFriendsList.Count) return true;
		
		ObnenixFriend friend = invitableFriendsList[Index];
		GameObject	newItem = UnityEngine.Object.Instantiate(objInviteSendCell) as GameObject;
		// The ObnenixID is stored in the object name; ClickInvite and ErrorServerResponse recover it
		// by stripping "cell_".
		newItem.name = "cell_" + friend.ObnenixID;
		
		newItem.transform.parent = _UIGrid.gameObject.transform;
		newItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		UITexture image = newItem.GetComponentInChildren<UITexture>();
		Photo photo = newItem.AddComponent(typeof(Photo)) as Photo;
		// The added Photo component loads the friend's picture from its URL into the cell's
		// texture on the NGUI layer.
		photo.SetInfoFromUrl(friend.PictureUrl, image, LayerMask.NameToLayer("NGUI"));
		
		UILabel name = newItem.GetComponentInChildren<UILabel>();
		name.trueTypeFont = Config.Instance.FONT;
		name.text = friend.UserName;

		UIButton button = newItem.GetComponentInChildren<UIButton>();

		// Three states: friends not allowing messages get the block sprite and no handler;
		// already-invited friends get the invited sprite with the collider off; the rest get the
		// invite sprite and a click handler.
		if (!friend.ALLOWED_MSG)
		{
			button.normalSprite = "profile_block_ko";
		}
		else
		{
			ChangeButtonImage(button, friend.INVITE);
			if (!friend.INVITE)
			{
				// Bound by the method name "ClickInvite" with the cell as its single GameObject
				// parameter, so renaming ClickInvite or changing its parameter breaks the binding.
				EventDelegate ed = new EventDelegate(this, "ClickInvite");
				ed.parameters[0] = new EventDelegate.Parameter();
				ed.parameters[0].obj = newItem;
				ed.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(button.onClick, ed);
			}
		}
			
		// Repositioning after every cell makes the list grow visibly as cells are added.
		_UIGrid.Reposition();
		_ScrollViewUIPanel.Refresh();
		
		return true;
	}
	
	
	//-------------------------------------------------------------------------------------------
	private void ChangeButtonImage(UIButton btn, bool IsInvited)
	{
		// Invited buttons lose their collider so they cannot be clicked again; uninvited ones get
		// it back.
		if(IsInvited)
		{
			btn.normalSprite = "profile_invite_1_ko";
			btn.GetComponent<BoxCollider>().enabled = false;
		}
		else
		{ 
			btn.normalSprite = "profile_invite_0_ko";
			btn.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// Maps the invited count to the highest reward slot reached: below 10 gives -1, 10–29 gives 0,
	/// 30–49 gives 1, 50 or more gives 2; e.g. 35 gives 1.
	/// </summary>
	private int GetRewardGrade()
	{
		int iCur = ObnenixSDKManager.Instance.m_invitedUserCnt;
		
		if(iCur < 10) return -1;
		else if(iCur >= 10 && iCur < 30) return 0;
		else if(iCur >= 30 && iCur < 50) return 1;
		return 2;
	}
	
	private void SetCurrentInvitedCount()
	{
		int iCur = 0;
		
		labelCurInvitedCount.text = ObnenixSDKManager.Instance.m_invitedUserCnt.ToString();
		
		iCur = ObnenixSDKManager.Instance.m_invitedUserCnt;
		
		// The gauge is full at 50 invites: 35 gives 0.7, and 60 would give 1.2, clamped to 1.0.
		float value  = (float)iCur / 50.0f;
		if(value > 1.0f) value = 1.0f;
		progressInvitedGage.value = value;
		
		
		// Marks each reached slot from 0 up to the grade; for 35 invites slots 0 and 1 get
		// reward_1 and reward_3. Grade -1 marks none.
		int iMaxRewardStep = GetRewardGrade();
		for(int i = 0; i <= iMaxRewardStep; i++)
		{
			sprRewardIcon[i].spriteName = "reward_" + (((i * 2) + 1)).ToString();
			sprRewardBallon[i].spriteName = "balloon_3";
		}
		
		// One mail reward clears per 10 invites, capped at five sprites: 35 clears sprites 0–2,
		// while 60 gives 6 but the i > 4 check stops after sprite 4.
		int iClearMailCnt = iCur / 10;
		for(int i = 0; i < iClearMailCnt; i++)
		{
			if (i > 4) break;
			sprMailReward[i].spriteName = "ballon_off_ko";
		}
	}
	
	private void SetNextPreviousBtn()
	{
		string strAfter = ObnenixSDKManager.Instance.m_AfterUrl;
		string strBefore = ObnenixSDKManager.Instance.m_BeforeUrl;
		
		// Each paging button is shown only when the manager's matching URL string is longer than 5
		// characters.
		if(strAfter.Length > 5) btnNextPage.gameObject.SetActive(true);
		else btnNextPage.gameObject.SetActive(false);
		
		if(strBefore.Length > 5) btnPreviousPage.gameObject.SetActive(true);
		else btnPreviousPage.gameObject.SetActive(false);
	}

	//---------------------------------------------------------
	private void ClickNextPage()
	{
		// Ignored while busy; setting the wait flag blocks repeated clicks until
		// CompletedNextPreviousPage runs, and the scroll bar returns to the start for the new
		// page.
		if(isWaitServerResponse || !isOpenCompleted) return;
		isWaitServerResponse = true;
		
		_UIScrollBar.value = 0.0f;
		ObnenixSDKManager.Instance.AfterInviteableFriendList(CompletedNextPreviousPage);
	}
	
	private void ClickPreviousPage()
	{
		if(isWaitServerResponse || !isOpenCompleted) return;
		isWaitServerResponse = true;
		
		_UIScrollBar.value = 0.0f;
		
		ObnenixSDKManager.Instance.BeforeInviteableFriendList(CompletedNextPreviousPage);
	}
	
	/// <summary>
	/// Clears the wait flag in both cases but rebuilds only on success; on failure the current page
	/// stays on screen.
	/// </summary>
	public void CompletedNextPreviousPage(bool flag)
	{
		isWaitServerResponse = false;
		
		if(flag)
		{
			List<Transform> list = _UIGrid.GetChildList();
			for(int i = 0; i < list.Count; i++)
			{
				Transform element = list[i];
				Destroy(element.gameObject);
			}
			
			// Destroy only takes effect at the end of the frame, so the children are also detached
			// now to keep the grid from counting them when the new cells are repositioned.
			_UIGrid.transform.DetachChildren();
			
			CompletedList(true);
		}
	}

	//---------------------------------------------------------
	private void ClickInvite(GameObject objCell)
	{
		// Remembers the cell and its ID for SendInviteFriend and the response handlers;
		// SendInviteFriend runs only if the confirm box calls it.
		objCurrentInviteCell = objCell;
		curUserID = objCell.name.Replace("cell_", string.Empty);
		// Looks the friend up by ObnenixID in the manager's dictionary; a missing ID throws
		// KeyNotFoundException.
		string msg = string.Format(Extern.GetMsg("FRIEND_INVITE_CHECK"), ObnenixSDKManager.Instance.invitableFriendsList[curUserID].UserName);
		GameExtern.ConfirmBox(msg,  SendInviteFriend);
	}
	
	private void SendInviteFriend()
	{
		isWaitServerResponse = true;
		// The wait flag set above stays set until CompletedServerResponse or ErrorServerResponse
		// clears it.
		ObnenixSDKManager.Instance.SendInviteFriend(9125, curUserID);
	}
	
	
	//------------------------------------------------------------------
	public void CompletedServerResponse(MoneyTypes type, int cnt)
	{
		// Marks the stored cell as invited and redraws the gauge. A reward type of None skips the
		// effect; otherwise the effect starts at the icon of the current grade, or at the origin
		// when the grade is -1.
		isWaitServerResponse = false;
		
		UIButton btn = objCurrentInviteCell.GetComponentInChildren<UIButton>();
		ChangeButtonImage(btn, true);
		
		SetCurrentInvitedCount();
		
		if(type != MoneyTypes.None)
		{
			//reward effect
			Vector3 vPos = new Vector3(0.0f, 0.0f, 0.0f);
			int iRewardStep = GetRewardGrade();
			if(iRewardStep >= 0) vPos = sprRewardIcon[iRewardStep].transform.localPosition;
			GameExtern.Instance.CreateInGameMoneyEffect(type, cnt, vPos);
			
			//업적 서버
			if(iRewardStep == 1) GooglePlayManager.Instance.Achievements("YOUR_ACHIEVEMENT_ID");
		}

		Dictionary<string, object> param = new Dictionary<string, object>();

		//kochava
		param.Clear();

		bool bSendToServer = false;

		// Milestones by the new invited count: 1 logs a retention event only; 10, 30 and 50 log
		// one and send the SOCIAL packet; 20 and 40 only send the packet; other counts do nothing.
		switch( ObnenixSDKManager.Instance.m_invitedUserCnt )
		{
			case 1: 
				param.Add("Log", "socialinvitation");
				
				KochavaManager.Instance.SendRetention("retention", param);
				break;
				
			case 10: 
				bSendToServer = true;
				param.Add("Log", "social_invitation_1");
				
				KochavaManager.Instance.SendRetention("retention", param);
				break;
				
			case 20: 
				bSendToServer = true;
				break;
				
			case 30: 
				bSendToServer = true;
				param.Add("Log", "social_invitation_2");
				
				KochavaManager.Instance.SendRetention("retention", param);
				break;
				
			case 40: 
				bSendToServer = true;
				break;
				
			case 50: 
				bSendToServer = true;
				param.Add("Log", "social_invitation_3");
				
				KochavaManager.Instance.SendRetention("retention", param);
				break;
		}
		
		if( bSendToServer )		SendSocialPacket();	
	}
	
	
	public void ErrorServerResponse(string Error)
	{
		isWaitServerResponse = false;
		
		// Only "-530" with a stored cell is handled: the button gets the block sprite and is
		// disabled, and ALLOWED_MSG is cleared here and in the manager's dictionary, so a rebuild
		// from that dictionary shows the friend blocked. Other errors only clear the wait flag.
		if(Error.Equals("-530") && objCurrentInviteCell != null)
		{
			//이미 초대 불가능
			UIButton btn = objCurrentInviteCell.GetComponentInChildren<UIButton>();
			btn.normalSprite = "profile_block_ko";
			btn.enabled = false;
			
			//list item metadata
			curUserID = objCurrentInviteCell.name.Replace("cell_", string.Empty);
			// Find returns null when no entry has this ID, and the next line then throws.
			ObnenixFriend friend = invitableFriendsList.Find(item => item.ObnenixID.Equals(curUserID));
			friend.ALLOWED_MSG = false;
			ObnenixSDKManager.Instance.invitableFriendsList[curUserID].ALLOWED_MSG = false;
		}
	}
	
	private void SendSocialPacket()
	{
		// Sends the session key and the player's ObnenixID as a SOCIAL request through
		// VirtualServer, with RecvSocialPacket as the completion callback.
		ModelManager model = ModelManager.Instance;
		
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(model.GetSessionKey(), "session_key");
		request.JsonInsertString(ObnenixSDKManager.Instance.ObnenixID, "social_id");
		
		request.DoneFun = RecvSocialPacket;
		request.m_nCmd = Cmds.SOCIAL;
		VirtualServer.Instance.PushPacket(request);
	}
	
	private void RecvSocialPacket(SimpleJSON.JSONNode response, Errors error)
	{
		// Nothing happens on error. On success it shows a two-second toast and loads the gift
		// post_list into OperaterMailManager. In either world scene, if the world menu exists, it
		// also has the menu check for new mail.
		if(error == Errors.NONE)
		{
			DefaultToast.Instance.Init(Extern.GetMsg("FRIEND_INVITE_REWARD_INFO"), 2.0f);
			
			SimpleJSON.JSONArray array = response["gift"]["post_list"] as SimpleJSON.JSONArray;
			OperaterMailManager.Instance.Init(array);
			
			if(Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
			{
				if(WorldMenuUI.IsCreatedInstance())
					WorldMenuUI.Instance.CheckNewMail();
			}
			
			// Every currency and item field is zero or empty; only Content carries data, the
			// FRDRWD tag plus the invited count, e.g. "FRDRWD,30".
			Dictionary<string, object> param = new Dictionary<string, object>();
			
			param.Clear();
			param.Add("LogNo", "30112");
			
			param.Add("UseCoin", 0);
			param.Add("GainCoin", 0);
			param.Add("GainpCoin", 0);
			
			param.Add("UseGem", 0);
			param.Add("GainGem", 0);
			param.Add("GainpGem", 0);
			
			param.Add("UseVitamin", "0");
			param.Add("GainVitamin", 0);
			param.Add("GainpVitamin", 0);
			
			//공주 코디 관련
			param.Add("GainTiara", 0);
			param.Add("GainpTiara", 0);
			
			param.Add("UseTiara", 0);
			
			param.Add("GainTicket", 0);
			param.Add("UseTicket", 0);
			
			//Shop
			param.Add("BeforeHair", string.Empty);
			param.Add("BeforeEye", string.Empty);
			param.Add("BeforeBody", string.Empty);
			param.Add("BeforeShoulder", string.Empty);
			
			//Mail
			param.Add("MailSender", string.Empty);
			param.Add("MailMessage", string.Empty);
			
			param.Add("Content", "FRDRWD," + ObnenixSDKManager.Instance.m_invitedUserCnt.ToString());
			param.Add("Product_ID", string.Empty);
			param.Add("Result", 0);
			param.Add("ETC", string.Empty);
			
			KochavaManager.Instance.SendEvent("Receive Rewards", param);
		}
	}
	
	/// <summary>
	/// Destroys the prefab and this GameObject; OnDestroy then clears the static instance.
	/// FriendsPopupBase calls this on close.
	/// </summary>
	public void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);
		
		objPrefab = null;
	}
	/// <summary>
	/// Hides the prefab if it exists, without creating or destroying anything.
	/// </summary>
	public void DisablePrefab()
	{
		if(objPrefab != null) objPrefab.SetActive(false);
	}
}
