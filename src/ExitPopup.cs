/*
 * Shows a yes/no confirmation for quitting the application. Init registers the host object with
 * PopupUIManager, builds the popup from a Resources prefab under the UI Root and starts the open
 * animation on its Container widget. Yes quits the application. No plays the select sound,
 * unregisters the popup and destroys both the prefab copy and the host. The host's OnDestroy then
 * clears the singleton, so the next Instance call finds or builds a fresh one.
 */
using UnityEngine;

public class ExitPopup : MonoBehaviour
{
	#region Singleton
	static ExitPopup _instance = null;
	public static ExitPopup Instance
	{
		get
		{
			if (!_instance)
			{
				// Looks for an existing copy in the scene first and creates a new host object only
				// when none is found.
				_instance = FindObjectOfType(typeof(ExitPopup)) as ExitPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("ExitPopup");
					_instance = obj.AddComponent(typeof(ExitPopup)) as ExitPopup;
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

	UILabel m_BSLabelMsg;
	UIWidget m_BSWidgetBg;

	public void Init()
	{
		// Registration happens before the popup is built, and ClickClose undoes it with
		// RemoveObject before Release destroys anything.
		PopupUIManager.Instance.AddPopup(this.gameObject);
		CreatePopup();

		UIWidget[] lstWidgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget BSSprTarget in lstWidgets)
		{
			if (BSSprTarget.name.Equals("Container"))
			{
				m_BSWidgetBg = BSSprTarget;

				PopupUIManager.Instance.StartOpenShow_GrowEdge(BSSprTarget.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}
	}

	void EndOpen() { }

	// 팝업생성
	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load("Over100/UI/ExitPopup")) as GameObject;
		GameObject objParent = GameObject.Find("UI Root");
		// Reparenting keeps the world scale, so the local scale is reset to 1 afterwards, and the
		// popup is placed 100 units above the root's center.
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);
		m_objPopup.transform.localPosition = new Vector3(0, 100f, 0);

		UILabel[] lstLabels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel subLabel in lstLabels)
		{
			if (subLabel.name.Equals("MsgLabel"))
			{
				subLabel.trueTypeFont = Config.Instance.FONT;
				m_BSLabelMsg = subLabel;
			}
		}
		// The prefab must hold a label named MsgLabel, or m_BSLabelMsg is still null here.
		m_BSLabelMsg.text = Extern.GetMsg("EXIT_QUESTION");

		UIButton[] lstButtons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton subButton in lstButtons)
		{
			if (subButton.name.Equals("NoBtn"))
			{
				subButton.onClick.Add(new EventDelegate(ClickNo));
			}
			else if (subButton.name.Equals("YesBtn"))
			{
				subButton.onClick.Add(new EventDelegate(ClickYes));
			}
		}
	}

	void ClickYes()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);

		Application.Quit();
	}

	void ClickNo()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);

		ClickClose();
	}

	void ClickClose()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);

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
