/*
 * Shows a notice popup in text or image form, with optional link and "don't show today" buttons.
 * InitText or InitImage stores the options, registers the host with PopupUIManager, builds the
 * matching Resources prefab under the UI Root, fills it and starts the open effect. On close, the
 * notice ID is saved through GameSetting when the check mark was ticked or the view type is ONCE.
 * The optional callback is then invoked, and the popup and its host are unregistered and
 * destroyed.
 */
using UnityEngine;

public class GameNoticePopup : MonoBehaviour
{
	#region Singleton
	static GameNoticePopup _instance = null;
	public static GameNoticePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(GameNoticePopup)) as GameNoticePopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("GameNoticePopup");
					_instance = obj.AddComponent(typeof(GameNoticePopup)) as GameNoticePopup;
				}
			}
			return _instance;
		}
	}
	void OnDestroy()
	{
		_instance = null;
		m_objPopup = null;
	}
	#endregion

	GameObject m_objPopup;
	/// <summary>
	/// Optional callback that ClickClose runs just before the popup is removed.
	/// </summary>
	PopupCallBackFunc _CallBackFunc;

	UILabel m_BSLabelTitle;
	UILabel m_BSLabelMessage;
	UIWidget m_BSWidgetBg;
	UILabel m_BSLabelLink;
	UISprite m_BSSprCheckMark;

	UITexture m_BSTexBg;

	/// <summary>
	/// ClickClose reads this to decide whether the ID is saved when the check mark is left
	/// unticked, and only ONCE saves it then.
	/// </summary>
	NOTICE_VIEW_TYPE m_BSViewType;
	bool m_isShowTodayButton;
	bool m_isShowLinkButton;
	string m_strLink = string.Empty;
	string m_strID = string.Empty;

	public void InitText(string Id, NOTICE_VIEW_TYPE ViewType, bool TodayShow, string Title, string Message, string Link, PopupCallBackFunc CallBack = null)
	{
		_CallBackFunc = CallBack;
		m_isShowTodayButton = TodayShow;
		// An empty Link hides the link button. These flags must be set before CreatePopup, because
		// it reads them to deactivate buttons.
		m_isShowLinkButton = true;
		if(Link.Length < 1)
		{
			m_isShowLinkButton = false;
		}
		m_strLink = Link;
		m_strID = Id;
		m_BSViewType = ViewType;
		PopupUIManager.Instance.AddPopup(this.gameObject);
		CreatePopup(true);

		SetMessage(Title, Message);

		InitEffect();
	}
	public void InitImage(string Id, NOTICE_VIEW_TYPE ViewType, bool TodayShow, Texture BgTexture, string Link, PopupCallBackFunc CallBack = null)
	{
		_CallBackFunc = CallBack;
		m_isShowTodayButton = TodayShow;

		m_strLink = Link;
		m_strID = Id;
		m_BSViewType = ViewType;
		PopupUIManager.Instance.AddPopup(this.gameObject);
		CreatePopup(false);

		// The notice image goes into the first UITexture that CreatePopup found in the image
		// prefab.
		m_BSTexBg.mainTexture = BgTexture;

		InitEffect();
	}

	void InitEffect()
	{
		UIWidget[] lstWidgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget BSSprTarget in lstWidgets)
		{
			if (BSSprTarget.name.Equals("Back"))
			{
				m_BSWidgetBg = BSSprTarget;

				// The Back widget is only located and stored. The effect is started on the host
				// object itself, with no callback name.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, null, string.Empty);
				break;
			}
		}
	}

	// 팝업생성
	void CreatePopup(bool IsText)
	{
		if(IsText)
		{
			m_objPopup = Instantiate(Resources.Load("Over100/UI/GameNoticePopup_Text")) as GameObject;
		}
		else
		{
			m_objPopup = Instantiate(Resources.Load("Over100/UI/GameNoticePopup_Image")) as GameObject;
		}
		
		GameObject objParent = GameObject.Find("UI Root");
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		// Takes the first UITexture in the hierarchy, and only InitImage uses it.
		m_BSTexBg = m_objPopup.GetComponentInChildren<UITexture>();

		UILabel[] lstLabels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel subLabel in lstLabels)
		{
			if (subLabel.name.Equals("TitleLabel"))
			{
				subLabel.trueTypeFont = Config.Instance.FONT;
				m_BSLabelTitle = subLabel;
			}
			else if (subLabel.name.Equals("MsgLabel"))
			{
				subLabel.trueTypeFont = Config.Instance.FONT;
				m_BSLabelMessage = subLabel;
			}
			else if (subLabel.name.Equals("LinkBtn"))
			{
				subLabel.trueTypeFont = Config.Instance.FONT;
				m_BSLabelLink = subLabel;
				m_BSLabelLink.text = "해당 페이지로 바로가기";
			}
			else if (subLabel.name.Equals("TitleText"))
			{
				subLabel.trueTypeFont = Config.Instance.FONT;
				subLabel.text = "알림";
			}
			else if (subLabel.name.Equals("TodayBtn"))
			{
				subLabel.trueTypeFont = Config.Instance.FONT;
				subLabel.text = "오늘 하루 보지 않기";
				// Moves this caption to a fixed local position, whatever the prefab layout is.
				subLabel.transform.localPosition = new Vector3(-162.7f, -489.29f, 0f);
			}
		}

		UISprite[] lstSprites = m_objPopup.GetComponentsInChildren<UISprite>();
		foreach (UISprite subSprite in lstSprites)
		{
			if (subSprite.name.Equals("CheckMark"))
			{
				m_BSSprCheckMark = subSprite;
				// Every popup starts with the mark in the unticked "check" state, and ClickToday
				// and ClickClose read this sprite name as the checkbox state.
				m_BSSprCheckMark.spriteName = "check";
				m_BSSprCheckMark.MakePixelPerfect();
			}
		}

		UIButton[] lstButtons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton subButton in lstButtons)
		{
			if(subButton.name.Equals("LinkBtn"))
			{
				subButton.onClick.Add(new EventDelegate(ClickLink));
				if(!m_isShowLinkButton)
				{
					subButton.gameObject.SetActive(false);
				}
			}
			else if (subButton.name.Equals("TodayBtn"))
			{
				subButton.onClick.Add(new EventDelegate(ClickToday));
				if (!m_isShowTodayButton)
				{
					subButton.gameObject.SetActive(false);
				}
			}
			else if (subButton.name.Equals("CloseBtn"))
			{
				subButton.onClick.Add(new EventDelegate(ClickClose));
			}
			else if (subButton.name.Equals("Bg"))
			{
				// Tapping the Bg button opens the same link as the link button does, and ClickLink
				// does nothing when the link is empty.
				subButton.onClick.Add(new EventDelegate(ClickLink));
			}
		}
	}

	void SetMessage(string Title, string Message)
	{
		m_BSLabelTitle.text = Title;
		m_BSLabelMessage.text = Message;
	}

	void ClickLink()
	{
		if(m_strLink.Length < 1)
		{
			return;
		}
		Application.OpenURL(m_strLink);
	}

	void ClickToday()
	{
		//체크
		if(m_BSSprCheckMark.spriteName.Equals("check"))
		{
			m_BSSprCheckMark.spriteName = "check2";
			m_BSSprCheckMark.MakePixelPerfect();

			ClickClose();
		}
		else//체크아닐때
		{
			m_BSSprCheckMark.spriteName = "check";
			m_BSSprCheckMark.MakePixelPerfect();
		}
	}

	void ClickClose()
	{
		// Closing without ticking saves the ID for a ONCE notice and saves nothing for a notice of
		// any other view type.
		if(m_BSSprCheckMark.spriteName.Equals("check"))
		{
			//오늘하루 보지않기 안누름
			//Once 인 경우만 저장
			if (m_BSViewType == NOTICE_VIEW_TYPE.ONCE)
			{
				GameSetting.Instance.SaveGameNoticeID(m_strID);
			}
		}
		else
		{
			//오늘하루 보지않기 누를 시 저장
			GameSetting.Instance.SaveGameNoticeID(m_strID);
		}

		Sound.Play(SND.SELECT_BT_SND, false, false);

		//만약 확인을 누른 콜벡이 등록되있으면 호출
		if(_CallBackFunc != null)
		{
			_CallBackFunc();
		}

		// Unregistering comes after the callback, so the callback runs while this popup is still
		// registered.
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Release();
	}

	//팝업 종료시에 실행
	void Release()
	{
		Destroy(m_objPopup);
		Destroy(this.gameObject);
	}
}
