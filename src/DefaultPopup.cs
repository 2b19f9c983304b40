using UnityEngine;

/// <summary>
/// The common message box: an OK box or a Yes/No box. It is not a singleton; each caller adds one
/// to a new GameObject, so boxes can stack. The big variant uses a taller view for long texts.
/// The callbacks run when their button is pressed, after the box has left the popup manager.
/// </summary>
public class DefaultPopup : MonoBehaviour
{
	public UILabel labelMessage = null;

	private GameObject m_objPopup = null;
	private UIWidget m_widgetBg = null;

	private PopupCallBackFunc m_OkFunc = null;
	private PopupCallBackFunc m_YesFunc = null;
	private PopupCallBackFunc m_NoFunc = null;

	private bool m_bClose = false;

	void OnDestroy()
	{
		m_objPopup = null;
	}

	public void ShowOkBox(string Message, PopupCallBackFunc OkFunc = null, bool IsBig = false)
	{
		m_OkFunc = OkFunc;
		Show(Message, false, IsBig);
	}

	public void ShowYesNoBox(string Message, PopupCallBackFunc YesFunc, PopupCallBackFunc NoFunc = null, bool IsBig = false)
	{
		m_YesFunc = YesFunc;
		m_NoFunc = NoFunc;
		Show(Message, true, IsBig);
	}

	private void Show(string Message, bool IsYesNo, bool IsBig)
	{
		m_bClose = false;
		gameObject.name = "DefaultPopup";

		PopupUIManager.Instance.AddPopup(gameObject);

		CreatePopup(IsYesNo, IsBig);

		labelMessage.text = Message;

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, "EndOpen");
		}
	}

	void EndOpen() { }

	private void CreatePopup(bool IsYesNo, bool IsBig)
	{
		if (IsBig)
		{
			m_objPopup = Instantiate(Resources.Load("Over100/UI/DefaultBigPopup")) as GameObject;
		}
		else
		{
			m_objPopup = Instantiate(Resources.Load("Over100/UI/DefaultPopup")) as GameObject;
		}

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
			if (label.name.Equals("MsgLabel"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				labelMessage = label;
			}
		}

		// The view holds all three buttons; the box shows either OK or Yes and No.
		UIButton[] buttons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("OkBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickOk));
				button.gameObject.SetActive(!IsYesNo);
			}
			else if (button.name.Equals("YesBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickYes));
				button.gameObject.SetActive(IsYesNo);
			}
			else if (button.name.Equals("NoBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickNo));
				button.gameObject.SetActive(IsYesNo);
			}
		}
	}

	private void ClickOk()
	{
		Close(m_OkFunc);
	}

	private void ClickYes()
	{
		Close(m_YesFunc);
	}

	private void ClickNo()
	{
		Close(m_NoFunc);
	}

	private void Close(PopupCallBackFunc Func)
	{
		// A second press during the close animation is ignored, so a callback runs once.
		if (m_bClose)
			return;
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

		if (Func != null)
		{
			Func();
		}
	}

	void Release()
	{
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
