/*
 * Base for one-message popups. Init resets the close guard, registers the popup with
 * PopupUIManager, builds the view from ViewPath under "UI Root" and grows it open from "Back". The
 * first OK or Close click removes the popup from the manager, runs the overridable Close and then
 * the callback. Close shrinks the view and then calls Release, which destroys both the view and
 * this object.
 */
using UnityEngine;

/// <summary>
/// A popup with one message: the view's "Back" widget grows open, "MsgLabel" shows the message and
/// "OkBtn" or "CloseBtn" closes it, then runs the callback given to Init, if any. Each message popup
/// names its view and its message.
/// </summary>
public abstract class MessagePopup : MonoBehaviour
{
	protected GameObject m_objPopup;
	UIWidget m_widgetBg;
	/// <summary>
	/// Set by the first click so that taps during the close animation do nothing; Init clears it.
	/// </summary>
	bool m_bClose = false;
	PopupCallBackFunc m_CallBackFunc = null;

	protected abstract string ViewPath { get; }
	protected abstract string Message { get; }

	protected virtual void OnDestroy()
	{
		m_objPopup = null;
	}

	public void Init()
	{
		Init(null);
	}

	public void Init(PopupCallBackFunc callBack)
	{
		m_bClose = false;
		m_CallBackFunc = callBack;

		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();

		if (m_widgetBg != null)
		{
			// "EndOpen" is passed as a string, so that method must keep its name.
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, "EndOpen");
		}
	}

	void EndOpen() { }

	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load(ViewPath)) as GameObject;
		// The scene needs an object named "UI Root"; if none exists, objParent is null and the
		// next line throws.
		GameObject objParent = GameObject.Find("UI Root");
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		UIWidget[] widgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if (widget.name.Equals("Back"))
			{
				m_widgetBg = widget;
				// Only the first "Back" widget found is animated.
				break;
			}
		}

		UILabel[] labels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("MsgLabel"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Message;
			}
		}

		UIButton[] buttons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("OkBtn") || button.name.Equals("CloseBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}

	void ClickClose()
	{
		if (m_bClose)
			return;
		m_bClose = true;

		Sound.Play(SND.SELECT_BT_SND);

		PopupUIManager.Instance.RemoveObject(gameObject);
		Close();

		if (m_CallBackFunc != null)
		{
			// The callback runs right after Close starts, so with the shrink animation the view is
			// still on screen when it runs.
			m_CallBackFunc();
		}
	}

	protected virtual void Close()
	{
		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartCloseShow_GrowEdge(m_widgetBg.gameObject, gameObject, "Release");
		}
		else
		{
			Release();
		}
	}

	protected void Release()
	{
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
