/*
 * Keeps the social login session and the friend state for the game. Login and logout start through
 * static calls on the native Android activity, and results come back as string callbacks
 * (ObnenixCallBack, ObnenixLogoutCallBack, ObnenixSignUpError). A successful login stores the
 * access token and the user's own entry in myFriendDic. With that token, coroutines fetch the
 * profile, registered friends and invitable friends page by page over HTTP. Gift, invite and score
 * requests go to the game server as Request objects, and their replies update the shared
 * dictionaries, counters and popups. Login has to complete before the profile and friend calls,
 * because they read AccessToken and ObnenixID.
 */
using UnityEngine;
using System;
using SimpleJSON;	
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class ObnenixSDKManager : MonoBehaviour 
{
	
	/// <summary>
	/// Singleton cache; Instance rebuilds it when it is null or destroyed.
	/// </summary>
	private static ObnenixSDKManager _Instance = null;
	
    /// <summary>
    /// These native symbols are resolved from the app binary itself (__Internal), which is how
    /// statically linked iOS plugins are bound.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void ObnenixSession_iOS();
    [DllImport("__Internal")]
    private static extern void ObnenixLogin_iOS();
    [DllImport("__Internal")]
    private static extern void ObnenixLogOut_iOS();
	
	/// <summary>
	/// Receives the login outcome: false when the native side answers show_button, and true after
	/// SetUserInfo has stored the user.
	/// </summary>
	private MyObnenixFunc m_CallFunc;
	/// <summary>
	/// Notified after each invitable-friends page request: true once a request finishes, false when
	/// Before/After has no page to load.
	/// </summary>
	public MyObnenixFunc completeCallFunc = null;
	public int m_InviteTodayCnt = 0;	
	public int m_invitedUserCnt = 0;	
	public int m_GiftTodayCnt = 0;	
	/// <summary>
	/// Registered friends keyed by ObnenixID, including the user's own entry added by SetUserInfo.
	/// </summary>
	public Dictionary<string, ObnenixFriend> myFriendDic = new Dictionary<string, ObnenixFriend>();
	/// <summary>
	/// Gift senders that are not in myFriendDic, kept so that their received counts are not lost.
	/// </summary>
	public Dictionary<string, ObnenixFriend> myUnknownFriendDic = new Dictionary<string, ObnenixFriend>();
	/// <summary>
	/// Invitable friends keyed by uuid rather than by game id; the contents are replaced page by
	/// page.
	/// </summary>
	public Dictionary<string, ObnenixFriend> invitableFriendsList = new Dictionary<string, ObnenixFriend>();
	/// <summary>
	/// Ids the server reports as already invited; used to set INVITE when invitable pages arrive.
	/// </summary>
	public List<string> invitedFriendData = new List<string>();
	/// <summary>
	/// Ids gifted today, rebuilt from server data and then extended, without duplicates, after each
	/// gift send.
	/// </summary>
	public List<string> sendGiftFriendData = new List<string>();
	/// <summary>
	/// Maps each gift sender id to its received count from the last friend-info packet; Add rejects
	/// a repeated sender id.
	/// </summary>
	public Dictionary<string, int> recvGiftFriendData = new Dictionary<string, int>();
	/// <summary>
	/// UTC date (yyyy-MM-dd) of the last SetFriendInfoFromServer call.
	/// </summary>
	public string m_SocialPacketTime = string.Empty;
	public List<ObnenixFriend> recvGiftList = new List<ObnenixFriend>();
	
	private string _ObnenixID = string.Empty;
	private string _AccessToken = string.Empty;	
	private string m_InviteUUID = string.Empty;	
	
	private bool _login = false;
	private bool _isUnLink = false;
	
	/// <summary>
	/// Paging links from the last invitable page; the literal text null means there is no page in
	/// that direction.
	/// </summary>
	public string m_BeforeUrl = string.Empty;
	public string m_AfterUrl = string.Empty;
	
	private int _totalFriendCnt = 0;
	
	private string LocalObnenixData = string.Empty;	
	
    public bool Login{
        get {
            return _login;
        }
    }

    public int TotalFriendCnt{
        get {
            return _totalFriendCnt;
        }
    }
	
	public string ObnenixID
	{
		get 
		{
			return _ObnenixID;
		}
		set 
		{
			_ObnenixID = value;
		}
	}

	public string AccessToken
	{
		get 
		{
			return _AccessToken;
		}
		set 
		{
			_AccessToken = value;
		}
	}	
	
	public static ObnenixSDKManager Instance
	{
		get
		{
			if (!_Instance)
			{
				// 먼저 인스턴스가 생성되어 있는지 확인해 본다.
				_Instance = FindObjectOfType(typeof (ObnenixSDKManager)) as ObnenixSDKManager;
				if (!_Instance)
				{
					// 만약 인스턴스가 아직 없으면 GameObject를 생성하여 
					// 컴포넌트로 붙인다.
					GameObject newObj = new GameObject();
					newObj.name = "ObnenixSDKManager";
					_Instance = newObj.AddComponent(typeof(ObnenixSDKManager)) as ObnenixSDKManager;
                    DontDestroyOnLoad(newObj);
				}
			}
			return _Instance;
		}
	}
	
	/// <summary>
	/// Resets the login flag and friend state and stores the callback before the session starts, so
	/// the native reply reaches the new callback.
	/// </summary>
	public void Init(MyObnenixFunc func){
        _login = false;
        
		bool editor = false;
		
		Clear();
		
		m_CallFunc = func;
        
		ObnenixSession(editor);
        
	}
	
	/// <summary>
	/// Applies the server's invite and gift snapshot, so run it after the friend list has loaded.
	/// Gifts from ids not yet in myFriendDic go to myUnknownFriendDic instead, and today's
	/// recipients only get SEND_TICKET set if they are already present.
	/// </summary>
	public void SetFriendInfoFromServer(JSONNode json)
	{

		m_SocialPacketTime = DateTime.UtcNow.ToString("yyyy-MM-dd");
		
		m_InviteTodayCnt = json["invite"]["today"].AsInt;
		m_invitedUserCnt = json["invite"]["invite_total_count"].AsInt;
		// The daily gift count is the length of today's sent list, not a number the server sends.
		m_GiftTodayCnt = json["gift"]["today_sent"].Count;
		
		invitedFriendData.Clear();
		for(int i = 0; i < json["invite"]["list"].Count; ++i)
		{
			invitedFriendData.Add(json["invite"]["list"][i].Value);
		}
		
		sendGiftFriendData.Clear();
		for(int i = 0; i < json["gift"]["today_sent"].Count; ++i)
		{
			string obnenixId = json["gift"]["today_sent"][i].Value;
			sendGiftFriendData.Add(obnenixId);
			
			if(myFriendDic.ContainsKey(obnenixId))
			{
				// 3 is the same value RecvSocialGiftPacket sets. SendSocialGiftPacket only targets
				// friends whose value is 2, so these friends are left out of the next send.
				myFriendDic[obnenixId].SEND_TICKET = 3;
			}
		}
		
		recvGiftFriendData.Clear();
		for(int i = 0; i < json["gift"]["received"].Count; ++i)
		{
            string  giftObnenixID = json["gift"]["received"][i]["user_id"].Value;
            int     giftCount   = json["gift"]["received"][i]["count"].AsInt;

            // A sender id repeated in the received array makes Add throw. That stops the loop and
            // skips the new-mark check below.
            recvGiftFriendData.Add(giftObnenixID, giftCount);
			
			if(myFriendDic.ContainsKey(giftObnenixID))
			{
				myFriendDic[giftObnenixID].Gift = giftCount;
			}
			else
			{
				if(myUnknownFriendDic.ContainsKey(giftObnenixID) == false)
				{
					// Created with a placeholder nickname, no picture and the message flag set to
					// false.
					ObnenixFriend friend = new ObnenixFriend(giftObnenixID, "알수없음", string.Empty, false);
					friend.Gift = giftCount;
					
					myUnknownFriendDic.Add(giftObnenixID, friend);
				}
				else
				{
					myUnknownFriendDic[giftObnenixID].Gift = giftCount;
				}
				
			}
		}
		
		// Refreshes the world menu mark only if that UI already exists; the UI is not created
		// here.
		if(WorldMenuUI.IsCreatedInstance())
			WorldMenuUI.Instance.CheckNewMark();
	}
	
	/// <summary>
	/// Leaves myUnknownFriendDic, the invite and gift id lists and the counters untouched.
	/// </summary>
	public void Clear(){
		
		myFriendDic.Clear();
		invitableFriendsList.Clear();
		recvGiftList.Clear();
        
	}
	
	/// <summary>
	/// Does nothing when no native activity is available; in that case the stored callback is never
	/// invoked.
	/// </summary>
	public void ObnenixSession(bool editor){
        if(Network.Instance.GetActivity() != null){
            Network.Instance.GetActivity().CallStatic ("ObnenixSession");
        }        
	}
	
	/// <summary>
	/// Replaces the stored callback; the result arrives later through ObnenixCallBack.
	/// </summary>
	public void ObnenixLogin(MyObnenixFunc func){
		m_CallFunc = func;		

		if(Network.Instance.GetActivity() != null){
			Network.Instance.GetActivity().CallStatic ("ObnenixLogin");
		}
	}
	
	/// <summary>
	/// Ignores the reply entirely when no callback is stored, so user info is not stored either.
	/// Any reply other than show_button is treated as the user JSON.
	/// </summary>
	public void ObnenixCallBack(string str){
		if(m_CallFunc != null){
			if(str.Equals("show_button")){
				m_CallFunc.Invoke(false);
			}
			else {
				SetUserInfo(str);
				m_CallFunc.Invoke(true);
			}
		}
	}
	
	/// <summary>
	/// Stores the unlink choice for ObnenixLogoutCallBack, which runs when the native logout
	/// reports back.
	/// </summary>
	public void KakaLogOut(bool unlink){
		
		_isUnLink = unlink;

		if(Network.Instance.GetActivity() != null){
			Network.Instance.GetActivity().CallStatic ("ObnenixLogOut");
		}
	}
	
	/// <summary>
	/// Clears the token and id. With unlink it returns to the title scene; otherwise it makes a new
	/// GUID and returns to the title scene while deleting local files.
	/// </summary>
	public void ObnenixLogoutCallBack(string str){
		
		GameSetting.Instance.ReleaseCheck(false);
		
		_ObnenixID = string.Empty;
		_AccessToken = string.Empty;
		
		if(_isUnLink){
			Extern.GoTitleScene();
		}else{
			Config.Instance.NewMakeGUID();
			Extern.GoTitleSceneWithDeleteFile();
		}
		
	}
	
	/// <summary>
	/// Shows the native error text; confirming the box quits the application.
	/// </summary>
	public void ObnenixSignUpError(string str){
		
		
		
		GameExtern.OkBox(str, new PopupCallBackFunc(QuitApp));
	}
	
	private void QuitApp(){
		Application.Quit();
	}
	
	/// <summary>
	/// Expects JSON with accesstoken, gameid, nickname and thumbnail. The own entry is added only
	/// if absent, so an entry from an earlier login keeps its old data until the profile request
	/// overwrites the picture and name.
	/// </summary>
	private void SetUserInfo(string str){
		_login = true;
		
		JSONNode json = JSONNode.Parse (str);
		
		AccessToken = json["accesstoken"].Value;
		ObnenixID = json["gameid"].Value;
		ObnenixFriend friend = new ObnenixFriend(ObnenixID, json["nickname"].Value, json["thumbnail"].Value, true, true);
		if(myFriendDic.ContainsKey(friend.ObnenixID) == false)
			myFriendDic.Add(friend.ObnenixID, friend);
		
		TnkAdsManager.Instance.ActionCompleted("login");
		
		UpdateUserInfo();
	}
	
    public void UpdateUserInfo(){
		// Started by name, so the string must match the coroutine method's name.
		StartCoroutine( "UpdateUserSendPacket" );
    }
	
	private IEnumerator UpdateUserSendPacket()
	{
		string url = "https://game-kapi.obnenix.com/v1/api/talk/profile";
		
		Dictionary<string, string> header = new Dictionary<string, string>();
		// The header value keeps literal braces around the token: Bearer {token}.
		header.Add ("Authorization", "Bearer {" + AccessToken + "}");
		
		WWW www = new WWW(url, null, header);
		
		// Polls once per frame until the request finishes.
		while (!www.isDone)
			yield return null;			
		
		if(string.IsNullOrEmpty(www.error))
		{
			
				
				JSONNode json = JSONNode.Parse (www.text);
			
			// Updates the own entry only if it exists; the nickname passes through
			// Extern.EscapeUnicode first.
			if(myFriendDic.ContainsKey(_ObnenixID))
			{
				myFriendDic[_ObnenixID].PictureUrl = json["thumbnailURL"].Value;
				myFriendDic[_ObnenixID].UserName = Extern.EscapeUnicode(json["nickName"].Value);
			}
		}else{
			myFriendDic[_ObnenixID].PictureUrl = string.Empty;
			myFriendDic[_ObnenixID].UserName = string.Empty;
			OnError(www.text);
		}
		www.Dispose();
	}
	
	/// <summary>
	/// Rebuilds GameExtern's friend map from scratch; if the own entry is missing, the map stays
	/// empty. For each area with saved stages, skipping the CNT marker, the map value is the first
	/// field of the last stage entry, so three entries read stage[2][0]. Scores come from all the
	/// entries, and then the own entry is added to the map.
	/// </summary>
	public void SetFriendFromMyInfo(){

		if(GameExtern.Instance.m_ObnenixFriend != null)
		{
			GameExtern.Instance.m_ObnenixFriend.Clear();
			GameExtern.Instance.m_ObnenixFriend = null;
		}
		
		GameExtern.Instance.m_ObnenixFriend = new ObnenixFriendMap();
		if (GetObnenixMyInfo() == null)
			return;

		LocalData localData = LocalData.Instance;

		foreach (AreaItems areaItem in Enum.GetValues (typeof(AreaItems))){
			
			if(areaItem == AreaItems.CNT)
				continue;
			
			JSONNode stage = localData.Load(areaItem, HashItems.STAGES);
			if (stage.Count > 0){
				ObnenixFriend kf = GetObnenixMyInfo();
				kf.SetMap(areaItem, stage[stage.Count-1][0].AsInt);
				kf.SetScore(areaItem, stage);
			}
		}
		GetObnenixMyInfo().AddFriend();
	}
	
	/// <summary>
	/// Returns null until SetUserInfo has added the entry for the current ObnenixID.
	/// </summary>
	public ObnenixFriend GetObnenixMyInfo(){
		if(myFriendDic.ContainsKey(ObnenixID) == false)
			return null;
		return myFriendDic[ObnenixID];
	}
	
	public void RequestMyFriendsList(){

		// First page: up to 100 registered friends; later pages follow after_url.
		string url = "https://game-kapi.obnenix.com/v1/friends?limit=100&friend_filter=registered";
		StartCoroutine( "RequestMyFriendsListCallback", url );

	}
    
    /// <summary>
    /// Adds new friends to myFriendDic and sends every listed id, known or new, to the game server
    /// in pipe-joined groups of ten. For example, 23 friends give packets of 10, 10 and 3 ids. Each
    /// further page runs in its own coroutine until after_url is the text null.
    /// </summary>
    private IEnumerator RequestMyFriendsListCallback(string url)
    {
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add ("Authorization", "Bearer {" + AccessToken + "}");
        
        WWW www = new WWW(url, null, header);
        
        while (!www.isDone)
            yield return null;          
        
        if(string.IsNullOrEmpty(www.error))
        {

            JSONNode json = JSONNode.Parse(www.text);
            
            string friends_id_list = string.Empty;
            int friends_id_count = 0;
            
            for(int i = 0; i < json["elements"].Count; ++i)
            {
                
                JSONNode user = json["elements"][i];
                ObnenixFriend friend = new ObnenixFriend(user["id"].Value, user["profile_nickname"].Value, user["profile_thumbnail_image"].Value, user["allowed_msg"].AsBool, false);
                
                if(myFriendDic.ContainsKey(friend.ObnenixID) == false)
                {

                    myFriendDic.Add(friend.ObnenixID, friend);

                }
                
                friends_id_count += 1;
                friends_id_list += user["id"].Value + "|";
                
                //10개씩 묶어서 서버에 전송
                if (friends_id_count >= 10){
                    // Substring drops the trailing pipe, so a|b| becomes a|b.
                    SendFriendScorePacket(friends_id_list.Substring(0,friends_id_list.Length-1));
                    friends_id_count = 0;
                    friends_id_list = string.Empty;
                }
                
            }
            
            if (friends_id_count > 0){  
                SendFriendScorePacket(friends_id_list.Substring(0,friends_id_list.Length-1));
            }
            
            
            string nextUrl = json["after_url"].Value;
            
            if(!nextUrl.Equals("null")){
                StartCoroutine( "RequestMyFriendsListCallback", nextUrl );
            }
            
        }else{
            OnError(www.text);

        }
        www.Dispose();
        
    }
	/// <summary>
	/// Each call spawns its own Request object, so each batch travels as a separate packet answered
	/// by RecvFriendScorePacket.
	/// </summary>
	private void SendFriendScorePacket(string scoial_id){
		Request req = new GameObject("Request").AddComponent<Request>();
		
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(),"session_key");
		req.JsonInsertString(scoial_id, "socialid");
		
		req.DoneFun = new DoneFunc(RecvFriendScorePacket);		
		req.JsonAskFriend(Cmds.FRIEND_SCORE);
	}
	
    /// <summary>
    /// Errors are dropped silently, and ids in the scores object that are not in myFriendDic are
    /// skipped.
    /// </summary>
    private void RecvFriendScorePacket(JSONNode response, Errors error){
        
        if(Errors.OK != error)
        {
            return;
        }
        
        foreach(string key in response["scores"].Keys){
            if(myFriendDic.ContainsKey(key))
            {
                
                myFriendDic[key].InitScore(response["scores"][key]);
                
            }
            
            
        }
    }
	
	/// <summary>
	/// 우정 선물을 보낸다
	/// </summary>
	public void SendSocialGiftPacket(List<ObnenixFriend> list){
		
		// Targets only friends whose SEND_TICKET is 2, joined with pipes, so a and b give a|b. If
		// none qualify, the packet is still sent with an empty target.
		string target = string.Empty;
		foreach(ObnenixFriend friend in list)
		{
			if(friend.SEND_TICKET == 2)
			{
				target += friend.ObnenixID + "|";
			}
		}
		
		if(target.Length > 0)
		{
			target = target.Substring(0, target.Length - 1);
		}
		
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(),"session_key");
		req.JsonInsertString(Instance.ObnenixID, "social_id");
		req.JsonInsertString(target, "target");
		req.DoneFun = new DoneFunc(RecvSocialGiftPacket);		
		req.m_nCmd = Cmds.SOCIAL_GIFT_SEND;
		// Queued on VirtualServer; the reply arrives at RecvSocialGiftPacket.
		VirtualServer.Instance.PushPacket(req);
	}
	private void RecvSocialGiftPacket(JSONNode response, Errors error){
		if(Errors.OK != error)
		{
			
			
		}else{

			// Takes the day's count from the server list, then merges new ids into
			// sendGiftFriendData and sets those friends to 3.
			m_GiftTodayCnt = response["gift"]["today_sent"].Count;
			for(int i = 0; i < response["gift"]["today_sent"].Count; ++i)
			{
				string giftObnenixID = response["gift"]["today_sent"][i].Value;
				
				if(sendGiftFriendData.Contains(giftObnenixID) == false)
				{
					sendGiftFriendData.Add(giftObnenixID);
					
					if(myFriendDic.ContainsKey(giftObnenixID))
					{
						myFriendDic[giftObnenixID].SEND_TICKET = 3;
					}
					
				}
			}
			
			int coin = response["user"]["add_coin"].AsInt;
			
			// The coin reward reaches the popup only if the popup is open.
			if(FriendsGiftSendPopup.IsCreatedInstance() == true) 
			{
				FriendsGiftSendPopup.Instance.CompletedServerResponse(coin);
			}
		}
		
		if(Errors.OK != error)
		{
			FriendsGiftSendPopup.Instance.ErrorServerResponse();
		}
	}
	
	
	/// <summary>
	/// 우정 선물을 받는다
	/// </summary>
	public void SendRecvSocialGiftPacket(){
		Request req = new GameObject("Request").AddComponent<Request>();
		
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(),"session_key");
		req.JsonInsertString(Instance.ObnenixID, "social_id");

		req.DoneFun = new DoneFunc(RecvRecvSocialGiftPacket);		
		req.m_nCmd = Cmds.SOCIAL_GIFT_RECIVE;
		VirtualServer.Instance.PushPacket(req);
	}
	
	private void RecvRecvSocialGiftPacket(JSONNode response, Errors error){
		if(Errors.OK != error)
		{
			
			
		}else{
			
			// Clears the sender map, but the Gift values already copied onto friend entries stay
			// as they were.
			recvGiftFriendData.Clear();
			
			int addTickect = response["user"]["add_ticket"].AsInt;
			
			if(FriendsGiftReceivePopup.IsCreatedInstance() == true) 
			{
				FriendsGiftReceivePopup.Instance.CompletedServerResponse(addTickect);
			}
		}
		
		if(Errors.OK != error)
		{
			FriendsGiftReceivePopup.Instance.ErrorServerResponse();
		}
	}
	
	
	/// <summary>
	/// 카카오로 초대 했을 경우, 서버로 데이터를 보낸다
	/// </summary>
	private void SendInvitePacket(string uuid){
		// Sent only after the message post in RecvInviteFriend succeeds.
		Request req = new GameObject("Request").AddComponent<Request>();
		
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(),"session_key");
		req.JsonInsertString(uuid, "uuid");
		req.DoneFun = new DoneFunc(RecvInvitePacket);	
		req.m_nCmd = Cmds.SOCIAL_INVITE;
		VirtualServer.Instance.PushPacket(req);
	}
	
	private void RecvInvitePacket(JSONNode response, Errors error){
		if(Errors.OK != error)
		{
			
			
		}else{
			
			// Refreshes the counts, rebuilds invitedFriendData and flags matching invitable
			// friends as invited.
			m_InviteTodayCnt = response["invite"]["today"].AsInt;
			m_invitedUserCnt = response["invite"]["invite_total_count"].AsInt;
			
			invitedFriendData.Clear();
			
			for(int i = 0; i < response["invite"]["list"].Count; ++i)
			{
				string temp = response["invite"]["list"][i].Value;
				if(invitableFriendsList.ContainsKey(temp))
				{
					invitableFriendsList[temp].INVITE = true;
				}
				invitedFriendData.Add(temp);
			}
			
			int addGem = response["user"]["add_gem"].AsInt;
			int addCoin = response["user"]["add_coin"].AsInt;
			int addTiara = response["user"]["add_tiara"].AsInt;
			
			int bonusCount = response["invite"]["bonus_tiara"].AsInt;
			
			// Only one reward is reported, with priority gem, then coin, then tiara. With add_gem
			// 0 and add_coin 500, the popup gets Coin 500 and any tiara amount is not shown there.
			if(addGem > 0)
			{
				FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.Gem, addGem);
			}
			else if(addCoin > 0)
			{
				FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.Coin, addCoin);
			}
			else if(addTiara > 0)
			{
				FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.Tiara, addTiara);
			}
			else
			{
				FriendsInviteSendPopup.Instance.CompletedServerResponse(MoneyTypes.None, 0);
			}
			
			// The bonus tiara effect plays on every success, including with a count of 0, at a
			// fixed screen position.
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Tiara, bonusCount, new Vector3(210, -90, 0f), null);	
			
			UserMoneyUI.Instance.UpdateUserMoney(true);
			
		}
		
		if(Errors.OK != error)
		{
			FriendsInviteSendPopup.Instance.ErrorServerResponse(string.Empty);
		}
		
	}
	
	/// <summary>
	/// Only adds Platform (always Android) and UserID to the caller's dictionary; nothing is sent.
	/// Add throws if either key is already present.
	/// </summary>
	public void LogEvent(string EventName, Dictionary<string, object> ParamsDic){
		string platform = string.Empty;
		
		platform = "Android";
		
		ParamsDic.Add("Platform", platform);
		ParamsDic.Add("UserID", ModelManager.Instance.GetUserData().UserID);
	}
	
	/// <summary>
	/// Reads the code field from an error body and returns it; if reading throws, 0 is returned.
	/// Only -9798, -530, -531 and -532 show a message box, and other codes just return.
	/// </summary>
	private int OnError(string data)
	{
		JSONNode json = JSONNode.Parse(data);
		
		int error = 0;
		
		try{
			error = json["code"].AsInt;
			
			switch(error)
			{
			case -1:
				/*Required member is missing.
				필수 요청 파라미터가 누락되었을 때.*/
				break;
			case -2:
				/*an invalid parameter is given
				잘못 된 파라미터가 주어졌을 때.*/
				break;
			case -3:
				/*HTTP method is wrong
				http 메소드가 잘못 되었을 때.*/
				break;
			case -4:
				/*system error
				시스템 에러.*/
				break;
			case -5:
				/*Internal error
				내부 서버 에러.*/
				break;
			case -10:
				/*Cannot create Obnenix AccessToken
				카카오톡 Access 토큰 생성에 실패하였을 때.*/
				break;
			case -301:
				/*voca in more 500
				단어 수 500개 초과.*/
				break;
			case -401:
				/*Cannot find user
				유저를 찾을 수 없을 때.*/
				break;
			case -402:
				break;
			case -403:
				/*word duplicate
				단어 중복.*/
				break;
			case -405:
				/*already login
				이미 로그인 되어 있을 때.*/
				break;
			case -406:
				/*VERSION is wrong
				버전 정보가 틀릴 때.*/
				break;
			case -701:
				/*Cannot create session key
				세션키 생성 실패.*/
				break;
			case -776:
				/*Message Error
				메시지 에러.*/
				break;
			case -777:
				/*Message Error
				메시지 에러.*/
				break;
			case -888:
				/*Maintenance mode
				점검모드 중.*/
				break;
			case -9798:
				/*the service is closed.
				점검전 카카오 서비스 오픈 상태.*/
				GameExtern.OkBox("카카오 서비스 점검중입니다", null);
				break;
			case -101:
				/*Requires a HTTPS connection
				https 접속이 필요할 때.*/
				break;
			case -102:
				/*Duplication of web metadata (og : property)
				웹메타데이터(og:property) 중복.*/
				break;
			case -103:
				/*Lack of web metadata (og : property)
				웹메타데이터(og:property) 부족.*/
				break;
			case -501:
				/*invitable number of users have been exceeded
				초대 가능한 사용자수 초과.*/
				break;
			case -502:
				/*invalid friend's uuids
				친구의 uuids가 잘못 되었음.*/
				break;
			case -504:
				/*couldn't find sender's id
				발신인의 정보를 읽을 수 없음.*/
				break;
			case -530:
				/*초대하기 API를 사용하여 자동 발송 된 메시지를 전송할 수 없습니다.(inviting user has blocked application)
				초대하기가 차단된 사용자에게는 초대하기 API를 사용하여 자동 발송 된 메시지를 전송할 수 없습니다*/
				GameExtern.OkBox("해당 사용자는 초대 할 수 없습니다.", null);
				break;
			case -531:
				/*Already sent message
				이미 초대 메시지를 보낸 상태*/
				GameExtern.OkBox("이미 초대메시지를 보낸 상태입니다.", null);
				break;
			case -532:
				/*Exceeded daily transmission
				일일 발송량 초과*/
				GameExtern.OkBox("일일 발송량을 초과하였습니다.", null);
				break;
			}
		}catch{}
		
		return error;
	}
	
	/// <summary>
	/// Clears the list and starts from the first page of up to 100 invitable friends.
	/// </summary>
	public void RequestInvitableFriendsList(MyObnenixFunc func)
	{
		completeCallFunc = func;
		invitableFriendsList.Clear();
		
		string url = "https://game-kapi.obnenix.com/v1/friends?limit=100&friend_filter=invitable";
		StartCoroutine( "InvitableFriendsListCallback", url );
    }
	
	/// <summary>
	/// Loads the previous page in place of the current one. When m_BeforeUrl is the text null, the
	/// list is kept and the callback gets false.
	/// </summary>
	public void BeforeInviteableFriendList(MyObnenixFunc func)
	{
		completeCallFunc = func;
		if(!m_BeforeUrl.Equals("null"))
		{
			invitableFriendsList.Clear();
			StartCoroutine("InvitableFriendsListCallback", m_BeforeUrl);
		} else {
			if(completeCallFunc != null)
				completeCallFunc(false);
		}
    }
	
	/// <summary>
	/// Mirror of BeforeInviteableFriendList, using m_AfterUrl.
	/// </summary>
	public void AfterInviteableFriendList(MyObnenixFunc func)
	{
		completeCallFunc = func;
		if(!m_AfterUrl.Equals("null"))
		{
			invitableFriendsList.Clear();
			StartCoroutine("InvitableFriendsListCallback", m_AfterUrl);
			
			
		} else {
			if(completeCallFunc != null)
				completeCallFunc(false);
		}
	}
	
	private IEnumerator InvitableFriendsListCallback(string url) {
		Dictionary<string, string> header = new Dictionary<string, string>();
		header.Add ("Authorization", "Bearer {" + AccessToken + "}");
        
		WWW www = new WWW(url, null, header);
        
		while (!www.isDone)
			yield return null;	
        
		if(string.IsNullOrEmpty(www.error))
		{
			JSONNode json = JSONNode.Parse (www.text);
            
			for(int i = 0; i < json["elements"].Count; ++i){
				JSONNode user = json["elements"][i];
                
				// Invitable entries use uuid as their id, which SendInviteFriend and
				// RecvInvitePacket match against.
				ObnenixFriend friend = new ObnenixFriend(user["uuid"].Value, user["profile_nickname"].Value, user["profile_thumbnail_image"].Value, user["allowed_msg"].AsBool);
				if(invitableFriendsList.ContainsKey(friend.ObnenixID) == false)
				{
					
					// Marks friends as already invited according to invitedFriendData.
					if(invitedFriendData.Contains(friend.ObnenixID))
					{
						friend.INVITE = true;
					}
					else
					{
						friend.INVITE = false;
					}
					
					invitableFriendsList.Add(friend.ObnenixID, friend);
				}
			}
            
			// Stores the paging links that BeforeInviteableFriendList and
			// AfterInviteableFriendList follow.
			m_BeforeUrl = json["before_url"].Value;
			m_AfterUrl = json["after_url"].Value;
		}else{
			OnError(www.text);
		}

		// Called with true whether the request succeeded or failed.
		if(completeCallFunc != null)
			completeCallFunc(true);
        
		www.Dispose();
	}
	
	/// <summary>
	/// Remembers the uuid in a field for the follow-up server packet. If a second call starts
	/// before the first post finishes, both completions send the later uuid.
	/// </summary>
	public void SendInviteFriend(int msg_id, string uuid)
	{
		m_InviteUUID = uuid;
		
		WWWForm form = new WWWForm();
		
		form.AddField("receiver_id", uuid);
		form.AddField("receiver_id_type", "uuid");
		form.AddField("template_id", msg_id);
		
		StartCoroutine( "RecvInviteFriend", form.data );
	}
	
	/// <summary>
	/// Posting form bytes makes WWW send a POST. On success the invite is recorded with the game
	/// server; on failure the code from OnError is shown as text in the invite popup.
	/// </summary>
	private IEnumerator RecvInviteFriend(byte[] data)
	{
				Dictionary<string, string> header = new Dictionary<string, string>();
				header.Add ("Authorization", "Bearer {" + AccessToken + "}");
		
				string url = "https://game-kapi.obnenix.com/v2/api/talk/message/send";
		
				WWW www = new WWW(url, data, header);
				
				while (!www.isDone)
					yield return null;
				
				if(string.IsNullOrEmpty(www.error))
				{
					SendInvitePacket(m_InviteUUID);
				}else{
					int errorCode = OnError(www.text);
					FriendsInviteSendPopup.Instance.ErrorServerResponse("" + errorCode);
				}
				
				www.Dispose();
	}
}
