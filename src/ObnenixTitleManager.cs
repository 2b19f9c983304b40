/*
 * Each stage of the title flow starts the next one from a callback. Control passes from Start to
 * the notice check, then the permission check, then SDK login or the guest confirmation, then
 * LoadStaticData. Data loading runs the asset bundle setup, CDN static data, the stage and
 * interface bundles, then the user, area and quest packets, then DeleteLoading, an optional Google
 * Play login and finally the touch screen. Area and quest requests are skipped when LocalData's
 * stored hash already matches the hash from the user info reply. m_Loading holds the single
 * loading UI, and m_TouchScreen stays false until the touch screen exists, so Update ignores taps
 * before then.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Drives the title scene: notice check, permission check, guest or Obnenix login with terms, then
/// asset bundle, static data, stage data, interface bundle and server packets, and finally a touch
/// screen that opens the next scene.
/// </summary>
public class ObnenixTitleManager : MonoBehaviour
{
    private StaticData m_StaticData;
    /// <summary>
    /// Gate for Update; it is set only in CreateTouchScreen and never cleared in this class.
    /// </summary>
    private bool m_TouchScreen = false;
    /// <summary>
    /// Current loading UI. CreateLoading releases any previous one before replacing it, and
    /// DeleteLoading releases it.
    /// </summary>
    private Loading m_Loading;

    private static ObnenixTitleManager _Instance = null;
    public static ObnenixTitleManager Instance
    {
        get
        {
            if( !_Instance )
            {
                _Instance = FindObjectOfType( typeof( ObnenixTitleManager ) ) as ObnenixTitleManager;

                if( !_Instance )
                {
                    var obj = new GameObject();
                    obj.name = "ObnenixTitleManager";

                    _Instance = obj.AddComponent( typeof( ObnenixTitleManager ) ) as ObnenixTitleManager;
                }
            }

            return _Instance;
        }
    }

    private void OnDestroy()
    {
        // Drops the static reference when this component is destroyed, so the getter searches
        // again on its next use.
        _Instance = null;
    }

    private void Start()
    {
		Extern.UIRootChange_WebGl();

        GameObject prefab = Resources.Load("Prefabs/Logo/Title_obnenix") as GameObject;
        Instantiate(prefab); 
        prefab = Resources.Load("Prefabs/Title/ObnenixTitleAni") as GameObject;
        GameObject anim_obj = Instantiate(prefab) as GameObject;
        Sound.Play(SND.TITLE_SND, true, false);

        // The login flow waits for NoticeManager to call DoneCheckNotice, which starts the
        // permission check.
        NoticeManager.Instance.Init(DoneCheckNotice);
        FacebookSDKManager.Instance.Init();
    }

    private void DoneCheckNotice()
    {
        CheckPermission();
    }

    private void Update() 
    {
        if (!m_TouchScreen)
            return;
        // A press of the primary mouse button counts as the tap; Unity also raises this for
        // touches by default. The tap sends the login event and then leaves the scene.
        if (Input.GetMouseButtonDown(0))
        {
            {//코챠바지표 로그인
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Clear();
                dic.Add("LogNo", "10101");
                dic.Add("VER", GameSetting.GetVersionFromString());

                KochavaManager.Instance.SendEvent("Login", dic);
            }

            // New players go to the first intro and others go to the scene of their current world.
            // Any other world value leaves the player on this screen.
            if (GameSetting.Instance.IsNew)
                Extern.GoScene(SCENE.FIRST_INTRO, SCENE.TITLE);
            else
            {
                if (WORLD.FIRST_WORLD == GameSetting.Instance.CurWorld)
                    Extern.GoScene(SCENE.FIRST_WORLD, SCENE.TITLE);
                else if (WORLD.SECOND_WORLD == GameSetting.Instance.CurWorld)
                    Extern.GoScene(SCENE.SECOND_WORLD, SCENE.TITLE);
            }
        }
    }

    private void GetCountryCode()
    {
        string code = string.Empty;
        // Without the activity object the country code is left as it was. A null or empty result
        // from the native call is also ignored.
        if (Network.Instance.GetActivity() != null)
        {
            code = Network.Instance.GetActivity().CallStatic<string>("GetCountryCode");
            if (code == null || code.Length <= 0)
                return;

            Extern.m_CountryCode = code;
        }
    }

    public void GetCountryCodeCallback(string code)
    {
        // A null or empty code keeps the previous Extern.m_CountryCode.
        if (code == null || code.Length <= 0)
            return;

        Extern.m_CountryCode = code;
    }

    public void PushNotificationCallback(string token)
    {
        GameSetting.Instance.SetToken(token);
    }

    public void ClickGuestLoginButton()
    {
        // 게스트이니..
        GameSetting.Instance.SetCurWorld(WORLD.FIRST_WORLD);
        // The guest path continues only if the player confirms this box, through GoGuestLogin.
        GameExtern.ConfirmBox(
            string.Format("게스트 플레이 하시면 게임 삭제나 디바이스 변경, 탈퇴 시 모든 플레이 데이터가 삭제될 수 있습니다.(카카오 계정 연동 시 기존 연동된 데이터가 존재하면 게스트 계정 데이터는 삭제됩니다.)")
            , GoGuestLogin);
    }

    private void GoGuestLogin()
    {
        GetCountryCode();
        Extern.InitPushNotification();
        Extern.InitVariable();

        GameSetting.Instance.Init(SCENE.TITLE);

        GameSetting.Instance.ClearUserID(); // 유저 아이디를 초기화 시켜준다.
        // A new GUID is made only when switching into guest mode, so a player who is already a
        // guest keeps the same GUID.
        if (GameSetting.Instance.GuestLogin == false)
            Config.Instance.NewMakeGUID();
        GameSetting.Instance.GuestLogin = true;
        GameSetting.Instance.SaveSetting();
        // Terms are hidden here because this path goes straight on to data loading.
        ObnenixTermsManager.Instance.ShowTerms(false);
        this.LoadStaticData();
    }

    public void ClickObnenixLoginButton()
    {

        GameSetting.Instance.Init(SCENE.TITLE);
        GameSetting.Instance.SaveSetting();
        ObnenixTermsManager.Instance.ShowTerms(false);

        // The rest of the Obnenix flow continues in ObnenixCallBack; settings are saved first so they
        // survive a failed login.
        ObnenixSDKManager.Instance.ObnenixLogin(ObnenixCallBack);

        // 카카오 로그인 시도 맥스 로그
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Clear();
        dic.Add("Log", "obnenix_connect_try");
        KochavaManager.Instance.SendRetention("firstTimeExperience", dic);
        KochavaManager.Instance.SendRetention("retention", dic);
    }

    /// <summary>
    /// This handler is also passed to the SDK Init in CompleteCheckPermission, so it runs for that
    /// login attempt as well as for the button.
    /// </summary>
    private void ObnenixCallBack(bool success)
    {
        Network.Instance.DeleteLoading();
        
        GetCountryCode();
        Extern.InitPushNotification();
        Extern.InitVariable();

        // The Obnenix ID is stored even on failure, which ShowObnenixButton later compares against to
        // detect an account switch.
        Config.Instance.PLATFORM_ID = ObnenixSDKManager.Instance.ObnenixID;
        GameSetting.Instance.SetPlatformID(ObnenixSDKManager.Instance.ObnenixID);
        if(success)
        {
            GameSetting.Instance.GuestLogin = false;
            GameSetting.Instance.SaveSetting();

            this.LoadStaticData();

            // 카카오 로그인 시도 맥스 로그
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Clear();
            dic.Add("Log", "obnenix_connect_success");
            KochavaManager.Instance.SendRetention("firstTimeExperience", dic);
            KochavaManager.Instance.SendRetention("retention", dic);
        }
        else    // 약관 보여줌.
        {
            // Terms appear only when both terms and privacy are unchecked. For example, CheckTerms
            // true with CheckPrivacy false skips the terms screen and goes straight to
            // LoadStaticData.
            if (!GameSetting.Instance.CheckTerms && !GameSetting.Instance.CheckPrivacy)
            {
                GameSetting.Instance.TermsLogin = true;
                ObnenixTermsManager.Instance.ShowTerms(true);
            }
            else
            {
                this.LoadStaticData();
            }
        }
    }

    public void ShowObnenixButton(string str)
    {
        // 스크립트가 미리 초기화 하기 때문에 어쩔 수 없다.
        // 시트원 플랫폼이 바뀌었을 경우 확인.
        if (GameSetting.Instance.PlatformID.Equals(string.Empty) == false 
            && GameSetting.Instance.PlatformID.Equals(ObnenixSDKManager.Instance.ObnenixID) == false)
        {
            GameSetting.Instance.Clear();
            Extern.GoTitleScene();
            return;
        }

        Network.Instance.DeleteLoading();

        // 약관동의 체크..
        if (!GameSetting.Instance.CheckTerms && !GameSetting.Instance.CheckPrivacy)
        {
            GameSetting.Instance.TermsLogin = true;
            ObnenixTermsManager.Instance.ShowTerms(true);
        }
        else
        {
            GetCountryCode();
            Extern.InitPushNotification();
            Extern.InitVariable();

            Config.Instance.PLATFORM_ID = ObnenixSDKManager.Instance.ObnenixID;
            // This path marks the session as guest, while the successful ObnenixCallBack path sets
            // GuestLogin to false.
            GameSetting.Instance.GuestLogin = true;
            GameSetting.Instance.SaveSetting();

            this.LoadStaticData();
        }
    }

    private void LoadStaticData()
    {
        // Asset bundle setup comes first; DoneInitMyAssetBundle continues the chain.
        LoadMyAssetBundle.Instance.Init(DoneInitMyAssetBundle);
    }

    private void DoneInitMyAssetBundle()
    {
        // Terms may still be open after a Obnenix callback, so they are hidden again before data
        // loading shows its UI.
        ObnenixTermsManager.Instance.ShowTerms(false);

        GameObject obj = new GameObject("StaticData");
        m_StaticData = obj.AddComponent<StaticData>();
        // SuccessStaticData runs when the CDN request finishes. The Google account and ADID reads
        // below happen right after the request starts and do not wait for it.
        m_StaticData.LoadStaticFileFromCdn(SuccessStaticData);

        if (Network.Instance.GetActivity() != null)
        {
            GameSetting.Instance.GoogleAccount = Network.Instance.GetActivity().CallStatic<string>("GetGoogleAccount");
            GameSetting.Instance.ADID = Network.Instance.GetActivity().CallStatic<string>("GetGoogleADID");
        }
    }

    /// <summary>
    /// Overwrites the ADID read in DoneInitMyAssetBundle with the value received here.
    /// </summary>
    public void GetADIDCallback(string adid)
    {
        GameSetting.Instance.ADID = adid;
    }

    private void SuccessStaticData()
    {
        // The show_tip argument is false here and true for the server packet stage in
        // LoadDoneInterface.
        CreateLoading(false);
        m_Loading.SetTitle("Data Loading...");

        // The next step, DoneLoadStaticFile, is public and not called from this class, so the
        // chain waits for an outside call.
        JsonParse.Instance.InitJsonParse();
    }

    public void DoneLoadStaticFile()
    {
        // Passing false closes the loading UI without starting the touch screen step.
        DeleteLoading(false);
        // LoadStages runs only after the stagedata bundle loads, and the interface bundle is
        // requested only after that.
        LoadMyAssetBundle.Instance.Load("stagedata", LoadDoneStageData, true);
    }

    private void LoadDoneStageData()
    {
        JsonParse.Instance.LoadStages();
        LoadMyAssetBundle.Instance.Load("interface", LoadDoneInterface, true);
    }

    private void LoadDoneInterface()
    {

        CreateLoading(true);

        // Starts the packet sequence of user info, then area info, then quests. Each one is sent
        // only after the previous reply returned OK or its hash check skipped it.
        SendUserInfoPacket();


        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Clear();
        dic.Add("Log", "contents_loading");

        KochavaManager.Instance.SendRetention("firstTimeExperience", dic);
        KochavaManager.Instance.SendRetention("retention", dic);
    }

    public void UpdateFileLoadPercent(int percent)
    {
        // Example: percent 45 shows "45%" with a fill of 0.45. Calls made before any loading UI
        // exists are ignored.
        if (m_Loading != null)
            m_Loading.UpdateState(percent+"%", percent / 100.0f);
    }

    private void QuitApp()
    {
        Application.Quit();
    }

    public void SendUserInfoPacket()
    {
        InGameEvent.Instance.Clear();
        m_Loading.SetTitle(Extern.GetMsg("GET_USER_INFO"));

        ModelManager modelManager = ModelManager.Instance;
        Request req = (new GameObject("Request")).AddComponent<Request>();
        req.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        req.DoneFun = RecvUserInfoPacket;

        req.m_nCmd = Cmds.USER_INFO;
        // The request goes through VirtualServer, and its reply reaches RecvUserInfoPacket through
        // DoneFun.
        VirtualServer.Instance.PushPacket(req);
    }

    private void RecvUserInfoPacket(JSONNode response, Errors error)
    {
        // Any result other than OK stops the chain here, so no later packet is sent and the touch
        // screen does not appear.
        if (Errors.OK != error) return;

        // 게스트이면 안하고 카카오로 로그인한 사람만 친구목록을 보관함.
        if (ObnenixSDKManager.Instance.Login)
        {
            ObnenixSDKManager.Instance.SetFriendFromMyInfo();
            ObnenixSDKManager.Instance.RequestMyFriendsList();
        }

        // The hashes stored from this reply decide whether SendAreaInfoPacket and SendQuestPacket
        // request anything.
        LocalData.Instance.SetServerHashs(response["hash"]);
        
        SendAreaInfoPacket();
    }

	private void ReLoadTitle()
	{		
        Extern.GoTitleScene();
	}

    private void SendAreaInfoPacket()
    {
        // A matching hash means the local copy is current, so the area request is skipped and the
        // quest check runs next.
        if( !LocalData.Instance.CompareHash( HashItems.AREAS ) )
        {
            m_Loading.SetTitle(Extern.GetMsg("GET_AREA_INFO"));

            Request req = ( new GameObject( "Request" ) ).AddComponent< Request >();
            req.JsonInsertString( ModelManager.Instance.GetSessionKey(), "session_key" );
            req.DoneFun = RecvAreaInfoPacket;

            req.m_nCmd = Cmds.AREA_INFO;
            VirtualServer.Instance.PushPacket( req );
        }
        else
        {
            SendQuestPacket();
        }
    }

    private void RecvAreaInfoPacket( JSONNode response, Errors error )
    {
        if( Errors.OK != error ) return;

        SendQuestPacket();
    }

    private void SendQuestPacket()
    {
        // Both the request branch and the skip branch end in DeleteLoading(true), which moves on
        // to the touch screen.
        if( !LocalData.Instance.CompareHash( HashItems.QUEST ) )
        {
            Request req = ( new GameObject( "Request" ) ).AddComponent< Request >();
            req.JsonInsertString( ModelManager.Instance.GetSessionKey(), "session_key" );
            req.DoneFun = RecvQuestPacket;

            req.m_nCmd = Cmds.QUEST;
            VirtualServer.Instance.PushPacket( req );
        }
        else
        {
            DeleteLoading( true );            
        }
    }

    private void RecvQuestPacket( JSONNode response, Errors error )
    {
        if( Errors.OK != error ) return;

        DeleteLoading( true );
    }

    private void CreateLoading( bool show_tip )
    {
        // The old loading UI is released first so that only one exists at a time.
        if ( m_Loading )
            m_Loading.Release();        

        GameObject obj = Instantiate( Resources.Load( "Over100/UI/LoadingUI" ) ) as GameObject;
        m_Loading = obj.AddComponent< Loading >();
        m_Loading.Init(string.Empty, show_tip);
    }

    private void DeleteLoading(bool touch = true)
    {
        if ( m_Loading )
            m_Loading.Release();

        if (touch)
        {
            // Google Play login is attempted only for Obnenix users; guests go directly to the touch
            // screen.
            if (ObnenixSDKManager.Instance.Login == true)
            {
                GooglePlayManager.Instance.Init();
                GooglePlayManager.Instance.Login(CreateTouchScreen);
            }
            else
                CreateTouchScreen(true);
        }
    }

    private void CreateTouchScreen(bool result)
    {
        // Both results build the same touch screen prompt. Only a successful Google Play login
        // also sends the google_connect_success log.
        if(result)
        {
            GameSetting.Instance.ReleaseCheck(true);

            m_TouchScreen = true;
            GameObject obj = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
            GameObject uiroot = GameObject.Find("UI Root");
            // The prompt is placed under the object named UI Root, and its scale is reset to 1
            // after parenting.
            obj.transform.parent = uiroot.transform;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);

            UILabel label = obj.GetComponentInChildren<UILabel>();
            label.trueTypeFont = Config.Instance.FONT;
            label.text = Extern.GetMsg("TOUCH_SCREEN");

            {   //구글 로그인 성공시 맥스 로그
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Clear();
                dic.Add("Log", "google_connect_success");
                KochavaManager.Instance.SendRetention("firstTimeExperience", dic);
                KochavaManager.Instance.SendRetention("retention", dic);
            }
        }
        else
        {
            GameSetting.Instance.ReleaseCheck(true);

            m_TouchScreen = true;
            GameObject obj = Instantiate(Resources.Load("Over100/UI/TouchScreenUI")) as GameObject;
            GameObject uiroot = GameObject.Find("UI Root");
            obj.transform.parent = uiroot.transform;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);

            UILabel label = obj.GetComponentInChildren<UILabel>();
            label.trueTypeFont = Config.Instance.FONT;
            label.text = Extern.GetMsg("TOUCH_SCREEN");
        }
    }

    public void CheckPermission()
    {
        if (Network.Instance.GetActivity() != null)
        {
            // True means every permission is granted; otherwise the explanation popup runs first.
            // With no activity object neither path runs and the flow does not advance.
            bool Result = Network.Instance.GetActivity().CallStatic<bool>("CheckPermission");
            if (Result) // 퍼미션 다 허용함~
            {
                CompleteCheckPermission();
            }
            else // 한번이라도 거부한 권한이 있다~
            {
                ShowPermissionExplain();
            }
        }
    }

    public void ShowPermissionExplain()
    {
        PermissionPopup.Instance.Init(ShowPermissionExplainCallback);
    }

    void ShowPermissionExplainCallback()
    {
        // On the first run, permissions are requested after 0.1 s and ShowPermission is saved, so
        // later runs take the other branch.
        if (!GameSetting.Instance.ShowPermission)
        {
            Invoke("RequestPermission", 0.1f);
            GameSetting.Instance.ShowPermission = true;
            GameSetting.Instance.SaveSetting();
        }
        else
        {
            string permission = Network.Instance.GetActivity().CallStatic<string>("CheckPermissionPrvious");

            JSONNode j = JSONNode.Parse(permission);
            bool CheckShow = true;
            // If any stored value is true, permissions are requested again. If all values are
            // false, or there are no keys, the detail popup is shown instead.
            foreach (var Key in j.Keys)
            {
                // 이전권한이 true면.. 다시 보여주고.. 
                if (j[Key].AsBool == true)
                {
                    CheckShow = false;
                }
            }

            if (CheckShow)    // 다시보기
            {
                PermissionDetailPopup.Instance.Init(DonePermissionDetailPopup);
            }
            else
            {
                Invoke("RequestPermission", 0.1f);
            }
        }
    }

    void RequestPermission()
    {
        if (Network.Instance.GetActivity() != null)
            Network.Instance.GetActivity().CallStatic("RequestPermission");
    }

    /// <summary>
    /// Rechecking after the native response runs the permission loop again until CheckPermission
    /// returns true.
    /// </summary>
    private void ResponsePermission(string str)
    {
        // 권한 요구에 대한 결과
        CheckPermission();
    }

    public void CompleteCheckPermission()
    {
        GameSetting.Instance.Init(SCENE.TITLE);
        ObnenixTermsManager.Instance.Init();
        // ObnenixCallBack also handles the result of this SDK initialisation.
        ObnenixSDKManager.Instance.Init(ObnenixCallBack);
    }

    private void DonePermissionDetailPopup()
    {
        if (Network.Instance.GetActivity() != null)
            Network.Instance.GetActivity().CallStatic("GoInfo");

        // After calling the native GoInfo method, the game restarts from the logo scene.
        Extern.GoScene(SCENE.LOGO);
    }
}
