/*
 * Hosts the three-tab friends popup frame and switches between the gift send, gift receive and
 * invite popups, each a singleton with Init, Show, Hide, IsWait and Release. Init builds the frame
 * under "UI Root", registers it with PopupUIManager and styles the tabs. It then plays the
 * grow-edge open animation on the "Back" widget, which is also published as widgetBg for the child
 * popups to parent under. Reaching EndOpen shows the selected child. Tab clicks wait for the
 * opening and for busy children; closing releases the children before Release destroys the frame.
 */
using UnityEngine;

public class FriendsPopupBase : MonoBehaviour 
{
	private GameObject objPrefab;
	/// <summary>
	/// True from Init until EndOpen; tab clicks are ignored meanwhile.
	/// </summary>
	private bool isOpenShowing = false;
	/// <summary>
	/// The frame's "Back" widget; child popups parent their prefabs under it, so it must be set
	/// before any child's Init runs.
	/// </summary>
	public UIWidget widgetBg;

	/// <summary>
	/// Its integer value indexes the three per-tab arrays, so the enum values 0–2 must match the
	/// array slots.
	/// </summary>
	private FriendsPopupKind curPopupKind;
	
	private UIButton[] btnPopupKind = new UIButton[3];
	private UISprite[] sprPopupName = new UISprite[3];
	
	
	/// <summary>
	/// Title positions per tab: the original spot for the selected tab and a spot 16 units lower
	/// for the others.
	/// </summary>
	private Vector3[] vectorPopupNameOriginPos = new Vector3[3];
	private Vector3[] vectorPopupNameNoSelectedPos = new Vector3[3];
	
	
	#region -- Unity Method --
	private static FriendsPopupBase _instance = null;
	
