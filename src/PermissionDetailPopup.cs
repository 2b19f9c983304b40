using UnityEngine;

/// <summary>
/// Shown at the title when permissions were refused for good: it tells the player to allow them in
/// the app settings. The texts come from the local message table.
/// </summary>
public class PermissionDetailPopup : MonoBehaviour
{
	#region Singleton
	static PermissionDetailPopup _instance = null;
	public static PermissionDetailPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PermissionDetailPopup)) as PermissionDetailPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("PermissionDetailPopup");
					_instance = obj.AddComponent(typeof(PermissionDetailPopup)) as PermissionDetailPopup;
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
	PopupCallBackFunc _CallBackFunc = null;

	/// <summary>
	/// The callback runs when OK is pressed; the title then opens the app settings and restarts.
	/// </summary>
	public void Init(PopupCallBackFunc CallBack)
	{
		m_bClose = false;
		_CallBackFunc = CallBack;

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
		m_objPopup = Instantiate(Resources.Load("Over100/UI/PermissionDetailPopup")) as GameObject;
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
				label.text = Extern.GetMsgFromLocal("PERMISSION_DETAIL_INFO");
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

		if (_CallBackFunc != null)
		{
			_CallBackFunc();
		}
	}

	void Release()
	{
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
