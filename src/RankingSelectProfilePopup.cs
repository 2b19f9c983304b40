/*
 * Lets the player pick one of 35 profile icons and register for the ranking event with that icon
 * and a nickname. Awake runs InitData, so instantiating the prefab through GetClass builds the
 * slots, plays the open animation and preselects index 0 at once. OK sends one RANKING_REGIST
 * request at a time through VirtualServer. RecvRigist either closes the popup and reinitialises
 * the ranking lobby, or shows a message whose OK refreshes the ranking data and then returns to
 * the current world scene.
 */
using System.Collections.Generic;
using UnityEngine;


public class RankingSelectProfilePopup : MonoBehaviour {
	
	private static RankingSelectProfilePopup _instance = null;					// Singleton

	// UI
	private UILabel  m_labelTitleF = null;
	private UILabel  m_labelTitleB = null;

	/// <summary>
	/// Blocks repeat sends while a registration request is in flight. RecvRigist clears it, except
	/// on RANKING_CLOSE, where it is set again.
	/// </summary>
	private bool     m_bSendPacket = false;

	private List<RankingProfileSlot> m_listProfileSlot     = new List<RankingProfileSlot>();
	/// <summary>
	/// Must match the number of btn_profile_Slot_N children in the prefab. InitData looks up slots
	/// 0 to 34 by name and throws if any is missing.
	/// </summary>
	private readonly int             m_nProfileMaxCount    = 35;
	private int                      m_nNowSelectProfileIndex = -1;


	
	/// <summary>
	/// 싱글톤 생성 함수
	/// </summary>
	/// <returns></returns>
	public static RankingSelectProfilePopup GetClass() {

		if( _instance == null ) {
			GameObject Prefab = MyAssetBundle.LoadPrefab( "ranking", "RankingSelectProfilePopup" );
			GameObject obj    = GameObject.Instantiate( Prefab ) as GameObject;
			
			_instance = obj.GetComponent<RankingSelectProfilePopup>();
			
			GameObject UIRoot = GameObject.Find( "UI Root" );
			obj.transform.parent = UIRoot.transform;
			
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale    = new Vector3( 1.0f, 1.0f, 1.0f );
		}
		return _instance;
	}


	
	/// <summary>
	/// Destroy
	/// </summary>
	void OnDestroy() {
		_instance = null;
	}
	
	
	
	/// <summary>
	/// 컴포넌트가 붙으면 자동으로 호출됨
	/// </summary>
	void Awake() {
		_instance = this;
		
		InitData();
	}


	
	private void InitData() {

		PopupUIManager.Instance.AddPopup( this.gameObject );

		m_labelTitleF = this.transform.Find("BasePanel/Label_Ranking_text_f").gameObject.GetComponent<UILabel>();
		m_labelTitleF.trueTypeFont = Config.Instance.FONT;
		m_labelTitleF.text = Extern.GetMsg( "RANKING_ETCPOPUP_MENT3" );

		m_labelTitleB = this.transform.Find("BasePanel/Label_Ranking_text_f/Label_Ranking_text_b").gameObject.GetComponent<UILabel>();
		m_labelTitleB.trueTypeFont = Config.Instance.FONT;
		m_labelTitleB.text = Extern.GetMsg( "RANKING_ETCPOPUP_MENT3" );

		for( int i = 0; i < m_nProfileMaxCount; ++i ) {
			string strProfileSlotName = "BasePanel/Panel/Panel_line/btn_profile_Slot_" + i.ToString();
			RankingProfileSlot rankingProfileSlot = this.transform.Find( strProfileSlotName ).gameObject.GetComponent<RankingProfileSlot>();
			// Each slot's icon index equals its position in m_listProfileSlot, the same numbering
			// that SetNowSelectProfileIndex stores and the request sends as "photo".
			rankingProfileSlot.SetIconIndex( i );
			rankingProfileSlot.SetSelect( false );
			m_listProfileSlot.Add( rankingProfileSlot );
		}
		
		UIButton btnOk = this.transform.Find("BasePanel/btn_ok").gameObject.GetComponent<UIButton>();
		btnOk.onClick.Add( new EventDelegate( OnBtnOk ) );
		
		PopupUIManager.Instance.StartOpenShow_GrowEdge( this.gameObject, this.gameObject, null );

		SetNowSelectProfileIndex( 0 );
	}





	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () {
		
	}

	/// <summary>
	/// Leaves for the current world's scene with no return target. If CurWorld is neither world, no
	/// scene change is requested, but the popup is still released.
	/// </summary>
	public void ClickClose() {

		Sound.Play( SND.SELECT_BT_SND, false, false );

		if( GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD ) {
			Extern.GoScene( SCENE.FIRST_WORLD, SCENE.NONE );
		}
		else if( GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD ) {
			Extern.GoScene( SCENE.SECOND_WORLD, SCENE.NONE ); 
		}

		Release();
	}
	