	public static FriendsPopupBase Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof (FriendsPopupBase)) as FriendsPopupBase;
				if(!_instance)
				{
					GameObject container = new GameObject("FriendsPopupBase");
					_instance = container.AddComponent(typeof(FriendsPopupBase)) as FriendsPopupBase;
				}
			}
			return _instance;
		}
	}
	
	void OnDestroy()
	{ 
		_instance = null; 
		
		objPrefab = null;	
	}
	#endregion
	
	//----------------------------------------------------------
	//pub
	public void Init(FriendsPopupKind Kind)
	{
		// Order matters: the frame must exist before ChangeTapButton styles its tabs, and widgetBg
		// is set before the animation whose end calls EndOpen, which creates a child that parents
		// itself under widgetBg.
		curPopupKind = Kind;
		isOpenShowing = true;
		
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		CreatePopup();
		ChangeTapButton();
		
		
		UIWidget[] wdt = objPrefab.GetComponentsInChildren<UIWidget>();
		
		UIWidget src = System.Array.Find(wdt, delegate(UIWidget a) {
            return a.name.Equals("Back");
        });

		if(src != null)
		{
			widgetBg = src;
			// EndOpen is passed by name as a string; it has no other caller in this file.
			PopupUIManager.Instance.StartOpenShow_GrowEdge(src.gameObject, gameObject, "EndOpen");
		}
		
		GameAnalyticsManager.Instance.GAPopupLog( "9. fb page show" ); 
	}
	
	
	//----------------------------------------------------------
	//priv
	private void EndOpen()
	{
		isOpenShowing = false;
		SetCurrentPopup();
	}
	
	private void CreatePopup()
	{
		// Places the frame under the scene's "UI Root" object, 100 units below its prefab
		// position.
		objPrefab = Instantiate(Resources.Load("Over100/SocialUI/FriendsPopupBase")) as GameObject;
		
		GameObject uiRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = uiRoot.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		objPrefab.transform.localPosition = objPrefab.transform.localPosition + new Vector3(0.0f, -100.0f, 0.0f);
		
		
		UIButton[] button = objPrefab.GetComponentsInChildren<UIButton>();
		// Tab buttons are stored at the slot of their popup kind and get their click handlers
		// here. All three must exist, or ChangeTapButton fails on a null slot.
		foreach(UIButton btn in button)
		{
			if(btn.name.Equals("SendBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickSend));
				btnPopupKind[(int)FriendsPopupKind.GIFT_SEND] = btn;
			}
			else if(btn.name.Equals("ReceiveBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickReceive));
				btnPopupKind[(int)FriendsPopupKind.GIFT_RECEIVE] = btn;
			}
			else if(btn.name.Equals("InviteBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickInvite));
				btnPopupKind[(int)FriendsPopupKind.INVITE] = btn;
			}
			else if(btn.name.Equals("CloseBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
		}
		
		
		
		// Title sprite names, indexed by popup kind.
		string[] tapname = {
			"title_send_ko",
			"title_get_ko",
			"title_invite_ko"
		};

		
		
		UISprite[] sprite = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite item in sprite)
		{
			if(item.name.Equals("SendName")) 
			{
				item.spriteName = tapname[(int)FriendsPopupKind.GIFT_SEND];
				
				sprPopupName[(int)FriendsPopupKind.GIFT_SEND] = item;
				
				vectorPopupNameOriginPos[(int)FriendsPopupKind.GIFT_SEND] = item.transform.localPosition;
				vectorPopupNameNoSelectedPos[(int)FriendsPopupKind.GIFT_SEND] = item.transform.localPosition + new Vector3(0.0f, -16.0f, 0.0f);
			}
			else if(item.name.Equals("ReceiveName")) 
			{
				item.spriteName = tapname[(int)FriendsPopupKind.GIFT_RECEIVE];
				
				sprPopupName[(int)FriendsPopupKind.GIFT_RECEIVE] = item;

				vectorPopupNameOriginPos[(int)FriendsPopupKind.GIFT_RECEIVE] = item.transform.localPosition;
				vectorPopupNameNoSelectedPos[(int)FriendsPopupKind.GIFT_RECEIVE] = item.transform.localPosition + new Vector3(0.0f, -16.0f, 0.0f);
			}
			else if(item.name.Equals("InviteName")) 
			{
				item.spriteName = tapname[(int)FriendsPopupKind.INVITE];
				
				sprPopupName[(int)FriendsPopupKind.INVITE] = item;
				
				vectorPopupNameOriginPos[(int)FriendsPopupKind.INVITE] = item.transform.localPosition;
				vectorPopupNameNoSelectedPos[(int)FriendsPopupKind.INVITE] = item.transform.localPosition + new Vector3(0.0f, -16.0f, 0.0f);
			}
		}
	}
	
	
	//----------------------------------------------------------
	private void ChangeTapButton()
	{
		string[] tapsend = {
			"title_send_0",
			"title_get_0",
			"title_invite_0"
		};
		
		string[] taprecv = {
			"title_send_1",
			"title_get_1",
			"title_invite_1"
		};
			
		// Selected tab: "_0" button sprite and an opaque, full-size title at its original spot.
		// Other tabs: "_1" sprite, title at 0.7 alpha and 0.8 scale, 16 units lower.
		for(int i = 0; i < 3; i++)
		{
			if((int)curPopupKind == i)
			{
				//selected tab
				btnPopupKind[i].normalSprite = tapsend[i];
				
				//localization sprite
				sprPopupName[i].alpha = 1.0f;
				sprPopupName[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				sprPopupName[i].transform.localPosition = vectorPopupNameOriginPos[i];
			}
			else
			{
				btnPopupKind[i].normalSprite = taprecv[i];
				
				//localization sprite
				sprPopupName[i].alpha = 0.7f;
				sprPopupName[i].transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
				
				sprPopupName[i].transform.localPosition = vectorPopupNameNoSelectedPos[i];
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
	//warning Contextual conflict with each popup.. 
	private void SetCurrentPopup()
	{
		// Hides each existing child, using IsCreatedInstance so none is created, then shows the
		// selected one, calling Init the first time so it is built and loads its list.
		if(FriendsGiftSendPopup.IsCreatedInstance())	FriendsGiftSendPopup.Instance.Hide();
		if(FriendsGiftReceivePopup.IsCreatedInstance()) FriendsGiftReceivePopup.Instance.Hide();
		if(FriendsInviteSendPopup.IsCreatedInstance())	FriendsInviteSendPopup.Instance.Hide();
		
		switch(curPopupKind)
		{
			case FriendsPopupKind.GIFT_SEND:
				if(FriendsGiftSendPopup.IsCreatedInstance()) FriendsGiftSendPopup.Instance.Show();
				else FriendsGiftSendPopup.Instance.Init();
				break;
			case FriendsPopupKind.GIFT_RECEIVE:
				if(FriendsGiftReceivePopup.IsCreatedInstance()) FriendsGiftReceivePopup.Instance.Show();
				else FriendsGiftReceivePopup.Instance.Init();
				break;
			case FriendsPopupKind.INVITE:
				if(FriendsInviteSendPopup.IsCreatedInstance()) FriendsInviteSendPopup.Instance.Show();
				else FriendsInviteSendPopup.Instance.Init();
				break;
		}		
	}
	
	//서버 결과까지 기다림
	private void ClickSend()
	{
		// Each tab handler ignores the click while the frame is opening or while an existing child
		// is waiting on the server or still building its cells.
		if(isOpenShowing) return;
		
		if(FriendsGiftSendPopup.IsCreatedInstance() && 
			FriendsGiftSendPopup.Instance.IsWait()) return;
		if(FriendsGiftReceivePopup.IsCreatedInstance() && 
			FriendsGiftReceivePopup.Instance.IsWait()) return;
		if(FriendsInviteSendPopup.IsCreatedInstance() && 
			FriendsInviteSendPopup.Instance.IsWait()) return;
		
		curPopupKind = FriendsPopupKind.GIFT_SEND;
		ChangeTapButton();
		SetCurrentPopup();
		
		//click sound
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	private void ClickReceive()
	{
		if(isOpenShowing) return;
		
		if(FriendsGiftSendPopup.IsCreatedInstance() && 
			FriendsGiftSendPopup.Instance.IsWait()) return;
		if(FriendsGiftReceivePopup.IsCreatedInstance() && 
			FriendsGiftReceivePopup.Instance.IsWait()) return;
		if(FriendsInviteSendPopup.IsCreatedInstance() && 
			FriendsInviteSendPopup.Instance.IsWait()) return;
		
		curPopupKind = FriendsPopupKind.GIFT_RECEIVE;
		ChangeTapButton();
		SetCurrentPopup();
		
		//click sound
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	private void ClickInvite()
	{
		if(isOpenShowing) return;
		
		if(FriendsGiftSendPopup.IsCreatedInstance() && 
			FriendsGiftSendPopup.Instance.IsWait()) return;
		if(FriendsGiftReceivePopup.IsCreatedInstance() && 
			FriendsGiftReceivePopup.Instance.IsWait()) return;
		if(FriendsInviteSendPopup.IsCreatedInstance() && 
			FriendsInviteSendPopup.Instance.IsWait()) return;
		
		curPopupKind = FriendsPopupKind.INVITE;
		ChangeTapButton();
		SetCurrentPopup();
		
		//click sound
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	private void ClickClose()
	{
		// Releases each existing child in turn and returns at the first one still waiting, leaving
		// the frame open. Once all are released, the frame leaves PopupUIManager and animates
		// closed with Release named as the end callback.
		if(FriendsGiftSendPopup.IsCreatedInstance())
		{
			if(FriendsGiftSendPopup.Instance.IsWait()) return;
			FriendsGiftSendPopup.Instance.Release();
		}
		if(FriendsGiftReceivePopup.IsCreatedInstance())
		{
			if(FriendsGiftReceivePopup.Instance.IsWait()) return;
			FriendsGiftReceivePopup.Instance.Release();
		}
		if(FriendsInviteSendPopup.IsCreatedInstance())
		{
			if(FriendsInviteSendPopup.Instance.IsWait()) return;
			FriendsInviteSendPopup.Instance.Release();
		}
		
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");
	}
	
	private void Release()
	{
		// OnDestroy then clears the static instance.
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}

/// <summary>
/// Values double as indices into the per-tab arrays and tapname.
/// </summary>
public enum FriendsPopupKind
{
	GIFT_SEND = 0,
	GIFT_RECEIVE = 1,
	INVITE = 2
}
