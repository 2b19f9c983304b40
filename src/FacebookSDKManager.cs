using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.Linq;
using System.Security.Cryptography;
using Facebook.Unity;

public class FacebookSDKManager : MonoBehaviour
{
	private MyFaceBookFunc m_Func;
	public MyFaceBookFunc completeCallFunc;
	public string StateMsg = string.Empty;

    public int m_InviteTodayCnt = 0;
    public int m_invitedUserCnt = 0;
    public int m_GiftTodayCnt = 0;
	public bool isMyFriendListReceived = false;
	public bool isInvitableFriendListReceived = false;
	public bool isMyInfoReceived = false;
	public bool _login = false;
    private IAP _IAP = null;
    
    public List<string>     invitedFriendData       = new List<string>();
    public List<string>     sendGiftFriendData      = new List<string>();
    public Dictionary<string, int>  recvGiftFriendData  = new Dictionary<string, int>();

    public string m_SocialPacketTime = string.Empty;

	public string m_BeforeUrl = string.Empty;
	public string m_AfterUrl = string.Empty;
    public string m_InviteUUID = string.Empty;

	private static FacebookSDKManager _Instance = null;

    public Dictionary<string, FacebookFriend> myFriendDic = new Dictionary<string, FacebookFriend>();
    public Dictionary<string, FacebookFriend> myUnknownFriendDic = new Dictionary<string, FacebookFriend>();
    public Dictionary<string, FacebookFriend> invitableFriendsList = new Dictionary<string, FacebookFriend>();
    public List<FacebookFriend> recvGiftList = new List<FacebookFriend>();
    public List<string> recvApprequetList = new List<string>();

	private string _FacebookID = string.Empty;

    public static string PHOTO_URL = "https://cdn.cookingadventure.example/facebook_share/";
	private static string LINK_URL = "https://apps.facebook.com/YOUR_FACEBOOK_APP_ID/";

    public Dictionary<string, object> _LogDic = new Dictionary<string, object>();