	/// <summary>
	/// 해제
	/// </summary>
	void Release() {
		
		PopupUIManager.Instance.RemoveObject( this.gameObject );
		Destroy( this.gameObject );
	}



	/// <summary>
	/// Marks only the slot at nIndex as selected and clears the rest. An index outside 0 to 34
	/// leaves every slot unselected, but it is still stored and later sent as "photo".
	/// </summary>
	public void SetNowSelectProfileIndex( int nIndex ) {

		m_nNowSelectProfileIndex = nIndex;

		for( int i = 0; i < m_listProfileSlot.Count; ++i ) {
			if( i == m_nNowSelectProfileIndex ) {
				m_listProfileSlot[i].SetSelect( true );
			}
			else {
				m_listProfileSlot[i].SetSelect( false );
			}
		}
	}

	private void OnBtnOk() {

		SendRankingRegist();
	}


	/// <summary>
	/// 랭킹 이벤트 레지스트
	/// </summary>
	private void SendRankingRegist() {
		
		if( m_bSendPacket == true ) {
			return; 
		}
		m_bSendPacket = true;

		Request request = new GameObject( "Request" ).AddComponent<Request>();
		request.JsonInsertString( ModelManager.Instance.GetSessionKey(), "session_key" );
		request.JsonInsertString( RankingEvent.Instance.EventCode, "event_code" );
		
		string userID = string.Empty;
		
		// The nickname is the Obnenix user name when logged in. If that is missing or empty, the
		// game's own user ID is used.
		if( ObnenixSDKManager.Instance.Login == true ) {
			ObnenixFriend friend     = ObnenixSDKManager.Instance.GetObnenixMyInfo();
			// A missing info object or a null user name gives an empty string, which triggers the
			// user ID fallback below.
			userID = ( friend != null && friend.UserName != null ) ? friend.UserName : string.Empty;
		}
		
		// 카카오 연결 안된 경우 그냥 보낸다.
		if( userID.Length <= 0 ) {
			userID = ModelManager.Instance.GetUserData().UserID;
		}
		
		request.JsonInsertString( userID, "nickname" );
		request.JsonInsertInt( m_nNowSelectProfileIndex, "photo" );
		
		request.DoneFun = RecvRigist;
		request.m_nCmd  = Cmds.RANKING_REGIST;
		
		VirtualServer.Instance.PushPacket( request );

		Sound.Play( SND.SELECT_BT_SND, false, false );
	}
	
	/// <summary>
	/// 랭킹 이벤트 레지스트 
	/// </summary>
	void RecvRigist( SimpleJSON.JSONNode response, Errors error ) {

		// Cleared first so a failed request can be retried. Errors not listed below show nothing
		// and leave the popup open.
		m_bSendPacket = false;

		switch( error ) {
			case Errors.NO_ERROR:
				// On success the popup is destroyed before the lobby's base data is rebuilt.
				Release();
				RankingLobbyManager.GetClass().InitDataForBase();
				break;
			
			case Errors.RANKING_CLOSE:
				// Set again so the OK button cannot send while the closed-event message is showing
				// and its refresh runs.
				m_bSendPacket = true;
				GameExtern.OkBox( Extern.GetMsg( "RANKING_CLOSE" ), GoRefreshRankingData );
				break;

			case Errors.RANKING_FINSHED:
				GameExtern.OkBox( Extern.GetMsg( "RANKING_ETCPOPUP_MENT8" ), GoRefreshRankingData );
				break;

			case Errors.RANKING_REGISTERED:
				GameExtern.OkBox( Extern.GetMsg( "RANKING_REGISTERED" ), GoRefreshRankingData );
				break;
		}
	}

	/// <summary>
	/// Refreshes only the ranking event data, passing GoWorldScene as the callback to run
	/// afterwards.
	/// </summary>
	private void GoRefreshRankingData() {

		NoticeManager.Instance.InitForOnlyRankingEvent( GoWorldScene );
	}

	/// <summary>
	/// Picks the scene the same way ClickClose does, but passes RANKING_LOBBY as the second scene.
	/// </summary>
	private void GoWorldScene() {
		
		if( GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD ) {
			Extern.GoScene( SCENE.FIRST_WORLD, SCENE.RANKING_LOBBY );
		}
		else if( GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD ) {
			Extern.GoScene( SCENE.SECOND_WORLD, SCENE.RANKING_LOBBY ); 
		}
	}
}
