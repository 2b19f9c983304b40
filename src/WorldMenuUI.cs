using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The world map's button bar: options, mail, friends, album, quests, the daily TV ads, Google Play, and the two
/// arrows that fling the camera. Each button keeps a new mark that the rest of the game refreshes
/// through the Check/Refresh/Update calls. The world's root makes it with Init; the money bar is
/// the separate UserMoneyUI.
/// </summary>
public class WorldMenuUI : MonoBehaviour
{
	private static WorldMenuUI _instance = null;
	public static WorldMenuUI Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(WorldMenuUI)) as WorldMenuUI;

				if (!_instance)
				{
					var obj = new GameObject("WorldMenuUI");
					_instance = obj.AddComponent(typeof(WorldMenuUI)) as WorldMenuUI;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}

		return true;
	}

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	/// <summary>
	/// How close to the map's scroll limit the camera may come before that side's arrow hides.
	/// </summary>
	private const int ARROW_MARGIN = 10;
	private const int SCROLL_EDGE = 200;

	private GameObject objPrefab = null;

	private UIButton btnFriends = null;
	private UIButton btnGoogle = null;
	private UIButton btnLeftArrow = null;
	private UIButton btnRightArrow = null;

	private GameObject objMailNew = null;
	private GameObject objFriendsNew = null;
	private GameObject objAlbumNew = null;
	private GameObject objQuestIcon = null;
	private UILabel labelQuestCount = null;

	/// <summary>
	/// Instantiates the bar under "UI Root", binds its buttons and sets every mark.
	/// </summary>
	public void Init()
	{
		objPrefab = Instantiate(Resources.Load("Over100/WorldUI/WorldMenuUI")) as GameObject;
		GameObject uiRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = uiRoot.transform;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);

		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("OptionBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickOption));
			}
			else if (button.name.Equals("MailBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickMail));
			}
			else if (button.name.Equals("FriendsBtn"))
			{
				btnFriends = button;
				button.onClick.Add(new EventDelegate(ClickFriends));
			}
			else if (button.name.Equals("AlbumBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickAlbum));
			}
			else if (button.name.Equals("QuestBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickQuest));
			}
			else if (button.name.Equals("AdsBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickAds));
			}
			else if (button.name.Equals("GoogleBtn"))
			{
				btnGoogle = button;
				button.onClick.Add(new EventDelegate(ClickGoogle));
			}
			else if (button.name.Equals("LeftArrow"))
			{
				btnLeftArrow = button;
				button.onClick.Add(new EventDelegate(ClickLeftArrow));
			}
			else if (button.name.Equals("RightArrow"))
			{
				btnRightArrow = button;
				button.onClick.Add(new EventDelegate(ClickRightArrow));
			}
		}

		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			if (sprite.name.Equals("MailNew"))
			{
				objMailNew = sprite.gameObject;
			}
			else if (sprite.name.Equals("FriendsNew"))
			{
				objFriendsNew = sprite.gameObject;
			}
			else if (sprite.name.Equals("AlbumNew"))
			{
				objAlbumNew = sprite.gameObject;
			}
			else if (sprite.name.Equals("QuestIcon"))
			{
				objQuestIcon = sprite.gameObject;
			}
		}

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("QuestCount"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				labelQuestCount = label;
			}
		}

		ChangeFreindsButtonImage();
		ChangeGoogleButtonImage();
		CheckNewMail();
		CheckNewMark();
		RefreshAlbumNewMark();
		UpdateQuestBtn();
		EnableArrow(true);
	}

	/// <summary>
	/// Hides the whole bar while a full-screen popup (the lucky ball, the pets) covers the world.
	/// </summary>
	public void IsShow(bool show)
	{
		if (objPrefab == null)
			return;

		objPrefab.SetActive(show);
	}

	//---------------------------------------------------------
	// Marks
	//---------------------------------------------------------

	/// <summary>
	/// New mail: an operator mail not yet read, or a story message not yet opened.
	/// </summary>
	public void CheckNewMail()
	{
		if (objMailNew == null)
			return;

		bool isNew = false;

		List<OperaterMail> mails = OperaterMailManager.Instance.m_OperaterMail;
		for (int i = 0; i < mails.Count; ++i)
		{
			if (mails[i].isNew)
			{
				isNew = true;
				break;
			}
		}

		if (!isNew)
		{
			List<MailData> messages = ModelManager.Instance.GetMailManager().GetLocalMailList();
			for (int i = 0; i < messages.Count; ++i)
			{
				if (!messages[i].IsChecked)
				{
					isNew = true;
					break;
				}
			}
		}

		objMailNew.SetActive(isNew);
	}

	/// <summary>
	/// Friends mark: a friend (known or not) has sent gifts waiting to be received.
	/// </summary>
	public void CheckNewMark()
	{
		if (objFriendsNew == null)
			return;

		bool isNew = false;

		foreach (ObnenixFriend friend in ObnenixSDKManager.Instance.myFriendDic.Values)
		{
			if (friend.Gift > 0)
			{
				isNew = true;
				break;
			}
		}

		if (!isNew)
		{
			foreach (ObnenixFriend friend in ObnenixSDKManager.Instance.myUnknownFriendDic.Values)
			{
				if (friend.Gift > 0)
				{
					isNew = true;
					break;
				}
			}
		}

		objFriendsNew.SetActive(isNew);
	}

	public void RefreshAlbumNewMark()
	{
		if (objAlbumNew == null)
			return;

		objAlbumNew.SetActive(ModelManager.Instance.GetScenarioData().CheckNewStoryForTotal());
	}

	/// <summary>
	/// The quest button counts the quests under way (open or complete); its icon shows while a
	/// complete quest waits for its reward.
	/// </summary>
	public void UpdateQuestBtn()
	{
		int open = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.NotEnought).Count;
		int complete = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete).Count;

		if (labelQuestCount != null)
		{
			labelQuestCount.text = (open + complete).ToString();
		}

		if (objQuestIcon != null)
		{
			objQuestIcon.SetActive(complete > 0);
		}
	}

	/// <summary>
	/// The player is opening a quest, so the waiting-quest icon is taken down until the next
	/// update.
	/// </summary>
	public void CheckCloseQuestIcon()
	{
		if (objQuestIcon != null)
		{
			objQuestIcon.SetActive(false);
		}
	}

	/// <summary>
	/// The friends button is lit while the player is logged in, the only state in which friends
	/// exist.
	/// </summary>
	public void ChangeFreindsButtonImage()
	{
		if (btnFriends == null)
			return;

		if (ObnenixSDKManager.Instance.Login)
		{
			btnFriends.normalSprite = "friends_on_ko";
		}
		else
		{
			btnFriends.normalSprite = "friends_off_ko";
		}
	}

	/// <summary>
	/// Google Play is offered to logged-in players only, as in the option popup.
	/// </summary>
	public void ChangeGoogleButtonImage()
	{
		if (btnGoogle == null)
			return;

		btnGoogle.gameObject.SetActive(ObnenixSDKManager.Instance.Login);

		if (GooglePlayManager.Instance.IsLogin())
		{
			btnGoogle.normalSprite = "google_on_ko";
		}
		else
		{
			btnGoogle.normalSprite = "google_off_ko";
		}
	}

	/// <summary>
	/// With enable set each arrow shows only while the camera can still move that way.
	/// </summary>
	public void EnableArrow(bool enable)
	{
		if (btnLeftArrow == null || btnRightArrow == null)
			return;

		if (!enable)
		{
			btnLeftArrow.gameObject.SetActive(false);
			btnRightArrow.gameObject.SetActive(false);
			return;
		}

		float x = ScrollCameraManager.Instance.transform.position.x;
		int mapSize = ScrollCameraManager.Instance.GetMapSize();

		btnLeftArrow.gameObject.SetActive(x > SCROLL_EDGE + ARROW_MARGIN);
		btnRightArrow.gameObject.SetActive(x < mapSize - SCROLL_EDGE - ARROW_MARGIN);
	}

	//---------------------------------------------------------
	// Buttons
	//---------------------------------------------------------

	/// <summary>
	/// Buttons work only when no popup blocks them and the tutorial (if any) points at them.
	/// </summary>
	private bool CanClick(string name)
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return false;

		if (WorldManager.Instance.m_bEnableClick == false)
			return false;

		return UITutorialManager.Instance.IsButtonDown(name);
	}

	private void ClickOption()
	{
		if (!CanClick("OptionBtn"))
			return;

		Sound.Play(SND.SELECT_BT_SND);
		OptionPopup.Instance.Init();
	}

	private bool m_bSendPostMail = false;

	/// <summary>
	/// The mailbox opens on the mail list as the server has it now (POST_MAIL: ModelManager hands
	/// post_data to the mail tab); a refusal is shown by ModelManager and the mailbox stays shut.
	/// </summary>
	private void ClickMail()
	{
		if (!CanClick("MailBtn"))
			return;

		if (m_bSendPostMail)
			return;
		m_bSendPostMail = true;

		Sound.Play(SND.SELECT_BT_SND);

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.DoneFun = RecvPostMailPacket;
		request.m_nCmd = Cmds.POST_MAIL;
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvPostMailPacket(SimpleJSON.JSONNode response, Errors error)
	{
		m_bSendPostMail = false;
		if (error != Errors.NO_ERROR || MailPopup.IsCreatedInstance())
			return;

		CheckNewMail();

		MailPopup.Instance.Init(0);
	}

	private void ClickFriends()
	{
		if (!CanClick("FriendsBtn"))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		if (ObnenixSDKManager.Instance.Login == false)
		{
			GameExtern.OkBox(Extern.GetMsg("LET_IS_LOGIN_OBNENIX"), null);
			return;
		}

		// Waiting gifts open the receive page first.
		if (objFriendsNew != null && objFriendsNew.activeSelf)
		{
			FriendsPopupBase.Instance.Init(FriendsPopupKind.GIFT_RECEIVE);
		}
		else
		{
			FriendsPopupBase.Instance.Init(FriendsPopupKind.GIFT_SEND);
		}
	}

	private void ClickAlbum()
	{
		if (!CanClick("AlbumBtn"))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		if (ScenarioPopup.IsCreatedInstance() == false)
		{
			ScenarioPopup.Instance.Init(ScenarioTapKind.Episode);
		}
	}

	/// <summary>
	/// Opens the quest waiting for its reward, else the oldest quest under way.
	/// </summary>
	private void ClickQuest()
	{
		if (!CanClick("QuestBtn"))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		List<GuestQuestStruct> quests = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete);
		if (quests.Count <= 0)
		{
			quests = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.NotEnought);
		}

		if (quests.Count <= 0)
		{
			DefaultToast.Instance.Init(Extern.GetMsg("NO_QUEST"), 2f, 0, 0);
			return;
		}

		QuestPopupManager.Instance.InitQuestManager(quests[0]);
	}

	/// <summary>
	/// The daily TV ads: up to five a day (UserData.GetTvCount of them watched).
	/// </summary>
	private void ClickAds()
	{
		if (!CanClick("AdsBtn"))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		if (DailyAdsPopup.IsCreatedInstance() == false)
		{
			DailyAdsPopup.Instance.Init();
		}
	}

		private void ClickGoogle()
	{
		if (!CanClick("GoogleBtn"))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		if (GooglePlayManager.Instance.IsLogin())
		{
			GooglePlayManager.Instance.ShowAchievementsUI();
		}
		else
		{
			GooglePlayManager.Instance.Login(DoneGoogleLogin);
		}
	}

	private void DoneGoogleLogin(bool result)
	{
		ChangeGoogleButtonImage();
	}

	private void ClickLeftArrow()
	{
		if (!CanClick("LeftArrow"))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		if (ScrollCameraManager.Instance.SetPower(CAMERA_DIR.LEFT))
		{
			EnableArrow(true);
		}
	}

	private void ClickRightArrow()
	{
		if (!CanClick("RightArrow"))
			return;

		Sound.Play(SND.SELECT_BT_SND);

		if (ScrollCameraManager.Instance.SetPower(CAMERA_DIR.RIGHT))
		{
			EnableArrow(true);
		}
	}
}
