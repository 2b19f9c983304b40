using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The install's configuration, saved in config.dat (deleted with the local data at a logout):
/// the guest GUID, the platform (sign-in) id, the stage each circle last focused, the kitchen
/// stage last looked at, the equipped costume, the ads cooldown, the shares already offered and
/// the GDPR agreement, and the language chosen in the options (else the device's, limited to the
/// languages the data supports). Persistent; Init reads the file again.
/// </summary>
public class Config : MonoBehaviour
{
	private static Config _instance = null;
	public static Config Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(Config)) as Config;
				if (!_instance)
				{
					GameObject obj = new GameObject("Config");
					_instance = obj.AddComponent(typeof(Config)) as Config;
					DontDestroyOnLoad(obj);
					_instance.Init();
				}
			}
			return _instance;
		}
	}

	private const string CONFIG_FILE = "config.dat";
	private const string FONT_PATH = "Font/GameFont";

	private Font m_Font = null;
	private SystemLanguageEx m_Language = SystemLanguageEx.English;
	// The language was chosen in the options (saved), not taken from the device.
	private bool m_LanguageChosen = false;
	private string m_GUID = string.Empty;
	private string m_PlatformID = string.Empty;
	private string m_AgreeGDPRVer = string.Empty;
	private string m_AgreeTimeForGDPR = string.Empty;
	private JSONNode m_FocusStage = new JSONClass();
	private JSONNode m_Costume = new JSONClass();
	private List<string> m_ShareList = new List<string>();

	// 광고 시청 가능 시간 (the ads cooldown ends at this time)
	public DateTime m_AdsWatchTime = DateTime.MinValue;
	// area -> the normal stage the kitchen upgrades were last looked at
	public JSONNode m_UpgradeLookStage = new JSONClass();
	// The GDPR agreement still has to be reported to the notice server.
	public bool m_bSendAgreeGDPR = false;

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	//-----------------------------------------------
	// 초기화
	//-----------------------------------------------
	public void Init()
	{
		LoadConfig();
	}

	private string GetConfigPath()
	{
		return Extern.GetFilePath(CONFIG_FILE);
	}

	private void LoadConfig()
	{
		m_Language = UtilityEx.GetCurLanguageEx();
		m_LanguageChosen = false;
		m_GUID = string.Empty;
		m_PlatformID = string.Empty;
		m_AgreeGDPRVer = string.Empty;
		m_AgreeTimeForGDPR = string.Empty;
		m_FocusStage = new JSONClass();
		m_UpgradeLookStage = new JSONClass();
		m_Costume = new JSONClass();
		m_ShareList.Clear();
		m_AdsWatchTime = DateTime.MinValue;

		string path = GetConfigPath();
		if (!Extern.GetFileExists(path))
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

		if (Enum.IsDefined(typeof(SystemLanguageEx), json["language"].Value))
		{
			m_Language = (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), json["language"].Value);
			m_LanguageChosen = true;
		}
		m_GUID = json["guid"].Value;
		m_PlatformID = json["platform_id"].Value;
		m_AgreeGDPRVer = json["gdpr_ver"].Value;
		m_AgreeTimeForGDPR = json["gdpr_time"].Value;
		if (json["focus"] is JSONClass)
			m_FocusStage = json["focus"];
		if (json["upgrade_look"] is JSONClass)
			m_UpgradeLookStage = json["upgrade_look"];
		if (json["costume"] is JSONClass)
			m_Costume = json["costume"];
		foreach (JSONNode key in json["share"].Children)
			m_ShareList.Add(key.Value);

		DateTime adsTime;
		if (DateTime.TryParse(json["ads_watch_time"].Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out adsTime))
			m_AdsWatchTime = adsTime;
	}

	public void SaveConfig()
	{
		JSONClass json = new JSONClass();
		if (m_LanguageChosen)
			json["language"] = m_Language.ToString();
		json["guid"] = m_GUID;
		json["platform_id"] = m_PlatformID;
		json["gdpr_ver"] = m_AgreeGDPRVer;
		json["gdpr_time"] = m_AgreeTimeForGDPR;
		json["focus"] = m_FocusStage;
		json["upgrade_look"] = m_UpgradeLookStage;
		json["costume"] = m_Costume;

		JSONArray share = new JSONArray();
		foreach (string key in m_ShareList)
			share.Add(key);
		json["share"] = share;

		json["ads_watch_time"] = m_AdsWatchTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

		Extern.SaveFile(GetConfigPath(), json.ToString());
	}

	//-----------------------------------------------
	// 언어, 폰트
	//-----------------------------------------------
	public SystemLanguageEx LANGUAGE
	{
		get { return m_Language; }
		set
		{
			m_Language = value;
			m_LanguageChosen = true;
		}
	}

	/// <summary>
	/// A device language the data does not support falls back to English (else the first one
	/// supported).
	/// </summary>
	public void ApplySupportLanguage(List<SystemLanguageEx> languages)
	{
		if (languages == null || languages.Count == 0 || languages.Contains(m_Language))
			return;

		m_Language = languages.Contains(SystemLanguageEx.English) ? SystemLanguageEx.English : languages[0];
	}

	public Font FONT
	{
		get
		{
			if (m_Font == null)
				m_Font = Resources.Load(FONT_PATH, typeof(Font)) as Font;
			return m_Font;
		}
	}

	//-----------------------------------------------
	// 플랫폼
	//-----------------------------------------------
	public int PLATFORM
	{
		get { return (int)Platforms.ANDROID; }
	}

	public string PLATFORM_NAME
	{
		get { return Platforms.ANDROID.ToString(); }
	}

	public string PLATFORM_ID
	{
		get { return m_PlatformID; }
		set
		{
			m_PlatformID = value ?? string.Empty;
			SaveConfig();
		}
	}

	public string GetPlatformDisplayID()
	{
		return m_PlatformID;
	}

	public string GUID
	{
		get { return m_GUID; }
	}

	public void NewMakeGUID()
	{
		m_GUID = Guid.NewGuid().ToString();
		SaveConfig();
	}

	//-----------------------------------------------
	// 포커스 스테이지: area -> [normal, master]; 0 when none was stored
	//-----------------------------------------------
	public int[] GetFocusStage(AreaItems area)
	{
		JSONNode focus = m_FocusStage[area.ToString()];
		return new int[] { focus[0].AsInt, focus[1].AsInt };
	}

	public void SetNormalFocusStage(AreaItems area, int stage)
	{
		SetFocusStage(area, 0, stage);
	}

	public void SetMasterFocusStage(AreaItems area, int stage)
	{
		SetFocusStage(area, 1, stage);
	}

	private void SetFocusStage(AreaItems area, int index, int stage)
	{
		int[] focus = GetFocusStage(area);
		focus[index] = stage;

		JSONArray node = new JSONArray();
		node.Add(focus[0].ToString());
		node.Add(focus[1].ToString());
		m_FocusStage[area.ToString()] = node;
		SaveConfig();
	}

	public void SetUpgradeLookStage(AreaItems area, int stage)
	{
		m_UpgradeLookStage[area.ToString()] = stage.ToString();
		SaveConfig();
	}

	//-----------------------------------------------
	// 코스튬 (the server's "equip")
	//-----------------------------------------------
	public void SetCostume(JSONNode equip)
	{
		if (equip == null)
			return;

		m_Costume = equip;
		SaveConfig();
	}

	/// <summary>
	/// The costume worn on the part: equip is {part: costume_id}, the part given by its number
	/// (0 dress, 1 hair, 2 eye, 3 doll) or its name. Empty when none is worn.
	/// </summary>
	public string GetCostume(CostumeParts part)
	{
		string id = m_Costume[((int)part).ToString()].Value;
		if (id.Length == 0)
			id = m_Costume[part.ToString()].Value;
		return id;
	}

	//-----------------------------------------------
	// 광고
	//-----------------------------------------------
	/// <summary>
	/// An ad was shown: the next one is offered after the ads cooldown (seconds, setting table).
	/// </summary>
	public void ShowAds()
	{
		m_AdsWatchTime = Extern.GetCurTime().AddSeconds(JsonParse.Instance.GetSettingValue(SettingType.AdsCoolTime));
		SaveConfig();
	}

	//-----------------------------------------------
	// 공유: each key (area_stage) is offered once; the first ask records it
	//-----------------------------------------------
	public bool IsDoneShare(string key)
	{
		if (m_ShareList.Contains(key))
			return true;

		m_ShareList.Add(key);
		SaveConfig();
		return false;
	}

	//-----------------------------------------------
	// GDPR
	//-----------------------------------------------
	public string AGREE_GDPR_VER
	{
		set
		{
			m_AgreeGDPRVer = value ?? string.Empty;
			SaveConfig();
		}
	}

	public string AGREE_TIME_FOR_GDPR
	{
		set
		{
			m_AgreeTimeForGDPR = value ?? string.Empty;
			SaveConfig();
		}
	}

	// Agreed when the agreed version is the current privacy policy version.
	public bool CheckGDPRAgree()
	{
		return !string.IsNullOrEmpty(m_AgreeGDPRVer) && m_AgreeGDPRVer.Equals(JsonParse.Instance.GetPrivacyPolicyVersion());
	}
}
