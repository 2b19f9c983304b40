using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The saved options and login state of this install (setting.dat), the notices already seen
/// (gamenotice.dat), the current world and the build version. It is loaded when first used; a
/// player is new (IsNew) until a login has gone ahead (ReleaseCheck(true)) in an earlier start.
/// GoTitleScene destroys it, so the next use reads the file again.
/// </summary>
public class GameSetting : MonoBehaviour
{
	private static GameSetting _instance = null;
	public static GameSetting Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(GameSetting)) as GameSetting;
				if (!_instance)
				{
					GameObject obj = new GameObject("GameSetting");
					_instance = obj.AddComponent(typeof(GameSetting)) as GameSetting;
					DontDestroyOnLoad(obj);
					_instance.LoadSetting();
				}
			}
			return _instance;
		}
	}

	// 빌드 버전: "4.1.0" is 40100 as a number, the folder number of the CDN and the asset bundles.
	public static string VERSION = "4.1.0";

	private const string SETTING_FILE = "setting.dat";
	private const string NOTICE_FILE = "gamenotice.dat";

	private SCENE m_Scene = SCENE.NONE;
	private bool m_IsNew = true;

	private string m_UserID = string.Empty;
	private string m_PlatformID = string.Empty;
	private string m_Email = string.Empty;
	private string m_GoogleAccount = string.Empty;
	private string m_ADID = string.Empty;
	private string m_Token = string.Empty;
	private bool m_GuestLogin = false;
	private bool m_LogOut = false;
	private bool m_TermsLogin = false;
	private bool m_CheckTerms = false;
	private bool m_CheckPrivacy = false;
	private bool m_Push = true;
	private bool m_NightPush = false;
	private bool m_ShowPermission = false;
	private bool m_ShowFirstTutorial = false;
	private bool m_ShowSecondTutorial = false;
	private bool m_ShowSecondIntro = false;
	private bool m_LoggedIn = false;
	private int m_Music = 1;
	private int m_Sound = 1;
	private WORLD m_CurWorld = WORLD.FIRST_WORLD;
	private int m_TestServer = 0;
	private bool m_Review = false;

	// 이벤트 상점 (the notice server's "EventShop")
	private bool m_EventShop = false;
	private DateTime m_EventStartDate = DateTime.MinValue;
	private DateTime m_EventEndDate = DateTime.MinValue;
	private Dictionary<int, JSONNode> m_EventShopDic = new Dictionary<int, JSONNode>();

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	//-----------------------------------------------
	// 버전
	//-----------------------------------------------
	public static int GetVersion()
	{
		int version = 0;
		string[] parts = VERSION.Split('.');
		for (int i = 0; i < 3; i++)
		{
			int n = 0;
			if (i < parts.Length)
				int.TryParse(parts[i], out n);
			version = version * 100 + n;
		}
		return version;
	}

	public static string GetVersionFromString()
	{
		return VERSION;
	}

	public static string GetOSVersion()
	{
		return SystemInfo.operatingSystem;
	}

	//-----------------------------------------------
	// 초기화
	//-----------------------------------------------
	public void Init(SCENE scene)
	{
		m_Scene = scene;
	}

	private string GetSettingPath()
	{
		return Extern.GetFilePath(SETTING_FILE);
	}

	private void LoadSetting()
	{
		string path = GetSettingPath();
		m_IsNew = !Extern.GetFileExists(path);
		if (m_IsNew)
			return;

		JSONNode json = null;
		try
		{
			json = JSONNode.Parse(Extern.LoadFile(path));
		}
		catch (Exception)
		{
			json = null;
		}
		if (json == null || !(json is JSONClass))
			return;

		m_UserID = json["user_id"].Value;
		m_PlatformID = json["platform_id"].Value;
		m_Email = json["email"].Value;
		m_GoogleAccount = json["google_account"].Value;
		m_ADID = json["adid"].Value;
		m_Token = json["token"].Value;
		m_GuestLogin = json["guest_login"].AsBool;
		m_LogOut = json["logout"].AsBool;
		m_CheckTerms = json["terms"].AsBool;
		m_CheckPrivacy = json["privacy"].AsBool;
		m_Push = json["push"].AsBool;
		m_NightPush = json["night_push"].AsBool;
		m_ShowPermission = json["show_permission"].AsBool;
		m_ShowFirstTutorial = json["show_first_tutorial"].AsBool;
		m_ShowSecondTutorial = json["show_second_tutorial"].AsBool;
		m_ShowSecondIntro = json["show_second_intro"].AsBool;
		m_LoggedIn = json["logged_in"].AsBool;
		m_IsNew = !m_LoggedIn;
		m_Music = json["music"].AsInt;
		m_Sound = json["sound"].AsInt;
		if (Enum.IsDefined(typeof(WORLD), json["cur_world"].Value))
			m_CurWorld = (WORLD)Enum.Parse(typeof(WORLD), json["cur_world"].Value);
	}

	public void SaveSetting()
	{
		JSONClass json = new JSONClass();
		json["user_id"] = m_UserID;
		json["platform_id"] = m_PlatformID;
		json["email"] = m_Email;
		json["google_account"] = m_GoogleAccount;
		json["adid"] = m_ADID;
		json["token"] = m_Token;
		json["guest_login"] = m_GuestLogin.ToString();
		json["logout"] = m_LogOut.ToString();
		json["terms"] = m_CheckTerms.ToString();
		json["privacy"] = m_CheckPrivacy.ToString();
		json["push"] = m_Push.ToString();
		json["night_push"] = m_NightPush.ToString();
		json["show_permission"] = m_ShowPermission.ToString();
		json["show_first_tutorial"] = m_ShowFirstTutorial.ToString();
		json["show_second_tutorial"] = m_ShowSecondTutorial.ToString();
		json["show_second_intro"] = m_ShowSecondIntro.ToString();
		json["logged_in"] = m_LoggedIn.ToString();
		json["music"] = m_Music.ToString();
		json["sound"] = m_Sound.ToString();
		json["cur_world"] = m_CurWorld.ToString();

		Extern.SaveFile(GetSettingPath(), json.ToString());
	}

	/// <summary>
	/// Back to a new install: the setting and notice files are deleted and every option is reset.
	/// </summary>
	public void Clear()
	{
		Extern.DeleteFile(GetSettingPath());
		Extern.DeleteFile(Extern.GetFilePath(NOTICE_FILE));

		m_IsNew = true;
		m_UserID = string.Empty;
		m_PlatformID = string.Empty;
		m_Email = string.Empty;
		m_GoogleAccount = string.Empty;
		m_ADID = string.Empty;
		m_Token = string.Empty;
		m_GuestLogin = false;
		m_LogOut = false;
		m_TermsLogin = false;
		m_CheckTerms = false;
		m_CheckPrivacy = false;
		m_Push = true;
		m_NightPush = false;
		m_ShowPermission = false;
		m_ShowFirstTutorial = false;
		m_ShowSecondTutorial = false;
		m_ShowSecondIntro = false;
		m_LoggedIn = false;
		m_Music = 1;
		m_Sound = 1;
		m_CurWorld = WORLD.FIRST_WORLD;
	}

	//-----------------------------------------------
	// 유저 정보
	//-----------------------------------------------
	/// <summary>
	/// The id the game server knows this player by: the install's GUID (Config) with '-' written
	/// as '0'. It is kept until ClearUserID, which makes the next read take the current GUID.
	/// </summary>
	public string UserID
	{
		get
		{
			if (string.IsNullOrEmpty(m_UserID))
			{
				if (string.IsNullOrEmpty(Config.Instance.GUID))
					Config.Instance.NewMakeGUID();

				m_UserID = Config.Instance.GUID.Replace('-', '0');
				SaveSetting();
			}
			return m_UserID;
		}
	}

	public void ClearUserID()
	{
		m_UserID = string.Empty;
	}

	public string PlatformID
	{
		get { return m_PlatformID; }
	}

	public void SetPlatformID(string id)
	{
		m_PlatformID = id ?? string.Empty;
	}

	public void SetToken(string token)
	{
		m_Token = token ?? string.Empty;
	}

	public string Email
	{
		get { return m_Email; }
		set { m_Email = value ?? string.Empty; }
	}

	public string GoogleAccount
	{
		set { m_GoogleAccount = value ?? string.Empty; }
	}

	public string ADID
	{
		set { m_ADID = value ?? string.Empty; }
	}

	// A guest e-mail that differs from the device's Google account.
	public bool MissMatchEmail
	{
		get
		{
			return !string.IsNullOrEmpty(m_Email) && !string.IsNullOrEmpty(m_GoogleAccount) && !m_Email.Equals(m_GoogleAccount);
		}
	}

	public bool IsNew
	{
		get { return m_IsNew; }
	}

	public bool GuestLogin
	{
		get { return m_GuestLogin; }
		set
		{
			m_GuestLogin = value;
			// A login that goes ahead from the terms screen means terms and privacy were agreed.
			if (m_TermsLogin)
			{
				m_CheckTerms = true;
				m_CheckPrivacy = true;
			}
		}
	}

	public bool LogOut
	{
		get { return m_LogOut; }
		set { m_LogOut = value; }
	}

	public bool TermsLogin
	{
		set { m_TermsLogin = value; }
	}

	public bool CheckTerms
	{
		get { return m_CheckTerms; }
	}

	public bool CheckPrivacy
	{
		get { return m_CheckPrivacy; }
	}

	public bool Review
	{
		get { return m_Review; }
	}

	public int TestServer
	{
		get { return m_TestServer; }
	}

	/// <summary>
	/// true once a login has gone ahead: terms and privacy are agreed and the player is no longer
	/// new at the next start. false when the player leaves the account: the title asks again.
	/// </summary>
	public void ReleaseCheck(bool check)
	{
		m_CheckTerms = check;
		m_CheckPrivacy = check;
		if (check)
			m_LoggedIn = true;
		SaveSetting();
	}

	//-----------------------------------------------
	// 옵션
	//-----------------------------------------------
	public int Music
	{
		get { return m_Music; }
		set { m_Music = value; }
	}

	public int Sound
	{
		get { return m_Sound; }
		set { m_Sound = value; }
	}

	public bool Push
	{
		get { return m_Push; }
		set { m_Push = value; }
	}

	public bool NightPush
	{
		get { return m_NightPush; }
		set { m_NightPush = value; }
	}

	public bool ShowPermission
	{
		get { return m_ShowPermission; }
		set { m_ShowPermission = value; }
	}

	public bool ShowFirstTutorial
	{
		get { return m_ShowFirstTutorial; }
		set { m_ShowFirstTutorial = value; }
	}

	public bool ShowSecondTutorial
	{
		get { return m_ShowSecondTutorial; }
		set { m_ShowSecondTutorial = value; }
	}

	public bool ShowSecondIntro
	{
		get { return m_ShowSecondIntro; }
		set { m_ShowSecondIntro = value; }
	}

	//-----------------------------------------------
	// 월드
	//-----------------------------------------------
	public WORLD CurWorld
	{
		get { return m_CurWorld; }
	}

	public void SetCurWorld(WORLD world)
	{
		m_CurWorld = world;
		SaveSetting();
	}

	//-----------------------------------------------
	// 공지 (gamenotice.dat: notice id -> the day it was closed)
	//-----------------------------------------------
	public void SaveGameNoticeID(string id)
	{
		if (string.IsNullOrEmpty(id))
			return;

		JSONNode json = LoadGameNotice();
		json[id] = Extern.GetCurTime().ToString("yyyy-MM-dd");
		Extern.SaveFile(Extern.GetFilePath(NOTICE_FILE), json.ToString());
	}

	/// <summary>
	/// Whether the notice was closed for good: a once-only notice closed any day, another one
	/// closed with "don't show today" today.
	/// </summary>
	public bool IsSavedGameNotice(string id, bool once)
	{
		JSONNode saved = LoadGameNotice()[id];
		if (saved == null || saved.Value.Length == 0)
			return false;

		return once || saved.Value.Equals(Extern.GetCurTime().ToString("yyyy-MM-dd"));
	}

	private JSONNode LoadGameNotice()
	{
		string path = Extern.GetFilePath(NOTICE_FILE);
		if (Extern.GetFileExists(path))
		{
			try
			{
				JSONNode json = JSONNode.Parse(Extern.LoadFile(path));
				if (json is JSONClass)
					return json;
			}
			catch (Exception)
			{
			}
		}
		return new JSONClass();
	}

	//-----------------------------------------------
	// 이벤트 상점
	//-----------------------------------------------
	public bool EventShop
	{
		get { return m_EventShop; }
	}

	public DateTime EventStartDate
	{
		get { return m_EventStartDate; }
	}

	public DateTime EventEndDate
	{
		get { return m_EventEndDate; }
	}

	public Dictionary<int, JSONNode> EventShopDic
	{
		get { return m_EventShopDic; }
	}

	/// <summary>
	/// The event shop of the notice server: {"start": date, "end": date, "items": {"1": {...}}}.
	/// No such entry means no event shop.
	/// </summary>
	public void SetEventShop(JSONNode json)
	{
		m_EventShop = false;
		m_EventShopDic.Clear();

		if (json == null || !(json is JSONClass))
			return;

		DateTime start;
		DateTime end;
		if (!DateTime.TryParse(json["start"].Value, out start) || !DateTime.TryParse(json["end"].Value, out end))
			return;

		foreach (string key in json["items"].Keys)
		{
			int id;
			if (int.TryParse(key, out id))
				m_EventShopDic[id] = json["items"][key];
		}

		m_EventStartDate = start;
		m_EventEndDate = end;
		m_EventShop = m_EventShopDic.Count > 0;
	}
}
