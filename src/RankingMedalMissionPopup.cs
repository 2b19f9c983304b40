using UnityEngine;

/// <summary>
/// Medal mission popup of the ranking event: the player's medal count and the mission steps just
/// reached. Opened from the lobby's medal button, or after a ranking stage when new steps were
/// reached; in the Game scene closing it goes on to the ranking lobby.
/// </summary>
public class RankingMedalMissionPopup : MonoBehaviour
{
	private static RankingMedalMissionPopup _instance = null;

	private UILabel m_labelTitleF = null;
	private UILabel m_labelTitleB = null;
	private UILabel m_labelInfo = null;
	private UILabel m_labelMedalCount = null;
	private UILabel m_labelNewStep = null;
	private UIButton m_btnExit = null;

	private bool m_bClose = false;

	/// <summary>
	/// The first call loads the prefab from the "ranking" bundle and parents it under "UI Root";
	/// the prefab carries this component, whose Awake builds the popup.
	/// </summary>
	public static RankingMedalMissionPopup GetClass()
	{
		if (_instance == null)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingMedalMissionPopup");
			GameObject obj = (GameObject)Instantiate(prefab);

			_instance = obj.GetComponent<RankingMedalMissionPopup>();

			GameObject uiroot = GameObject.Find("UI Root");
			obj.transform.parent = uiroot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		return _instance;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Awake()
	{
		_instance = this;
		InitData();
	}

	void InitData()
	{
		PopupUIManager.Instance.AddPopup(this.gameObject);

		m_labelTitleF = transform.Find("BasePanel/Label_Title_Front").gameObject.GetComponent<UILabel>();
		m_labelTitleF.trueTypeFont = Config.Instance.FONT;
		m_labelTitleF.text = Extern.GetMsg("RANKING_MEDAL_MISSION_MENT1");
		m_labelTitleB = transform.Find("BasePanel/Label_Title_Back").gameObject.GetComponent<UILabel>();
		m_labelTitleB.trueTypeFont = Config.Instance.FONT;
		m_labelTitleB.text = Extern.GetMsg("RANKING_MEDAL_MISSION_MENT1");

		m_labelInfo = transform.Find("BasePanel/Label_Info").gameObject.GetComponent<UILabel>();
		m_labelInfo.trueTypeFont = Config.Instance.FONT;
		m_labelInfo.text = Extern.GetMsg("RANKING_MEDAL_MISSION_MENT2");

		m_labelMedalCount = transform.Find("BasePanel/Label_MedalCount").gameObject.GetComponent<UILabel>();
		m_labelMedalCount.trueTypeFont = Config.Instance.FONT;
		int medal = 0;
		if (RankingEvent.Instance.m_myLeaderBoardInfo != null)
		{
			medal = RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount;
		}
		m_labelMedalCount.text = Extern.GetByTheThousands(medal);

		// The last (highest) step reached by the last ranking stage; none when opened from the lobby button.
		m_labelNewStep = transform.Find("BasePanel/Label_NewStep").gameObject.GetComponent<UILabel>();
		m_labelNewStep.trueTypeFont = Config.Instance.FONT;
		int newStep = 0;
		if (Extern.m_CurScene == SCENE.GAME && RankingEvent.Instance.m_listNowMedalMissionStepInfo != null && RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0)
		{
			newStep = RankingEvent.Instance.m_listNowMedalMissionStepInfo[RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count - 1];
		}
		m_labelNewStep.text = newStep > 0 ? string.Format(Extern.GetMsg("RANKING_MEDAL_MISSION_MENT3"), newStep) : string.Empty;

		m_btnExit = transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		m_btnExit.onClick.Add(new EventDelegate(ClickClose));

		PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject, null);
	}

	public void ClickClose()
	{
		if (m_bClose)
			return;
		m_bClose = true;

		Sound.Play(SND.SELECT_BT_SND, false, false);

		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Destroy(this.gameObject);

		// After a ranking stage the result chain ends here and goes on to the lobby.
		if (Extern.m_CurScene == SCENE.GAME)
		{
			Extern.GoScene(SCENE.RANKING_LOBBY, SCENE.GAME);
		}
	}
}
