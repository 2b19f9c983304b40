/*
 * Queues server requests and sends them one at a time as HTTP POSTs, advancing one step per frame
 * from Update. A caller's Request reaches Push or PushFriend. CheckSendList takes the head of a
 * queue into m_Req and moves it from WAIT to SEND. WWWSend encodes the body and starts the
 * WaitForRequest coroutine, which marks m_Req as RECV, ERROR or RE_SEND. On a later frame the
 * finished request is passed to SetError if it failed, then dequeued and destroyed. The same
 * component also holds the server and CDN addresses, chosen by build type and by SetIP, and shows
 * the loading indicators.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Build type that decides which addresses obnenixSetIP assigns and whether SetIP may replace the
/// HTTP and HTTPS addresses.
/// </summary>
public enum COMPILE{
	LOCAL,
	AWS_DEV,
	PRODUCT
};

/// <summary>
/// Singleton that drains a single main queue of requests, one at a time, from Update; the friend
/// queue is served while the main queue is empty, and a friend request in flight is finished first.
/// </summary>
public class Network : MonoBehaviour{
    private static Network _instance = null;
    private AndroidJavaClass g_Activity;
	string m_szHttp;
	string m_szHttps;
	private COMPILE m_Compile = COMPILE.PRODUCT;
  string m_szAssetUrl;
  string m_StaticUrl;
  string m_NoticeUrl;
  string CdnPath = "40100";
  string AssetVersion = "40100";
  string AssetFolder = "0";

	List<Request> m_SendList = new List<Request>();
	/// <summary>
	/// Request currently being processed, shared by both queues; null while no request is current.
	/// </summary>
	Request m_Req;

	public enum NETWORK_STATE {
		WAIT,
		SEND,
		RECV,
		RE_SEND,
		ERROR
	}

	/// <summary>
	/// Seconds a request waits in RE_SEND before it goes back to WAIT and is sent again.
	/// </summary>
	const int RE_SEND_TIME = 5;

	/// <summary>
	/// Last error classification, shared by all requests; SetError reads it when the failed request
	/// is handled.
	/// </summary>
	Errors m_ErrorCode;
	/// <summary>
	/// Consecutive failures with no parsable status code; a success or a status code with no
	/// three-digit run resets it.
	/// </summary>
	int m_ErrorCnt;
	DateTime m_ErrorTime;

    List<Request> m_FriendSendList = new List<Request>();

    /// <summary>
    /// Reuses a Network already in the scene if one exists. Init and InitActivity run only for an
    /// instance created here, and that instance survives scene loads.
    /// </summary>
    public static Network Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(Network)) as Network;
            }

            if (_instance == null)
            {
                GameObject container = new GameObject("Network");
                _instance = container.AddComponent(typeof(Network)) as Network;
                DontDestroyOnLoad(container);
                _instance.Init();
                _instance.InitActivity();
            }

            return _instance;
        }
    }

    public COMPILE GetCompile() 
	{
		return m_Compile;
	}

	public void SetIP(SimpleJSON.JSONNode json)
	{
		// Server addresses are taken from the JSON only for PRODUCT; other builds keep the ones
		// set in obnenixSetIP.
		if(m_Compile == COMPILE.PRODUCT)
		{
			m_szHttp = json["Http"].Value;
			m_szHttps = json["Https"].Value;
		}

    // The asset and CDN URLs are always replaced from the JSON, whatever the build type.
    m_szAssetUrl = json["AssetURL"].Value;
    m_StaticUrl = json["CdnURL"].Value;

    string deviceType = string.Empty;
      deviceType = "Android";

    // Looks up the folder for this asset version under AssetVersion, then Android. For example, a
    // leaf value "3" under key "40100" makes AssetFolder "3"; any node that is not a JSONData leaf
    // keeps the current folder.
    SimpleJSON.JSONNode tempver = json["AssetVersion"][deviceType][AssetVersion];
    if(tempver.GetType().Name == "JSONData") 
    {
      AssetFolder = json["AssetVersion"][deviceType][AssetVersion].Value;
    }
    CleanAssetBundle();
	}

  /// <summary>
  /// Clears the asset bundle cache once each time the version-folder pair changes. It keeps the
  /// last pair in cleanasset.dat. With "40100-2" stored and the current pair "40100-3", the cache
  /// is cleared and "40100-3" is saved; a matching pair does nothing, and a missing file clears and
  /// saves.
  /// </summary>
  void CleanAssetBundle()
  {
    string assetinfo = AssetVersion+"-"+AssetFolder;

    string cleanassetpath = Extern.GetFilePath("cleanasset.dat");
    if (Extern.GetFileExists (cleanassetpath)) 
    {
      string oldassetinfo = Extern.LoadFile(cleanassetpath);
      if(!oldassetinfo.Equals(assetinfo))
      {
        MyAssetBundle.CleanCache();
        Extern.SaveFile(cleanassetpath, assetinfo);
      }
    }
    else
    {
      MyAssetBundle.CleanCache();
      Extern.SaveFile(cleanassetpath, assetinfo);
    }
  }
  /// <summary>
  /// Runs from Init, before any SetIP call. AWS_DEV sets every address, while PRODUCT sets only the
  /// notice URL and waits for SetIP to supply the rest.
  /// </summary>
  void obnenixSetIP()
  {
    switch (m_Compile)
    {
      case COMPILE.AWS_DEV:
        m_szHttp = "http://dev.game-server.example:11000/";
        m_szHttps = "https://dev.game-server.example/";

        m_szAssetUrl = "http://cdn-test.game-server.example";
        m_StaticUrl = "http://cdn-test.game-server.example";

        m_NoticeUrl = "https://devnotice.game-server.example/";
        break;
      case COMPILE.PRODUCT:
        m_NoticeUrl = "https://notice.game-server.example/";
        break;
    }
  }
  public string GetStaticUrl()
  {
    // m_StaticUrl is used as a format string, and CdnPath fills its first placeholder.
    string staticurl = string.Format(m_StaticUrl, CdnPath);
    return staticurl;
  }
	public string GetHttp()
	{
		return m_szHttp;
	}
  public string GetNoticeUrl()
  {
    return m_NoticeUrl;
  }
  public string GetHttps()
	{
		return m_szHttps;
	}

  public string GetAssetUrl()
  { 
    // Fills the placeholders in order with version, platform folder and asset folder, for example
    // "40100", "Android" and "3".
    string asseturl = string.Format(m_szAssetUrl, AssetVersion, GetFolderWithPlatform(), AssetFolder);
    return asseturl;
  } 
  public string GetFolderWithPlatform()
  {
    string folder = "Android";
      folder = "Android";
    return folder;
  }
  GameObject objIndicatePrefab;
  void Init()
  {
		// The indicator prefab is instantiated by both Loading and AssetLoading.
		objIndicatePrefab = Resources.Load("Prefabs/Indicate/Indicate") as GameObject;
    obnenixSetIP();
	}

	/// <summary>
	/// Drops queued requests from both lists without destroying their objects; m_Req keeps its
	/// value.
	/// </summary>
	public void Clear()
	{
		m_SendList.Clear();
		m_FriendSendList.Clear();
	}

	private void InitActivity()
	{
		// The thread is attached to the JVM before any Java class is touched; the class kept in
		// g_Activity serves the static calls in CheckCountryChina.
		AndroidJNI.AttachCurrentThread ();
    using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{    
			using (AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity")) 
			{
				g_Activity = new AndroidJavaClass("com.evdalin.cookingadventureforkakao.UnityPlayerActivity");
			}
		}
	}

	public AndroidJavaClass GetActivity()
	{
		return g_Activity;
	}

	private void Update()
	{
		CheckSendList();
	}

	/// <summary>
	/// Turns a failed request into a response so its callback still runs. For status-style and
	/// duplicate errors it builds {"result": code as integer string}, Base64-encodes it and passes
	/// it to RecvData. Because the state is ERROR, RecvData decodes that payload as Base64 whatever
	/// the request's encoding. UNSTABLE_NETWORK shows a message box that returns to the title
	/// scene, and other codes do nothing.
	/// </summary>
	void SetError(Request req)
	{
		switch (m_ErrorCode) {
		case Errors.BAD_REQUEST:
		case Errors.UNAUTHORIZED:
		case Errors.FORBIDDEN:
		case Errors.NOT_FOUND:
		case Errors.METHOD_NOT_ALLOWED:
		case Errors.NOT_ACCEPTABLE:
		case Errors.INTERNAL_SERVER_ERROR:
		case Errors.NOT_IMPLEMENTED:
		case Errors.BAD_GATEWAY:
		case Errors.SERVICE_UNAVAILABLE:
		case Errors.GATEWAY_TIMEOUT:
		case Errors.DUPLECATION_CMD:
			var recvj = new SimpleJSON.JSONClass ();
			recvj ["result"] = ((int)m_ErrorCode).ToString ();
			string buf = Crypt.EncodeTo64 (recvj.ToString ());
			req.RecvData (buf);

			break;
		case Errors.UNSTABLE_NETWORK:
			
			GameExtern.OkBox (Extern.GetMsg ("UNSTABLE_NETWORK"), ExitApp);

			break;

		default:
			break;
		} 
	}

	void ExitApp()
	{
		Extern.GoTitleScene ();
	}

	/// <summary>
	/// Force skips the duplicate check. A request whose command is already queued is still
	/// appended, but it is pre-marked ERROR with DUPLECATION_CMD. When it reaches the head,
	/// CheckSendList hands it to SetError without sending it.
	/// </summary>
	public void Push(Request request, bool force = false)
	{
		if(force) 
		{
			m_SendList.Add (request);	
		}
		else
		{
			if(IsEmptyCmd(request.m_nCmd))
			{
				m_SendList.Add (request);
			}
			else
			{
				request.SetState((int)NETWORK_STATE.ERROR);
				m_ErrorCode = Errors.DUPLECATION_CMD;
				m_SendList.Add (request);		
			}
		}
	}

	public void PushFriend(Request request)
	{
		m_FriendSendList.Add (request);
	}

	/// <summary>
	/// Linear scan of the main queue only; friend requests are not compared.
	/// </summary>
	bool IsEmptyCmd(Cmds cmd)
	{
		foreach(Request req in m_SendList)
		{
			if(req.m_nCmd == cmd)
			{
				return false;
			}
		}
    return true;
	}

	void CheckSendList()
	{
		// Serves the friend queue when the main queue is empty or while the current request
		// belongs to the friend queue. An in-flight friend request therefore completes before the
		// main queue resumes.
		if(m_SendList.Count <= 0 || (m_Req != null && m_FriendSendList.Contains(m_Req)))
		{
			CheckFriendSendList();
			return;
		}

		if(m_Req == null)
		{
			// The head is taken only when nothing is current, so exactly one main request is
			// worked on at a time.
			m_Req = m_SendList[0];	
		}

		if(m_Req != null)
		{			
			switch((NETWORK_STATE)m_Req.GetState())
			{
			case NETWORK_STATE.WAIT:
				{				
					
					// SEND is set before sending, so later frames fall into the SEND case and wait
					// for the coroutine to finish.
					m_Req.SetState((int)NETWORK_STATE.SEND);
					WWWSend(m_Req);
				}
				break;
			case NETWORK_STATE.SEND:
				break;
			case NETWORK_STATE.RECV:
				{
					// Removing and nulling m_Req lets the next frame pick up the new head.
					m_SendList.Remove(m_Req);	
					m_Req.RemoveRequest();
					m_Req = null;
				}
				break;
			case NETWORK_STATE.ERROR:
				{
					// SetError runs before the request is destroyed, because it passes the request
					// to RecvData and so to its response callback.
					SetError(m_Req);								
					m_SendList.Remove (m_Req);
					m_Req.RemoveRequest();
					m_Req = null;				
				}
				break;			
			case NETWORK_STATE.RE_SEND:
				{
					// After RE_SEND_TIME seconds the same request returns to WAIT, and the next
					// frame sends it again.
					TimeSpan ts = DateTime.UtcNow - m_ErrorTime;

					if(ts.TotalSeconds >= RE_SEND_TIME)
					{
						m_Req.SetState((int)NETWORK_STATE.WAIT);
					}
				}
				break;
			}
		}		
	}

    void CheckFriendSendList()
    {
        if (m_FriendSendList.Count <= 0)
        {
			return;
        }

        // Shares m_Req with the main queue; reached when the main queue is empty or m_Req is this
        // queue's head.
        m_Req = m_FriendSendList[0];		

        switch ((NETWORK_STATE)m_Req.GetState())
        {
            case NETWORK_STATE.WAIT:
                {
                    m_Req.SetState((int)NETWORK_STATE.SEND);
                    WWWSend(m_Req);
                }
                break;
            case NETWORK_STATE.SEND:
                break;
            case NETWORK_STATE.RECV:
                {
                    m_FriendSendList.Remove(m_Req);
                    m_Req.RemoveRequest();
                    m_Req = null;
                }
                break;
            case NETWORK_STATE.ERROR:
                {
                    SetError(m_Req);
                    m_FriendSendList.Remove(m_Req);
                    m_Req.RemoveRequest();
                    m_Req = null;
                }
                break;
            case NETWORK_STATE.RE_SEND:
                {
                    TimeSpan ts = DateTime.UtcNow - m_ErrorTime;
                    
                    if (ts.TotalSeconds >= RE_SEND_TIME)
                    {
                        m_Req.SetState((int)NETWORK_STATE.WAIT);
                    }
                }
                break;
        }
    }

	/// <summary>
	/// Polls once per frame until the transfer finishes, then records the outcome on m_Req rather
	/// than on a captured request. This holds because both queues keep m_Req fixed while its state
	/// is SEND.
	/// </summary>
	IEnumerator WaitForRequest(WWW www)
    {
		// check for errors
        do {
           
            yield return null;    // wait until next frame
            
        } while(!www.isDone); // repeat until the request is done

				if(string.IsNullOrEmpty(www.error))
				{
					// Any transport success resets the retry counter.
					m_ErrorCnt = 0;
					if(www.text != null)
					{
						if(www.text.Length <= 0)
						{
							// An empty body counts as an error.
							m_Req.SetState((int)NETWORK_STATE.ERROR);
						}
						else
						{
							// Exceptions from decoding or from the response callback are
							// caught, and the request is then marked RECV here, because RecvData
							// sets RECV only after RecvFun returns.
							try
							{
								m_Req.RecvData(www.text);
							}
							catch
							{
								m_Req.SetState((int)NETWORK_STATE.RECV);
							}
						}
					}
				}
                else//에러다!
                {                    
                    {                                    
                        // The state is set to ERROR first; the catch below may change it to
                        // RE_SEND.
                        m_Req.SetState((int)NETWORK_STATE.ERROR);

						try
						{
							// Takes the first run of three digits, for example "404" from a STATUS
							// value of "HTTP/1.1 404 Not Found"; the parsed number is cast
							// straight to Errors.
							string strRegex = @"[0-9]{3}";
							System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(strRegex);
							string errcode = string.Empty;
							// With no response headers, nothing is matched and the failure is
							// treated as an unstable network.
							if(www.responseHeaders.Count > 0)
							{
								// The Dictionary indexer throws if STATUS is absent, which leads
								// to the retry logic in the catch.
								errcode = re.Match(www.responseHeaders["STATUS"]).ToString();
							}

							if(errcode.Equals(string.Empty))
							{
								m_ErrorCnt = 0;
								m_ErrorCode = Errors.UNSTABLE_NETWORK;
							}
							else
							{
								int iErrcode = Convert.ToInt32(errcode);
								m_ErrorCode = (Errors)iErrcode;
							}
						}
						catch (Exception)
						{							
							// Post-increment gives one retry. With a count of 0 the request goes
							// to RE_SEND and the count becomes 1. A second consecutive failure
							// leaves ERROR with UNSTABLE_NETWORK and resets the count to 0.
							if(m_ErrorCnt++ < 1)
							{
								m_ErrorTime = DateTime.UtcNow;
								m_Req.SetState((int)NETWORK_STATE.RE_SEND);
							}
							else
							{
								m_ErrorCnt = 0;
								m_ErrorCode = Errors.UNSTABLE_NETWORK;
							}
						}                        
                    }
                }

        // Disposed only after text and headers have been read above.
        www.Dispose();
    }

	//전문보내기
    //해당 URL로 버퍼를 전송한다.
	// www 라이브러리 적용
	void WWWSend(Request request)
	{
		string szBase = string.Empty;				
		string szSendBuf = request.GetSendBuf();
		string url = request.URL;	

		// A request with no URL is failed as NOT_FOUND without any network call.
		if(request.URL == null)
		{
			m_ErrorCode = Errors.NOT_FOUND;
			request.SetState((int)NETWORK_STATE.ERROR);	
			return;
		}

		switch(request.Encoding)
		{
		case EncodingType.Base64:
			{
				// Base64 sends the JSON text encoded, with no encryption.
				szBase = Crypt.EncodeTo64(szSendBuf);
			}
			break;
		case EncodingType.Rijndael:
			ModelManager mng = ModelManager.Instance;
			// The session key is prepended directly to the ciphertext, with no separator.
			szBase = mng.GetSessionKey() + Crypt.EncryptRJ256(szSendBuf);
			break;
		default:		
			m_ErrorCode = Errors.NOT_FOUND;
			request.SetState((int)NETWORK_STATE.ERROR);
			return;
		}
		
		Dictionary<string,string> wwwHeaders = new Dictionary<string, string>();

		// Server-Level carries the TestServer setting so the server can tell which level the
		// client targets.
		wwwHeaders.Add("Server-Level", "" + GameSetting.Instance.TestServer);
    wwwHeaders.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");

    var form = new WWWForm();
    // The whole payload travels in one form field named szData.
    form.AddField("szData", szBase);

    // Supplying form data makes WWW issue a POST with the headers above.
    WWW www = new WWW(url, form.data, wwwHeaders);    

    StartCoroutine(WaitForRequest(www));
	}

  GameObject m_Loading;

  /// <summary>
  /// Replaces any existing indicator and parents the new one under "UI Root", which must exist in
  /// the scene. RecvData removes the indicator when a response arrives.
  /// </summary>
  public void Loading()
  {
    if(m_Loading!=null)
    {
      DeleteLoading();
    }
    
    GameObject obj = GameObject.Find("UI Root");
    m_Loading = Instantiate(objIndicatePrefab) as GameObject;
    m_Loading.transform.parent = obj.transform;
    m_Loading.transform.localScale = new Vector3(1.5f,1.5f,1.0f);

  }
  
  public void DeleteLoading()
  {
    if(m_Loading!=null)
    {
      GameObject.Destroy(m_Loading);

      m_Loading = null;
    }

  }

  GameObject m_AssetLoading;
  /// <summary>
  /// Unlike Loading, keeps an indicator that is already shown. It uses its own field, so it can be
  /// shown alongside the request indicator.
  /// </summary>
  public void AssetLoading(){
    if(m_AssetLoading==null){
      GameObject obj = GameObject.Find("UI Root");
      m_AssetLoading = Instantiate(objIndicatePrefab) as GameObject;
      m_AssetLoading.transform.parent = obj.transform;
      m_AssetLoading.transform.localScale = new Vector3(1.5f,1.5f,1.0f);
    }
  }

  public void DeleteAssetLoading()
  {
    GameObject.Destroy(m_AssetLoading);

    m_AssetLoading = null;
  }

  // 컴파일 환경 
  public COMPILE GetCompileType(){
    return m_Compile;
  }

  /// <summary>
  /// True only when the Java static method returns 1; false when no activity class is available.
  /// </summary>
  public bool CheckCountryChina(){
    bool isChina = false;

    if(GetActivity()!=null)
    {
      int countryCheck = GetActivity().CallStatic<int>("CheckCountryChina");
      if(countryCheck==1)
        isChina = true;
    }

    return isChina;
  }
}
