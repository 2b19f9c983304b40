using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// What the player is doing now: the area (theme), the normal/master stage, the game mode, the
/// items chosen for the next stage, the stars of each theme, the friend maps and the character
/// (Norma) shown in popups. Its static helpers open the system boxes: OkBox through SystemPopup,
/// ConfirmBox/ConfirmBigBox through DefaultPopup's yes/no box. Persistent.
/// </summary>
public class GameExtern : MonoBehaviour
{
	private static GameExtern _instance = null;
	public static GameExtern Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(GameExtern)) as GameExtern;
				if (!_instance)
				{
					GameObject obj = new GameObject("GameExtern");
					_instance = obj.AddComponent(typeof(GameExtern)) as GameExtern;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	// The ranking event has five stages per area.
	private const int MAX_RANKING_STAGE = 5;
	private const string MONEY_EFFECT_PATH = "Prefabs/Effect/InGameMoneyEffect";

	private AreaItems m_AreaItem = AreaItems.NONE;
	private int m_NormalStage = 1;
	private int m_MasterStage = 1;
	private Dictionary<AreaItems, int> m_ThemeStar = new Dictionary<AreaItems, int>();
	private List<AreaItems> m_ThemaSeq = null;
	private NormaSkinManager m_NormaSkin = null;

	public GameMode m_GameMode = GameMode.NORMAL;
	public bool m_IsUpgradeShop = false;

	// 스테이지에 가지고 들어가는 아이템
	public List<InGameItems> m_UseItemList = new List<InGameItems>();
	public string m_szUseOnceItem = string.Empty;
	public string m_szUseFreeItem = string.Empty;

	// 친구 목록
	public FacebookFriendMap m_FaceBookFriend = null;
	public ObnenixFriendMap m_ObnenixFriend = null;

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	//-----------------------------------------------
	// 시스템 팝업
	//-----------------------------------------------
	public static void OkBox(string message, PopupCallBackFunc callback = null)
	{
		SystemPopup.Instance.Init(message, callback);
	}

	public static void ConfirmBox(string message, PopupCallBackFunc yes, PopupCallBackFunc no = null)
	{
		DefaultPopup popup = new GameObject("DefaultPopup").AddComponent<DefaultPopup>();
		popup.ShowYesNoBox(message, yes, no, false);
	}

	public static void ConfirmBigBox(string message, PopupCallBackFunc yes, PopupCallBackFunc no = null)
	{
		DefaultPopup popup = new GameObject("DefaultPopup").AddComponent<DefaultPopup>();
		popup.ShowYesNoBox(message, yes, no, true);
	}

	//-----------------------------------------------
	// UI 도우미
	//-----------------------------------------------
	/// <summary>
	/// Puts the texture on the UITexture at percent of the texture's size (a texture without a
	/// size keeps the widget's size) and sets the widget's alpha (at most 1).
	/// </summary>
	public static void ChangeUITextures(UITexture uiTexture, Texture texture, float percent, float alpha)
	{
		if (uiTexture == null)
			return;

		uiTexture.mainTexture = texture;
		if (texture != null && texture.width > 0 && texture.height > 0)
		{
			uiTexture.width = Mathf.RoundToInt(texture.width * percent);
			uiTexture.height = Mathf.RoundToInt(texture.height * percent);
		}
		uiTexture.alpha = Mathf.Clamp01(alpha);
	}

	/// <summary>
	/// The stuff as the running shop's machines know it (GameManager's InfoManager).
	/// </summary>
	public static StuffInfo InputSutff(StuffItems item)
	{
		return GameManager.Instance.m_Info.GetInfo(item);
	}

	/// <summary>
	/// A "+n" money burst at pos (under parent, else under "UI Root").
	/// </summary>
	public InGameMoney CreateInGameMoneyEffect(MoneyTypes type, int count, Vector3 pos, Transform parent = null)
	{
		GameObject obj = Instantiate(Resources.Load(MONEY_EFFECT_PATH)) as GameObject;
		InGameMoney money = obj.GetComponent<InGameMoney>();
		if (money == null)
			money = obj.AddComponent<InGameMoney>();

		money.Init(type, count, pos, parent);
		return money;
	}

	public string GetRemainingTime(TimeSpan time)
	{
		return Extern.GetStringTime((int)time.TotalSeconds, true);
	}

	//-----------------------------------------------
	// 노르마 (the character shown in popups); made again after the title deleted it
	//-----------------------------------------------
	public NormaSkinManager m_Norma
	{
		get
		{
			if (m_NormaSkin == null)
			{
				GameObject obj = new GameObject("Norma");
				m_NormaSkin = obj.AddComponent<NormaSkinManager>();
				DontDestroyOnLoad(obj);
			}
			return m_NormaSkin;
		}
		set
		{
			m_NormaSkin = value;
		}
	}

	//-----------------------------------------------
	// 지역, 스테이지, 모드
	//-----------------------------------------------
	public AreaItems AreaItem
	{
		get { return m_AreaItem; }
		set { m_AreaItem = value; }
	}

	public string GetAreaString()
	{
		return m_AreaItem.ToString();
	}

	public int NormalStage
	{
		get { return m_NormalStage; }
		set { m_NormalStage = value; }
	}

	public int MasterStage
	{
		get { return m_MasterStage; }
		set { m_MasterStage = value; }
	}

	/// <summary>
	/// The ranking stage of the area: the one after the last stage played in the ranking event
	/// (stages are 1 to 5).
	/// </summary>
	public int RankingStage
	{
		get
		{
			// In the Game scene it stays the stage being played, though the stage's end has
			// already recorded it as played.
			bool playing = Extern.m_CurScene == SCENE.GAME && m_GameMode == GameMode.RANKING;
			if (playing && m_PlayingRankingStage > 0)
				return m_PlayingRankingStage;
			int stage = 1;
			RankingUserInfoArea info = RankingEvent.Instance.GeRankingUserInfoArea(m_AreaItem);
			if (info != null && info.m_dicRankingIserInfoStage != null)
			{
				foreach (KeyValuePair<int, RankingUserInfoStage> played in info.m_dicRankingIserInfoStage)
				{
					if (played.Key + 1 > stage)
						stage = played.Key + 1;
				}
			}
			// After a full run the next one starts from the first stage again.
			if (stage > MAX_RANKING_STAGE)
				stage = 1;
			m_PlayingRankingStage = playing ? stage : 0;
			return stage;
		}
	}

	// The ranking stage that the Game scene plays (0 outside it).
	private int m_PlayingRankingStage = 0;

	public bool IsNormalMode
	{
		get { return m_GameMode == GameMode.NORMAL; }
	}

	public bool IsMasterMode
	{
		get { return m_GameMode == GameMode.MASTER; }
	}

	// The stage of the current mode.
	public int GetStage()
	{
		switch (m_GameMode)
		{
			case GameMode.MASTER:	return m_MasterStage;
			case GameMode.RANKING:	return RankingStage;
			default:				return m_NormalStage;
		}
	}

	public void SetAreaInfo(string area, int normal_stage, int master_stage)
	{
		if (Enum.IsDefined(typeof(AreaItems), area))
			m_AreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), area);
		m_NormalStage = normal_stage;
		m_MasterStage = master_stage;
	}

	// 스페셜 프로모션 (the server's special_promotion_item)
	public InappShopV2 SpecialPromotion
	{
		get;
		set;
	}

	//-----------------------------------------------
	// 테마 순서: the themes numbered 1, 2, 3 ... without a gap (not NONE, nor the ranking area A_1001)
	//-----------------------------------------------
	public List<AreaItems> ThemaSeq
	{
		get
		{
			if (m_ThemaSeq == null)
			{
				m_ThemaSeq = new List<AreaItems>();
				for (int number = 1; Enum.IsDefined(typeof(AreaItems), number); number++)
				{
					m_ThemaSeq.Add((AreaItems)number);
				}
			}
			return m_ThemaSeq;
		}
	}

	// 1-based position of the theme, e.g. "3.Bakery".
	public int GetThemaIndex(AreaItems area)
	{
		return ThemaSeq.IndexOf(area) + 1;
	}

	// The theme before it (NONE for the first theme).
	public AreaItems GetPreviousThemaID(AreaItems area)
	{
		int index = ThemaSeq.IndexOf(area);
		if (index <= 0)
			return AreaItems.NONE;
		return ThemaSeq[index - 1];
	}

	public string GetThemaName(AreaItems area)
	{
		return Extern.GetMsg("THEMA_NAME_" + area.ToString());
	}

	//-----------------------------------------------
	// 테마 별 (stars of each theme)
	//-----------------------------------------------
	public int GetThemeStar(AreaItems area)
	{
		int star;
		return m_ThemeStar.TryGetValue(area, out star) ? star : 0;
	}

	public void SetThemeStar(AreaItems area, int star)
	{
		m_ThemeStar[area] = star;
	}

	// The server's user_star_cnt: {"A_0003": 12, ...}
	public void SetThemeStar(JSONNode stars)
	{
		foreach (string key in stars.Keys)
		{
			if (!Enum.IsDefined(typeof(AreaItems), key))
				continue;
			m_ThemeStar[(AreaItems)Enum.Parse(typeof(AreaItems), key)] = stars[key].AsInt;
		}
	}

	public void ClearThemeStar()
	{
		m_ThemeStar.Clear();
	}
}
