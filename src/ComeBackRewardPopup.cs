using UnityEngine;

/// <summary>
/// Tells a returning player about the comeback bonus; opened after the daily reward popup when the
/// daily reply carried comeback information.
/// </summary>
public class ComeBackRewardPopup : MonoBehaviour
{
	#region Singleton
	static ComeBackRewardPopup _instance = null;
	public static ComeBackRewardPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(ComeBackRewardPopup)) as ComeBackRewardPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("ComeBackRewardPopup");
					_instance = obj.AddComponent(typeof(ComeBackRewardPopup)) as ComeBackRewardPopup;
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
	UIWidget m_widgetBg;
	bool m_bClose = false;

	public void Init()
	{
		m_bClose = false;

		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, "EndOpen");
		}
	}

	void EndOpen() { }

	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load("Over100/WorldUI/ComeBackRewardPopup")) as GameObject;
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
				label.text = Extern.GetMsg("COMEBACK_REWARD_INFO");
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

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartCloseShow_GrowEdge(m_widgetBg.gameObject, gameObject, "Release");
		}
		else
		{
			Release();
		}
	}

	void Release()
	{
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
