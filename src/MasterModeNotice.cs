using UnityEngine;

/// <summary>
/// Notice shown when the mode button is pressed before every normal stage of the area has a star;
/// {0} of the message is the number of normal stages.
/// </summary>
public class MasterModeNotice : MonoBehaviour
{
	#region Singleton
	static MasterModeNotice _instance = null;
	public static MasterModeNotice Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeNotice)) as MasterModeNotice;

				if (!_instance)
				{
					GameObject obj = new GameObject("MasterModeNotice");
					_instance = obj.AddComponent(typeof(MasterModeNotice)) as MasterModeNotice;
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
		m_objPopup = Instantiate(Resources.Load("Over100/StageUI/MasterModeNotice")) as GameObject;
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
				label.text = string.Format(Extern.GetMsg("MASTER_MODE_NOTICE"), JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem));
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
