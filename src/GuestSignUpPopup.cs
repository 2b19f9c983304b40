using UnityEngine;

/// <summary>
/// Guest login confirmation of the global title: SIGN_UP for a new guest account, LOGIN when the
/// saved guest account is to be used again. OK goes on with the guest login of the title; Cancel
/// brings the terms back.
/// </summary>
public class GuestSignUpPopup : MonoBehaviour
{
	public enum E_GUEST_POPUP_TYPE
	{
		LOGIN,
		SIGN_UP,
	}

	private static GuestSignUpPopup _instance = null;

	private GameObject m_objPopup = null;
	private UIWidget m_widgetBg = null;
	private UILabel m_labelTitle = null;
	private UILabel m_labelMessage = null;
	private E_GUEST_POPUP_TYPE m_ePopupType = E_GUEST_POPUP_TYPE.SIGN_UP;
	private bool m_bClose = false;

	/// <summary>
	/// The first call builds the popup under "UI Root"; SetPopupType then fills and opens it.
	/// </summary>
	public static GuestSignUpPopup GetClass()
	{
		if (_instance == null)
		{
			GameObject obj = new GameObject("GuestSignUpPopup");
			_instance = obj.AddComponent<GuestSignUpPopup>();
			_instance.CreatePopup();
		}

		return _instance;
	}

	void OnDestroy()
	{
		_instance = null;
		m_objPopup = null;
	}

	private void CreatePopup()
	{
		PopupUIManager.Instance.AddPopup(gameObject);

		m_objPopup = Instantiate(Resources.Load("Over100/UI/GuestSignUpPopup")) as GameObject;
		GameObject objParent = GameObject.Find("UI Root");
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		UIWidget[] widgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if (widget.name.Equals("Back"))
			{
				m_widgetBg = widget;
				break;
			}
		}

		UILabel[] labels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("TitleLabel"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				m_labelTitle = label;
			}
			else if (label.name.Equals("MsgLabel"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				m_labelMessage = label;
			}
		}

		UIButton[] buttons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("OkBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickOk));
			}
			else if (button.name.Equals("CancelBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickCancel));
			}
		}

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, null);
		}
	}

	public void SetPopupType(E_GUEST_POPUP_TYPE type)
	{
		m_ePopupType = type;

		switch (m_ePopupType)
		{
			case E_GUEST_POPUP_TYPE.LOGIN:
				m_labelTitle.text = Extern.GetMsg("GUEST_LOGIN_TITLE");
				m_labelMessage.text = string.Format(Extern.GetMsg("GUEST_LOGIN_INFO"), GameSetting.Instance.Email);
				break;
			case E_GUEST_POPUP_TYPE.SIGN_UP:
				m_labelTitle.text = Extern.GetMsg("GUEST_SIGN_UP_TITLE");
				m_labelMessage.text = Extern.GetMsg("GUEST_SIGN_UP_INFO");
				break;
		}
	}

	private void ClickOk()
	{
		if (Close() == false)
			return;

		// GoGuestLogin is private to the title, so it is reached by name.
		GlobalTitleManager.Instance.SendMessage("GoGuestLogin");
	}

	private void ClickCancel()
	{
		if (Close() == false)
			return;

		if (GlobalTermsManager.IsCreatedInstance())
		{
			GlobalTermsManager.Instance.ShowTerms(true);
		}
	}

	private bool Close()
	{
		if (m_bClose)
			return false;
		m_bClose = true;

		Sound.Play(SND.SELECT_BT_SND);

		PopupUIManager.Instance.RemoveObject(gameObject);

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartCloseShow_GrowEdge(m_widgetBg.gameObject, gameObject, "Release");
		}
		else
		{
			Release();
		}
		return true;
	}

	void Release()
	{
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
