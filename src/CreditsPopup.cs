using UnityEngine;

/// <summary>
/// The credits text, opened from the option popup.
/// </summary>
public class CreditsPopup : MonoBehaviour
{
	#region Singleton
	static CreditsPopup _instance = null;
	public static CreditsPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(CreditsPopup)) as CreditsPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("CreditsPopup");
					_instance = obj.AddComponent(typeof(CreditsPopup)) as CreditsPopup;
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
		m_objPopup = Instantiate(Resources.Load("Over100/OptionUI/CreditsPopup")) as GameObject;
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
				label.text = Extern.GetMsg("CREDITS");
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
