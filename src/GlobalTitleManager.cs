/*
 * Runs the title scene's startup as a chain of callbacks: SDK init, notice check, native
 * permission check, asset bundle and static data loading, GDPR consent, then guest or Facebook
 * login. After login it requests user, area and quest data through VirtualServer, skipping area
 * and quest requests whose local hash already matches, and then shows a touch screen. m_Loading is
 * shared across the steps and retitled by several of them. m_TouchScreen gates Update until the
 * player taps. A tap sends a login analytics event, optionally posts the GDPR agreement, and moves
 * to the intro scene for new players or to the current world for others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class GlobalTitleManager : MonoBehaviour
{
	static GlobalTitleManager _Instance = null;
	/// <summary>
	/// Resolves the instance lazily: first a scene search, then a new GameObject named after the
	/// class with the component added. OnDestroy clears the cache so the next access searches
	/// again.
	/// </summary>
	public static GlobalTitleManager Instance
	{
		get
		{
			if(!_Instance)
			{
				_Instance = FindObjectOfType(typeof(GlobalTitleManager)) as GlobalTitleManager;
				
				if (!_Instance)
				{
					GameObject container = new GameObject();
					container.name = "GlobalTitleManager";
					_Instance = container.AddComponent(typeof(GlobalTitleManager)) as GlobalTitleManager;
				}
			}
			return _Instance;
		}
	}
	void OnDestroy()
	{
		_Instance = null;
	}
	StaticData m_StaticData = null;
	
	/// <summary>
	/// True only from CreateTouchScreen until the first tap handled in Update, which resets it so
	/// one tap triggers one scene change.
	/// </summary>
	bool m_TouchScreen;
	/// <summary>
	/// Loading UI shared by the load steps. CreateLoading replaces it and DeleteLoading releases
	/// it. SendUserInfoPacket and SendAreaInfoPacket set its title, so they expect it to exist.
	/// </summary>
	Loading m_Loading;
	

	void Awake ()
	{
	}
	
	void Start ()
	{
		Extern.UIRootChange_WebGl();

		// 타이틀 로고 생성 (언어별)
		if (UtilityEx.GetCurLanguageEx() == SystemLanguageEx.Japanese)
		{
			// Japanese gets its own logo prefab; every other language falls to the English one.
			Instantiate(Resources.Load("Prefabs/Logo/Title_jp"));
		}
		else
		{
			Instantiate(Resources.Load("Prefabs/Logo/Title_eng"));
		}

		GameObject go = Resources.Load("Prefabs/Title/TitleAni") as GameObject;
		Instantiate(go);
		
		Sound.Play(SND.TITLE_SND, true, false);
		
		// The remaining startup runs from callbacks: Facebook init leads to the notice check,
		// which leads to the permission check, and each step's completion starts the next.
		Extern.InitVariable();
		
		// 페이스북 초기화 후, 공지 및 퍼미션 체크를 진행한다.
		FacebookSDKManager.Instance.Init(SuccessFacebookInit);
	}

	void Update()
	{
		// 화면 터치를 기다리는 상태상에서만 처리.
		if(!m_TouchScreen)
		{
			return;
		}
		
		// 화면을 터치하면 다음 씬으로 이동.
		if(Input.GetMouseButtonDown(0))
		{
			Dictionary<string, object> colPara = new Dictionary<string, object>();
			colPara.Clear();
			// The event payload carries a fixed log number plus the version string.
			colPara.Add("LogNo", "10101");
			colPara.Add("VER", GameSetting.GetVersionFromString());
			KochavaManager.Instance.SendEvent("Login", colPara);
			GameSetting setting = GameSetting.Instance;
			
			// There are four outcomes. A new player goes to FIRST_INTRO and an existing one to
			// GoWorld. When Config flags a pending GDPR agreement, the coroutine posts it first
			// and then makes the same move. The flag is cleared so the agreement is posted once.
			if(setting.IsNew == true)
			{
				// 처음 플레이 하는 사람은 게임방법 설명 씬으로.
				if(Config.Instance.m_bSendAgreeGDPR)
				{
					StartCoroutine(SendGDPR_Agree(false));

					Config.Instance.m_bSendAgreeGDPR = false;
				}	
				else
				{
					Extern.GoScene(SCENE.FIRST_INTRO, SCENE.TITLE);
				}
			}
			else
			{
				if(Config.Instance.m_bSendAgreeGDPR)
				{
					StartCoroutine(SendGDPR_Agree(true));

					Config.Instance.m_bSendAgreeGDPR = false;
				}		
				else
				{
					GoWorld();
				}
			}
			
			// Cleared after any handled tap, so further clicks are ignored even while the GDPR
			// coroutine is still posting.
			m_TouchScreen = false;
		}
	}
	
	//페이스북 초기화가 끝나면 공지를 확인한다.
	void SuccessFacebookInit(bool str)
	{	NoticeManager.Instance.Init(DoneCheckNotice);		}
	void DoneCheckNotice()
	{	CheckPermission();	}

	// 퍼미션 체크
	public void CheckPermission()
	{
		// When GetActivity returns null nothing happens here, so the rest of the startup chain is
		// not entered from this path.
		if(Network.Instance.GetActivity() != null)
		{
			// True means every permission is already granted and loading continues; false shows
			// the explanation popup.
			bool bAllPermission = Network.Instance.GetActivity().CallStatic<bool>("CheckPermission");
			if(bAllPermission)
			{	CompleteCheckPermission();		}
			else
			{	ShowPermissionExplain();		}
		}
	}
		
	public void ShowPermissionExplain()
	{
		PermissionPopup.Instance.Init(ShowPermissionExplainCallback);
		
	}
	void ShowPermissionExplainCallback()
	{
		// On the first explanation the permission is requested after 0.1 s through Invoke, which
		// finds the method by its string name. ShowPermission is saved so later calls take the
		// other branch.
		if(GameSetting.Instance.ShowPermission == false)
		{
			this.Invoke("RequestPermission", 0.1f);
			GameSetting.Instance.ShowPermission = true;
			GameSetting.Instance.SaveSetting();
		}
		else
		{
			// 이전 퍼미션 상태를 체크한다.
			string permissionStr = Network.Instance.GetActivity().CallStatic<string>("CheckPermissionPrvious");
			// The native side returns a JSON object of per-permission flags. bNew stays true only
			// when there are no keys or every value is false; any true value means the player was
			// asked before, so the request is simply repeated.
			JSONNode json = JSONNode.Parse(permissionStr);
			
			bool bNew = true;
			foreach(string Key in json.Keys)
			{
				if(json[Key].AsBool == true)
				{
					bNew = false;
					break;
				}
			}
			
			// 처음 안내 창을 본적이 없으므로. 한번 보여준다.
			if(bNew)
			{	PermissionDetailPopup.Instance.Init(DonePermissionDetailPopup);		}
			else
			{
				// 상세 정보를 본적이 있다면 다시 퍼미션을 요청한다.
				this.Invoke("RequestPermission", 0.1f);
			}
			
		}
	}
	
	// 퍼미션 요청
	void RequestPermission()
	{
		if(Network.Instance.GetActivity() != null)
		{
			Network.Instance.GetActivity().CallStatic("RequestPermission");
		}
	}
	
	/// <summary>
	/// Rechecks the whole permission state, so a grant leads on to CompleteCheckPermission and a
	/// refusal shows the explanation again.
	/// </summary>
	void ResponsePermission(string str)
	{
		// 권한 재확인
		CheckPermission();
	}
	void DonePermissionDetailPopup()
	{
		if(Network.Instance.GetActivity() != null)
		{
			Network.Instance.GetActivity().CallStatic("GoInfo");
		}
		
		// After opening the native info screen the scene switches to LOGO instead of continuing
		// the title chain.
		Extern.GoScene(SCENE.LOGO, SCENE.NONE);
	}
	public void CompleteCheckPermission()
	{
		// 에셋번들 로드.. 
		LoadStaticData();
	}
	
	void LoadStaticData()
	{	LoadMyAssetBundle.Instance.Init(DoneInitMyAssetBundle);					}
	void DoneInitMyAssetBundle()
	{
		GameObject staticGo = new GameObject("StaticData");
		m_StaticData = staticGo.AddComponent<StaticData>();
		
		// The static file download runs asynchronously with SuccessStaticData as its continuation.
		// The account lookup below runs right away without waiting for it.
		m_StaticData.LoadStaticFileFromCdn(SuccessStaticData);
		
		if(Network.Instance.GetActivity() != null)
		{
			GameSetting.Instance.GoogleAccount = Network.Instance.GetActivity().CallStatic<string>("GetGoogleAccount");
		}
	}
	void SuccessStaticData()
	{
    	CreateLoading(false);
		m_Loading.SetTitle("Data Loading...");
		
		// The loading UI is created without tips. Once the stagedata bundle loads,
		// LoadDoneStageData releases it with touch false, so no touch screen appears yet, and
		// starts JSON parsing.
		LoadMyAssetBundle.Instance.Load("stagedata", LoadDoneStageData, false);
	}
	
	//스테이지 데이터 로드.
	void LoadDoneStageData()
	{	DeleteLoading(false);	JsonParse.Instance.InitJsonParse();		}
	
	public void DoneLoadStaticFile()
	{	
		// GDPR 국가 등록 및 최초 로딩 로직 호출
		CMPGDPRUtils.Initialize();

		// 기존에 동의한 상태였으나, 개인정보처리방침 갱신 여부에 따라 최초 동의과정을 재수행해야하는 경우를 처리.
		if(CMPGDPRUtils.Instance.checkIsGDPREnforcedCountry())
		{
			// In a GDPR country with policy updates not yet agreed, the stored agreement version
			// is cleared so CheckGDPRAgree fails below. Otherwise the current policy version and
			// today's date are recorded as agreed.
			if(!CMPGDPRUtils.Instance.checkIfGDPRAgreedPolicyUpdates())
			{
				Config.Instance.AGREE_GDPR_VER = string.Empty;
			}
			else
			{
				Config.Instance.AGREE_GDPR_VER = JsonParse.Instance.GetPrivacyPolicyVersion();
				Config.Instance.AGREE_TIME_FOR_GDPR = System.DateTime.Now.ToString("yyyy-MM-dd");
			}
		}

		// 약관 동의 실행 확인
		if(Config.Instance.CheckGDPRAgree())
		{
			StartGlobalTermsManager();
		}
		else
		{
			PopupUIManager.Instance.Clear();

			// 리뷰어인 경우 GDPR 확인 과정을 생략함.
			if(GameSetting.Instance.Review)
			{
				StartGlobalTermsManager();
			}
			else
			{
				// 국가 선정에 GDPR 대상국가인경우 GDPR 약관 표시
				if(CMPGDPRUtils.Instance.checkIsGDPREnforcedCountry())
				{
					// 약관 정책이 변경되지 않은 상태라면 별도 확인 과정을 수행하지 않고 GlobalTermsManager로 진입.
					if(!CMPGDPRUtils.Instance.checkIfGDPRAgreedPolicyUpdates())
					{
						CMPGDPRUtils.Instance.showGDPRDialog("CMPGDPRUtils");
					}		
					else
					{
						StartGlobalTermsManager();
					}
				}
				// GDPR 대상국가가 아닌경우
				else
				{
					StartGlobalTermsManager();
				}
			}
		}
	}
	
	public void StartGlobalTermsManager()
	{
		// Stages are loaded and settings initialized before the terms page appears. FacebookLogin
		// then decides between auto login and showing the terms and login buttons.
		JsonParse.Instance.LoadStages();

		GameSetting.Instance.Init(SCENE.TITLE);					// 게임세팅 초기화
		GlobalTermsManager.Instance.Init();						// 약관페이지 온
		
		FacebookLogin();										// 페이스북 로그인
	}

	// 인터페이스 에셋 번들 로드.
	public void LoadAssetBundle()
	{
		LoadMyAssetBundle.Instance.Load("interface", LoadDoneInterface, true);
	}
	void LoadDoneInterface()
	{
		// This loading UI shows tips and stays until SendQuestPacket or RecvQuestPacket releases
		// it. Guests go straight to the user info request; others join through Facebook first.
		CreateLoading(true);

		if(GameSetting.Instance.GuestLogin)
		{
			SendUserInfoPacket();
		}
		else
		{
			FacebookJoin();
		}
	}

	void GetCountryCode()
	{
		string code = string.Empty;

		if(Network.Instance.GetActivity() != null)
		{
			code = Network.Instance.GetActivity().CallStatic<string>("GetCountryCode");
			
			// A null or empty native result leaves Extern.m_CountryCode at its previous value;
			// GetCountryCodeCallback applies the same rule.
			if(code != null && code.Length > 0)
			{
				Extern.m_CountryCode = code;
			}
		}		
	}
	
	public void GetCountryCodeCallback(string code)
	{
		if(code != null && code.Length > 0)
		{
			Extern.m_CountryCode = code;
		}
	}

	public void PushNotificationCallback(string token)
	{
		GameSetting.Instance.SetToken(token);
	}

	public void ClickGuestLoginButton()
	{
		if(GlobalTermsManager.IsCreatedInstance())
		{
			GlobalTermsManager.Instance.ShowTerms(false);
		}

		// 1단계(초보자 튜토리얼) 부터 시작함.
		GameSetting.Instance.SetCurWorld(WORLD.FIRST_WORLD);
		
		// Guests always restart at the first world. The popup opens in LOGIN mode when the email
		// mismatch flag is set, otherwise in SIGN_UP mode.
		if(GameSetting.Instance.MissMatchEmail)
		{
			GuestSignUpPopup.GetClass().SetPopupType(GuestSignUpPopup.E_GUEST_POPUP_TYPE.LOGIN);
		}
		else
		{
			GuestSignUpPopup.GetClass().SetPopupType(GuestSignUpPopup.E_GUEST_POPUP_TYPE.SIGN_UP);
		}
	}

	void GoGuestLogin() // 처음에는 guest의 Email, Password가 정해지지 않았으므로 게스트 정보를 생성
	{
		GetCountryCode();

		SetPushInfo();
		GameSetting.Instance.Init(SCENE.TITLE);					// 게임세팅 초기화
		GameSetting.Instance.ClearUserID();

		// A new GUID is made only when switching from a non-guest login, so a returning guest
		// keeps the existing one. The user ID is cleared either way.
		if(GameSetting.Instance.GuestLogin == false)
		{
			Config.Instance.NewMakeGUID();
		}
		
		GameSetting.Instance.GuestLogin = true;
		GameSetting.Instance.SaveSetting();
		
		if(GlobalTermsManager.IsCreatedInstance())
		{
			GlobalTermsManager.Instance.ShowTerms(false);
		}
		
		// The guest flag is saved before the bundle load, because LoadDoneInterface reads it to
		// choose SendUserInfoPacket.
		LoadAssetBundle();	// 인터페이스 번들 로드 후, UserInfo로
	}
	

	void SetPushInfo()
	{		
		Extern.InitPushNotification();
	}
	
	void DelaySetPushInfo()
	{
		Extern.InitPushNotification();
	}

	public void ClickFacebookLoginButton()
	{
		// 페이스북 로그인
		GameSetting.Instance.Init(SCENE.TITLE);		// 게임세팅 초기화
		if(GlobalTermsManager.IsCreatedInstance())
		{
			GlobalTermsManager.Instance.ShowTerms(false);
		}
		
		// 페이스북 로그인 성공 후 처리
		LoginWithFaceBook();
		
		// 인터페이스 에셋 번들 로드
		LoadAssetBundle();
	}

	//--------------------------------------------------
	// 페이스북 가입 - 나중에 한다 선택 시
	//--------------------------------------------------
	public void FacebookDonotJoin()
	{
		SendUserInfoPacket();
	}

	void FacebookLogin()
	{
		// 페이스북 로그인 상태라면
		if(FacebookSDKManager.Instance.Login)
		{
			// 페이스북 로그인 성공 후 처리
			LoginWithFaceBook();
			
			// 인터페이스 에셋 번들 로드
			LoadAssetBundle();
		}
		else
		{
			ShowFacebookButton();
		}
	}
	
	public void FacebookJoin()
	{
		FacebookSDKManager.Instance.Join(FacebookLoginCallback);
	}
	
	void LoginWithFaceBook()
	{
		GetCountryCode();
		SetPushInfo();
		
		Config.Instance.PLATFORM_ID = FacebookSDKManager.Instance.FacebookID;

		GameSetting.Instance.SetPlatformID(FacebookSDKManager.Instance.FacebookID);
		GameSetting.Instance.Email = string.Empty;
		GameSetting.Instance.GuestLogin = false;
		GameSetting.Instance.SaveSetting();
	}
	
	void FacebookLoginCallback(bool isLogin)
	{
		// 로긴되고
		if(isLogin)
		{
			// On success the network loading indicator is removed and profile info is requested.
			// Its callback sends the user info packet whatever isAutoLogin is.
			Network.Instance.DeleteLoading();
			
			// 내 정보를 요청한다.
			FacebookSDKManager.Instance.RequestMyInfo(RequestMyInfoCallback);
		}
		else
		{
			ShowFacebookButton();
		}
	} 

	void RequestMyInfoCallback(bool isAutoLogin)
	{
		SendUserInfoPacket();
	}
	

	public void ShowFacebookButton()
	{
		//로그아웃을 한 상태이거나 email이 없을 때 (처음 로그인) 
		if(GameSetting.Instance.Email.Equals(string.Empty) || GameSetting.Instance.LogOut)
		{
			GameSetting.Instance.LogOut = false;
			
			// 첫 실행시 약관 보여줌
			GameSetting.Instance.TermsLogin = true;
			DeleteLoading(false);
			
			if(GlobalTermsManager.IsCreatedInstance() == false)
			{
				GlobalTermsManager.Instance.Init();
			}
			GlobalTermsManager.Instance.ShowTerms(true);
		}
		// 이메일 미스 매치: 게스트와 다른 이메일로 로그인 시.
		else if(GameSetting.Instance.MissMatchEmail)
		{
			GameSetting.Instance.TermsLogin = true;
			DeleteLoading(false);

			if(GlobalTermsManager.IsCreatedInstance() == false)
			{
				GlobalTermsManager.Instance.Init();
			}
			
			GlobalTermsManager.Instance.ShowTerms(true);
		}
		else
		{
			GetCountryCode();
			
			SetPushInfo();
			Config.Instance.PLATFORM_ID = FacebookSDKManager.Instance.FacebookID;
			GameSetting.Instance.GuestLogin = true;
			GameSetting.Instance.SaveSetting();
			
			LoadAssetBundle();
		}
	}
	
	public void UpdateFileLoadPercent(int percent)
	{
		// For example, 45 gives the text "45%" and a progress of 0.45. The call is ignored when no
		// loading UI exists.
		if (m_Loading != null)
			m_Loading.UpdateState(percent + "%", percent / 100.0f);
	}
	
	void QuitApp()
	{
		Application.Quit();
	}

	void SendUserInfoPacket()
	{
		// Needs m_Loading to exist. Each request is a Request component on a new GameObject
		// carrying the session key and command. VirtualServer sends it and calls DoneFun with the
		// response and error.
		InGameEvent.Instance.Clear();
		
		m_Loading.SetTitle(Extern.GetMsg("GET_USER_INFO"));

		ModelManager modelMgr = ModelManager.Instance;
		
		GameObject reqObject = new GameObject("Request");
		Request request = reqObject.AddComponent<Request>();
		request.JsonInsertString(modelMgr.GetSessionKey(), "session_key");
		request.DoneFun = RecvUserInfoPacket;
		
		request.m_nCmd = Cmds.USER_INFO;

		VirtualServer.Instance.PushPacket(request);
	}
	
	void RecvUserInfoPacket(JSONNode response, Errors error)
	{
		// Any error ends the chain here, so no further requests go out and no touch screen
		// appears.
		if(error != Errors.OK)
			return;
		
		if(FacebookSDKManager.Instance.Login)
		{
			//최초의 정보 셋팅. 아이디, 이름, 성별
			FacebookSDKManager.Instance.SetFriendFromMyInfo();
			
			FacebookSDKManager.Instance.RequestMyFriendsList("?fields=id,name,picture");
		}
		
		// Server hashes are stored before the area step so CompareHash checks the local data
		// against them.
		LocalData.Instance.SetServerHashs(response["hash"]);
		SendAreaInfoPacket();
	}

	void ReLoadTitle()
	{	Extern.GoTitleScene();		}
	
	// Send AreaInfo Packet
	void SendAreaInfoPacket()
	{
		// A matching hash skips the request. The quest step follows the same rule and then calls
		// DeleteLoading(true), which ends the chain with the touch screen.
		if(!LocalData.Instance.CompareHash(HashItems.AREAS))
		{
			m_Loading.SetTitle(Extern.GetMsg("GET_AREA_INFO"));
			
			GameObject reqObject = new GameObject("Request");
			Request request = reqObject.AddComponent<Request>();
			request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			request.DoneFun = RecvAreaInfoPacket;
			
			request.m_nCmd = Cmds.AREA_INFO;
			
			VirtualServer.Instance.PushPacket(request);
		}
		else
		{
			SendQuestPacket();
		}
	}
	
	void RecvAreaInfoPacket(JSONNode response, Errors error)
	{
		if(error != Errors.OK)
			return;
		
		SendQuestPacket();
	}

	void SendQuestPacket()
	{
		if(!LocalData.Instance.CompareHash(HashItems.QUEST))
		{
			GameObject reqObject = new GameObject("Request");
			Request request = reqObject.AddComponent<Request>();
			request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			request.DoneFun = RecvQuestPacket;
			
			request.m_nCmd = Cmds.QUEST;
			
			VirtualServer.Instance.PushPacket(request);
		}
		else
		{
			DeleteLoading(true);
		}
	}
	
	void RecvQuestPacket(JSONNode response, Errors error)
	{
		if(error != Errors.OK)
			return;
		
		DeleteLoading(true);
	}
	
	void CreateLoading(bool show_tip)
	{
		// Any previous loading UI is released first, so only one exists at a time. The prefab gets
		// a fresh Loading component.
		if(m_Loading)
		{	m_Loading.Release();	}

		GameObject go = Instantiate(Resources.Load("Over100/UI/LoadingUI")) as GameObject;
		m_Loading = go.AddComponent<Loading>();
		m_Loading.Init("", show_tip);
	}
	
	void DeleteLoading(bool touch = true)
	{
		if(m_Loading)
		{	m_Loading.Release();	}
		
		// With touch false only the UI is released. With touch true a Facebook-logged-in player
		// logs in to Google Play first, with CreateTouchScreen as its callback; others see the
		// touch screen at once.
		if(touch)
		{
			if(FacebookSDKManager.Instance.Login == true)
			{
				// 구글에 자동 로그인하고 터치스크린을 띄웁니다
				GooglePlayManager.Instance.Init();
				GooglePlayManager.Instance.Login(CreateTouchScreen);
			}
			else
				CreateTouchScreen(true);
		}
	}
	
	void CreateTouchScreen( bool result )
	{
		// Both results enable tap handling and show the same touch screen. localScale is reset
		// because assigning transform.parent keeps the world scale.
		if( result == true)
		{
			GameSetting.Instance.ReleaseCheck(true);
			
			m_TouchScreen = true;

			GameObject go = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
			GameObject root = GameObject.Find("UI Root");
			go.transform.parent = root.transform;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			
			UILabel label = go.GetComponentInChildren<UILabel>();
			label.trueTypeFont = Config.Instance.FONT;
			label.text = Extern.GetMsg("TOUCH_SCREEN");
		}
		else
		{
			GameSetting.Instance.ReleaseCheck(true);
			
			m_TouchScreen = true;

			GameObject go = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
			GameObject root = GameObject.Find("UI Root");
			go.transform.parent = root.transform;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			
			UILabel label = go.GetComponentInChildren<UILabel>();
			label.trueTypeFont = Config.Instance.FONT;
			label.text = Extern.GetMsg("TOUCH_SCREEN");
		}
	}
	
	System.Collections.IEnumerator SendGDPR_Agree(bool bGoWorld)
	{
		Network.Instance.Loading();
		
		Dictionary<string, string> header = new Dictionary<string, string>();
		// Posts the agreement form with an explicit urlencoded content type, then polls once per
		// frame until the request finishes. The response is not examined, so the scene change
		// below happens whether or not the post succeeded.
		header.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");
		
		WWWForm form = new WWWForm();
		string url = Network.Instance.GetNoticeUrl() + "accountv2/privacy_policy/agree";
		
		form.AddField("user_id", ModelManager.Instance.GetUserData().UserID);
		form.AddField("appversion", GameSetting.GetVersion().ToString());
		form.AddField("policyversion", JsonParse.Instance.GetPrivacyPolicyVersion());
		form.AddField("country_code", Extern.m_CountryCode);
		
		WWW www = new WWW(url, form.data, header);
		
		yield return null;
		while(!www.isDone)
		{
			yield return null;
		}
		
		Network.Instance.DeleteLoading();

		www.Dispose();

		if(bGoWorld)
		{
			GoWorld();
		}
		else
		{
			Extern.GoScene(SCENE.FIRST_INTRO, SCENE.TITLE);
		}
	}
	
	void GoWorld()
	{
		// The ads manager is created only on iPhone, Android or in the editor. A CurWorld that is
		// neither of the two values checked below leaves the scene unchanged.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.isEditor)
		{	UnityAdsManager.CreateClass();			}

		if( GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD )
		{
			Extern.GoScene(SCENE.FIRST_WORLD, SCENE.TITLE);		// 월드 씬 으로 이동
		}
		else if( GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD )
		{
			Extern.GoScene(SCENE.SECOND_WORLD, SCENE.TITLE);	// 월드 씬 으로 이동
		}
	}
}