    public static FacebookSDKManager Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = FindObjectOfType(typeof(FacebookSDKManager)) as FacebookSDKManager;
                if (!_Instance)
                {
                    GameObject go = new GameObject();
                    go.name = "FacebookSDKManager";
                    _Instance = go.AddComponent(typeof(FacebookSDKManager)) as FacebookSDKManager;
                    DontDestroyOnLoad(go);
                }
            }
            return _Instance;
        }
    }

    public string FacebookID
    {
        get { return _FacebookID; }
        set { _FacebookID = value; }
    }

	public void Init(MyFaceBookFunc Func)
	{
		Clear();
		isMyFriendListReceived = false;
		isMyInfoReceived = false;
		m_Func = Func;
		// 처음 FB.Init한다.
		if(!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
			if(m_Func != null) {
				m_Func(true);
			}
		}
	}

	public void Init()
	{
		// 처음 FB.Init한다.
		if(FB.IsInitialized)
			FB.ActivateApp();
		else
			FB.Init(() => { FB.ActivateApp(); });
	}

    public void SetFriendInfoFromServer(JSONNode json)
    {
        m_SocialPacketTime  = System.DateTime.UtcNow.ToString("yyyy-MM-dd");
        m_InviteTodayCnt    = json["invite"]["today"].AsInt;
        m_invitedUserCnt    = json["invite"]["invite_total_count"].AsInt;
        m_GiftTodayCnt      = json["gift"]["today_sent"].Count;
        
        invitedFriendData.Clear();
        for (int i=0; i<json["invite"]["list"].Count; ++i) {
            invitedFriendData.Add(json["invite"]["list"][i].Value);
        }
        
        sendGiftFriendData.Clear();
        for (int i=0; i<json["gift"]["today_sent"].Count; ++i) {
            string UserId = json["gift"]["today_sent"][i].Value;

            sendGiftFriendData.Add(UserId);
            if( myFriendDic.ContainsKey(UserId) == true )
            {
                myFriendDic[UserId].SEND_TICKET = 3;
            }
        }
        
        recvGiftFriendData.Clear();
        for (int i=0; i<json["gift"]["received"].Count; ++i) {
            string userId   = json["gift"]["received"][i]["user_id"].Value;
            int count       = json["gift"]["received"][i]["count"].AsInt;
            
            recvGiftFriendData.Add(userId, count);
            
            if( myFriendDic.ContainsKey(userId) == true )
            {
                myFriendDic[userId].Gift = count;
            }
            else
            {
                if( myUnknownFriendDic.ContainsKey(userId) == false )
                {
                    FacebookFriend friend = new FacebookFriend(userId, "Unknown", string.Empty, false);
                    friend.Gift = count;

                    myUnknownFriendDic.Add( userId, friend );
                }
                else
                {
                    myUnknownFriendDic[userId].Gift = count;
                }
            }
        }

        // 새로 받은 선물이 있을 경우 체크 표시
        if( WorldMenuUI.IsCreatedInstance() == true )
        {
            WorldMenuUI.Instance.CheckNewMark();
        }
    }

	public void Clear()
	{
		myFriendDic.Clear();
		invitableFriendsList.Clear();
		recvGiftList.Clear();
		recvApprequetList.Clear();
	}

	void InitCallback ()
	{
		if (FB.IsInitialized) {
			// 초기화가 끝났다
			FB.ActivateApp();
			// m_Func에 무엇인가 들어있으면 실행한다.
			if(m_Func != null) {
				m_Func(true);
			}
		} else {
			if(m_Func != null) {
				m_Func(false);
			}
		}
	}

	void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// 페북 인증창이 나오면 잠시 멈춘다.
			Time.timeScale = 0.0f;
		} else {
			// 시간 복구
			Time.timeScale = 1.0f;
		}
	}
	
	// 페이스북 ID 수정시 배포된 버전의 다국어 리소스에 아이디가 담겨있기 때문에 새로운 리소스가 배포될 때 까지 하드코딩
	private void SetFacebookID()
	{
		// 배포본에 사용중인 페북 아이디
		FacebookID = "YOUR_FACEBOOK_ID";
	}

    // 페이스북 로그인
	public void Join(MyFaceBookFunc Func)
	{
		m_Func = Func;
		if(FB.IsLoggedIn) {
			//인증되었다.
			_login = true;
			if(m_Func != null) {
				m_Func(true);
			}
		}
		else {
			List<string> perms = new List<string>(){"public_profile", "email", "user_friends"};
			FB.LogInWithReadPermissions(perms, AuthCallback);
		}
	}

	public bool Login
	{
		get { return FB.IsLoggedIn; }
	}

	void AuthCallback(ILoginResult result)
	{
		if(FB.IsLoggedIn) {
			//최초 인증 완료
			AccessToken token = AccessToken.CurrentAccessToken;
			//토큰과 해당 토큰의 유져아이디를 가져온다. 
			//해당 토큰은 API호출시 OAuth검증을 위해 반드시 사용된다.
			FacebookID = token.UserId;
            Config.Instance.PLATFORM_ID = FacebookID;

			StateMsg = "Login success";
			_login = false;
			if(m_Func != null) {
				m_Func(true);
			}
		}
		else {
			if(m_Func != null) {
				m_Func(false);
			}
		}
	}
	
	public void Logout()
	{
		FB.LogOut();
		StateMsg = "Logout!";
		_login = false;
		
		_FacebookID = string.Empty;

		Clear();
	}
	
	public void RequestMyInfo(MyFaceBookFunc Func)
	{
		m_Func = Func;
		FB.API ("me?fields=id,name,picture", HttpMethod.GET, RequestMyInfoCallback);
	}
	
	void RequestMyInfoCallback(IGraphResult result)
	{
		isMyInfoReceived = true;
		//내 정보를 가져올때 오류가 발생했다면 실행...
		if(!string.IsNullOrEmpty(result.Error)) {
			isMyInfoReceived = false;
			Logout();
			FB.Init(null);
            Extern.GoTitleScene();
			return;
		}
		//결과 데이터가 없으면 리턴
		if(result.RawResult.Length < 1)
        {
			isMyInfoReceived = false;
			Logout();
			FB.Init(null);
            Extern.GoTitleScene();
			return;
		}
		//제이슨 형태 결과를 파싱한다
		JSONNode json = JSONNode.Parse(result.RawResult);
		FacebookFriend newFriend = new FacebookFriend(json["id"].Value, json["name"].Value, json["picture"]["data"]["url"].Value, true);

		FacebookID = newFriend.FacebookID;
        Config.Instance.PLATFORM_ID = FacebookID;

		//내 정보를 저장해 둔다.
		if(!myFriendDic.ContainsKey(newFriend.FacebookID)) {
			myFriendDic.Add(newFriend.FacebookID, newFriend);
		}

		if(m_Func != null) {
			m_Func(_login);
		}
	}

    public void SetFriendFromMyInfo()
    {
        if( GameExtern.Instance.m_FaceBookFriend != null )
        {
            GameExtern.Instance.m_FaceBookFriend.Clear();
            GameExtern.Instance.m_FaceBookFriend = null;
        }

        GameExtern.Instance.m_FaceBookFriend = new FacebookFriendMap();

        LocalData loadData = LocalData.Instance;

        FacebookFriend friend = GetFacebookMyInfo();
        if( friend == null ) return;

        JSONNode metaData;
        foreach( AreaItems item in System.Enum.GetValues(typeof(AreaItems)) )
        {
            if( item == AreaItems.None ) continue;

            metaData = loadData.Load( item, HashItems.STAGES );
            if( metaData.Count > 0 )
            {
                friend.SetMap( item, metaData[metaData.Count - 1][0].AsInt );
                friend.SetScore( item, metaData );
            }
        }

        friend.AddFriend();
    }

    public FacebookFriend GetFacebookMyInfo()
    {
		if(myFriendDic.ContainsKey(FacebookID)) {
			return myFriendDic[FacebookID];
		}
        return null;
    }

    // 내 친구 리스트를 가져온다
    public void RequestMyFriendsList(string query = "?fields=id,name,picture")
	{
		if (!FB.IsLoggedIn) {
			return;
		}
		isMyFriendListReceived = false;
		FB.API ("/me/friends" + query, HttpMethod.GET, RequestMyFriendsListCallback);
	}

	public void RequestMyFriendsListFromFile()
	{
		TextAsset txt = Resources.Load("Data/Friend") as TextAsset;
		JSONNode json = JSONNode.Parse (txt.ToString ());

        string socalID = string.Empty;
        int workCnt = 0;

		for (int i = 0; i < json ["data"].Count; i++) {
			FacebookFriend newFriend = new FacebookFriend (json ["data"] [i] ["id"].Value, json ["data"] [i] ["name"].Value, json ["data"] [i] ["picture"] ["data"] ["url"].Value, false);
			if(!myFriendDic.ContainsKey(newFriend.FacebookID)) {
				myFriendDic.Add(newFriend.FacebookID, newFriend);
			}

            workCnt++;
            socalID += json ["data"] [i] ["id"].Value + "|";

            if( workCnt >= 10 )
            {
                SendFriendScorePacket( socalID.Substring( 0, socalID.Length - 1 ) );
                workCnt = 0;
                socalID = string.Empty;
            }
		}

        if( workCnt > 0 )
        {
            SendFriendScorePacket( socalID.Substring( 0, socalID.Length - 1 ) );
        }
    }

    private void SendFriendScorePacket( string scoial_id )
    {
        Request ani = new GameObject("Request").AddComponent<Request>();
        ani.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        ani.JsonInsertString(scoial_id, "socialid");

        ani.DoneFun = RecvFriendScorePacket;
        ani.JsonAskFriend(Cmds.FRIEND_SCORE);
    }

    private void RecvFriendScorePacket( JSONNode response, Errors error )
    {
        if( error != Errors.NONE ) return;

        foreach (string key in response["scores"].Keys)
        {
            if( myFriendDic.ContainsKey(key) )
            {
                myFriendDic[key].InitScore( response["scores"][key] );
            }
        }
    }

	void RequestMyFriendsListCallback(IGraphResult result)
	{
		//에러 발생!
		if(!string.IsNullOrEmpty(result.Error)) {
			return;
		}
		//결과 데이터가 없으면 리턴
		if(result.RawResult.Length < 1) {
			return;
		}
        
		//결과 파싱
		JSONNode json = JSONNode.Parse(result.RawResult);

		//내 친구리스트를 전부 받아온다.
		//friend dictionary에 담아 필요한 곳에 쉽게 가져다 쓸 수 있도록 해둔다.

        string socalID = string.Empty;
        int workCnt = 0;

        for (int i=0; i<json["data"].Count; ++i) {
            FacebookFriend newFriend = new FacebookFriend(json["data"][i]["id"].Value,
                    json["data"][i]["name"].Value,
                    json["data"][i]["picture"]["data"]["url"].Value, false);
            
            if (!myFriendDic.ContainsKey(newFriend.FacebookID)) {
                myFriendDic.Add(newFriend.FacebookID, newFriend);
            }

            workCnt++;
            socalID += json["data"][i]["id"].Value + "|";

            if( workCnt >= 10 )
            {
                SendFriendScorePacket( socalID.Substring( 0, socalID.Length - 1 ) );
                workCnt = 0;
                socalID = string.Empty;
            }
        }

        if( workCnt > 0 )
        {
            SendFriendScorePacket( socalID.Substring( 0, socalID.Length - 1 ) );
        }    
            
        if (json["paging"]["next"].GetType().Name=="JSONData") {
            //다음 친구 리스트를 가져온다.
            System.Uri myUri = new Uri(json["paging"]["next"].Value);
            RequestMyFriendsList(myUri.Query);
        } else {
            //다음 친구가 없으니 가져오기 성공으로 판단한다.
            isMyFriendListReceived = true;
            StateMsg = "Request Success";
        }
	}
	
	public void FeedShare(string photo_url, string Ment)
	{
		if(!FB.IsLoggedIn)
			return;
		
		FB.ShareLink(new Uri(LINK_URL),"#CookingAdventure (Google Play, Apple AppStore)", Ment,new Uri(photo_url), FeedShareCallback);
	}

	void FeedShareCallback(IShareResult result)
	{
		JSONNode json = JSONNode.Parse (result.RawResult);

		bool bResult = false;
		if (result.Cancelled || !string.IsNullOrEmpty (result.Error)) {
			bResult = false;
		} else {
			bResult = true;
		}

        if (completeCallFunc != null) {
			completeCallFunc(bResult);
        }
	}

    public void RequestInvitableFriendsList(string query = "")
    {
		if ( !Login ) {
			return;
		}

        m_AfterUrl = string.Empty;
        m_BeforeUrl = string.Empty;

        invitableFriendsList.Clear();
        isInvitableFriendListReceived = false;
		
		var title = "Enjoy Together!";
		List<object> filters = new List<object>{"app_non_users"};
		FB.AppRequest (title,null, filters,null,null,string.Empty, "Invite friends and have fun together!", InvitableFriendsListCallback);
    }
	
	void InvitableFriendsListCallback(IAppRequestResult result)
	{
		//FB에 친구 초대루틴 호출
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
			//오류 발생 또는 중지 버튼을 누름
		} else {
			//초대 성공
		}

		if (completeCallFunc != null) {
            completeCallFunc(true);
		}
	}

	public void BeforeInviteableFriendList(MyFaceBookFunc func)
	{
        completeCallFunc = func;
		if (m_BeforeUrl.Length > 10) {
			//다음 친구 리스트를 가져온다.
			System.Uri myUri = new Uri(m_BeforeUrl);
			RequestInvitableFriendsList(myUri.Query);
		} else if (completeCallFunc != null) {
            completeCallFunc(false);
        }
	}
	public void AfterInviteableFriendList(MyFaceBookFunc func)
	{
        completeCallFunc = func;
		if (m_AfterUrl.Length > 10) {
			//다음 친구 리스트를 가져온다.
			System.Uri myUri = new Uri(m_AfterUrl);
			RequestInvitableFriendsList(myUri.Query);
		} else if (completeCallFunc != null) {
            completeCallFunc(false);
        }
	}
	
	public void IniviteFriend(List<string> inviteList)
	{
		var title = "Enjoy Together!";
		FB.AppRequest (title, inviteList, null, null, null, "invite", null, InviteFriendCallback);
	}

	void InviteFriendCallback (IAppRequestResult result)
	{
		//FB에 친구 초대루틴 호출
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
			//오류 발생 또는 중지 버튼을 누름
            FriendsInviteSendPopup.Instance.ErrorServerResponse( string.Empty + result.Error ); 
		} else {
			//초대 성공
		}
	}

    public void SendGift(List<string> toList)
	{
        if ( !FB.IsLoggedIn ) {
            return;
        }

        var title = "We've send you luckyball tickets. Check out Cooking Adventure!";

        //선물 보내기를 실행
        FB.AppRequest (title, toList, null, null, null, "ticket", null, SendGiftCallback);
    }

    void SendGiftCallback (IAppRequestResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty (result.Error)) {

        } else if(completeCallFunc != null) {
            completeCallFunc(true);
        }
    }

    public void RecvGift(string query="")
	{
		recvGiftList.Clear();
		recvApprequetList.Clear();
        FB.API ("/me/apprequests?limit=100" + query, HttpMethod.GET, RecvGiftCallback);
	}

	void RecvGiftCallback(IGraphResult result)
	{
		//FB에 요청
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
			//오류 발생 또는 중지 버튼을 누름
		} else {
			//FB에서 읽어온 데이터 파싱
			JSONNode json = JSONNode.Parse(result.RawResult);

			for(int i = 0; i < json["data"].Count; i++)
			{
				//선물함 데이터(alert_id) 중 ticket만 처리
				if(json["data"][i]["data"].Value.Contains("ticket"))
				{
                    if( myFriendDic.ContainsKey(json["data"][i]["from"]["id"].Value) )
                    {
                        FacebookFriend friend = myFriendDic[json["data"][i]["from"]["id"].Value];
                        friend.Gift ++ ;

                        if( !recvGiftList.Contains(friend) )
                        {
                            recvGiftList.Add( friend );
                        }

					    recvApprequetList.Add(json["data"][i]["id"].Value);
                    }
				}
			}

			if (completeCallFunc != null) {
				completeCallFunc(true);
			}
		}
	}

	public void DeleteGift()
	{
		recvGiftList.Clear();
			
		for(int i = 0; i < recvApprequetList.Count; i++) {
			string item = recvApprequetList[i];
			
			FB.API("/" + item, HttpMethod.DELETE);
		}
	}
	
	void DeleteGiftCallback(IGraphResult result)
	{
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
			
		}
	}

	public void CanvasPurchase( IAP curIAP, string PID, string PayLoad )
	{
		_IAP = curIAP;
		FB.Canvas.Pay(PID, "purchaseitem", 1, null, null, PayLoad, null, null, CanvasPurchaseCallback);
	}
	
	void CanvasPurchaseCallback(IPayResult result)
	{
		JSONNode json = JSONNode.Parse(result.RawResult);
		
		if(result.Cancelled) {
			_IAP.Cancel(string.Empty);
		} else {

		}		
	}

    public void SendSocialGiftPacket( List<FacebookFriend> list )
    {
        string fid = string.Empty;
        foreach (FacebookFriend facebook in list)
        {
            if (facebook.SEND_TICKET == 2 )
            {
                fid += facebook.FacebookID + "|";
            }
        }
        
        if (fid.Length > 0)
        {
            fid = fid.Substring(0, fid.Length - 1);
        }
        
        Request ani = new GameObject ("Request").AddComponent<Request> ();
        ani.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
        ani.JsonInsertString (Instance.FacebookID, "social_id");
        ani.JsonInsertString (fid, "target");
        
        ani.DoneFun = RecvSocialGiftPacket;
        ani.m_nCmd = Cmds.SOCIAL_GIFT_SEND;
        VirtualServer.Instance.PushPacket (ani);
    }
    
    private void RecvSocialGiftPacket( JSONNode response, Errors error )
    {
        if( error != Errors.NONE )
        {
            FriendsGiftSendPopup.Instance.ErrorServerResponse();
            return;
        }
        
        m_GiftTodayCnt = response["gift"]["today_sent"].Count;
        for (int i=0; i<response["gift"]["today_sent"].Count; ++i) {
            var uuid = response["gift"]["today_sent"][i].Value;
            if( sendGiftFriendData.Contains(uuid) == false )
            {
                sendGiftFriendData.Add(uuid);

                if( myFriendDic.ContainsKey(uuid) == true )
                {
                    myFriendDic[uuid].SEND_TICKET = 3;
                }
            }
        }
        
        int addUser = response["user"]["add_coin"].AsInt;

		if( FriendsGiftSendPopup.IsCreatedInstance() == true )
		{
            FriendsGiftSendPopup.Instance.CompletedServerResponse( addUser );
		}
    }
    
    public void SendRecvSocialGiftPacket()
    {
        Request ani = new GameObject ("Request").AddComponent<Request> ();
        ani.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
        ani.JsonInsertString (Instance.FacebookID, "social_id");
        
        ani.DoneFun = RecvRecvSocialGiftPacket;
        ani.m_nCmd = Cmds.SOCIAL_GIFT_RECIVE;
        VirtualServer.Instance.PushPacket (ani);
    }
    
    private void RecvRecvSocialGiftPacket( JSONNode response, Errors error )
    {
        if( error != Errors.NONE )
        {
            //서버 통신 실패
            FriendsGiftReceivePopup.Instance.ErrorServerResponse();
            return;
        }
        
        recvGiftFriendData.Clear();

        int addtiket = response["user"]["add_ticket"].AsInt;
        
        if( FriendsGiftReceivePopup.IsCreatedInstance() == true )
        {
            FriendsGiftReceivePopup.Instance.CompletedServerResponse(addtiket);
        }

		GameAnalyticsManager.Instance.GAMoenyGetLog("gift send to friend", "GiftTicket", "Ticket", addtiket);
    }
    
    public void SendInviteFriend( string uuid )
    {
        m_InviteUUID = uuid;
        if( invitableFriendsList.ContainsKey(uuid) == false ) return;
        
        List<string> filters = new List<string>{invitableFriendsList[uuid]._InviteTempID};
        IniviteFriend(filters);
    }
    
    private void SendInvitePacket( string uuid )
    {
        Request ani = new GameObject ("Request").AddComponent<Request> ();
        ani.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
        ani.JsonInsertString (uuid, "uuid");
        
        ani.DoneFun = RecvInvitePacket;
        ani.m_nCmd = Cmds.SOCIAL_INVITE;
        VirtualServer.Instance.PushPacket (ani);
    }
    
    private void RecvInvitePacket( JSONNode response, Errors error )
    {
        if( error != Errors.NONE )
        {
            FriendsInviteSendPopup.Instance.ErrorServerResponse( string.Empty );
            return;
        }
        
        m_InviteTodayCnt = response["invite"]["today"].AsInt;
        m_invitedUserCnt = response["invite"]["invite_total_count"].AsInt;
        
        invitedFriendData.Clear();
        for (int i=0; i<response["invite"]["list"].Count; ++i) {
            var uuid = response["invite"]["list"][i].Value;
            if( invitableFriendsList.ContainsKey(uuid) == true ) {
                invitableFriendsList[ uuid ].INVITE = true;
            }
            invitedFriendData.Add(uuid);
        }
        
        int addGem  = response["user"]["add_gem"].AsInt;
        int addUser = response["user"]["add_coin"].AsInt;
        int addTiara  = response["user"]["add_tiara"].AsInt;
        int bonusTiara = response["invite"]["bonus_tiara"].AsInt;

        if( FriendsInviteSendPopup.IsCreatedInstance() == true )
        {
            if( addGem > 0 )
            {
                FriendsInviteSendPopup.Instance.CompletedServerResponse( MoneyTypes.Gem, addGem );
            }
            else if( addUser > 0 )
            {
                FriendsInviteSendPopup.Instance.CompletedServerResponse( MoneyTypes.Coin, addUser );
            }
            else if( addTiara > 0 )
            {
                FriendsInviteSendPopup.Instance.CompletedServerResponse( MoneyTypes.Tiara, addTiara );
            }
            else
            {
                FriendsInviteSendPopup.Instance.CompletedServerResponse( MoneyTypes.None, 0 );
            }

            GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Tiara, bonusTiara, new Vector3( 210.0f, -90.0f, 0.0f ), null);
        }

        UserMoneyUI.Instance.UpdateUserMoney(true);

        Dictionary<string, object> ParamsDic = new Dictionary<string, object>();
        ParamsDic.Clear();
        ParamsDic.Add("LogNo", "40103");
        ParamsDic.Add("Receive_CNT", 0);
        ParamsDic.Add("Send_CNT", 0);
        ParamsDic.Add("Invite_CNT", m_InviteTodayCnt );
        ParamsDic.Add("VER", GameSetting.GetVersionFromString());
        KochavaManager.Instance.SendEvent("Invite Friends", ParamsDic);
    }

    public void LogEvent(string EventName, Dictionary<string, object> ParamsDic)
    {
        string Platform=string.Empty;
#if UNITY_ANDROID
        Platform="Android";
#else
        Platform="iOS";
#endif

        ParamsDic.Add("Platform",Platform);
        ParamsDic.Add("UserID", ModelManager.Instance.GetUserData().UserID);

        FB.LogAppEvent(EventName,null,ParamsDic);
    }

    public void LogPurchase(float Price,string Currency,string ProductName)
    {
        Dictionary<string, object> tutParams = new Dictionary<string, object> ();
        tutParams.Add("ProductName",ProductName );
        FB.LogPurchase(Price, Currency,tutParams);
    }
}
