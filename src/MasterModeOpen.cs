using UnityEngine;

/// <summary>
/// Announces, over the result screen of the Game scene, that the last normal stage of the area got
/// its first star and the master mode is open. Closing it fades out and returns to the stage menu,
/// as the result screen does otherwise.
/// </summary>
public class MasterModeOpen : MonoBehaviour
{
	#region Singleton
	static MasterModeOpen _instance = null;
	public static MasterModeOpen Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeOpen)) as MasterModeOpen;

				if (!_instance)
				{
					GameObject obj = new GameObject("MasterModeOpen");
					_instance = obj.AddComponent(typeof(MasterModeOpen)) as MasterModeOpen;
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
		m_objPopup = Instantiate(Resources.Load("Over100/StageUI/MasterModeOpen")) as GameObject;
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
				label.text = Extern.GetMsg("MASTER_MODE_OPEN");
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

		// The same 1 s black fade as the result screen, then the scene changes.
		FadeInOut.Instance.StartAlphaFade(Color.black, false, 1.0f, 0.0f, null);
		Invoke("GoStageScene", 1.0f);
	}

	void GoStageScene()
	{
		Destroy(m_objPopup);
		Destroy(gameObject);

		Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
	}
}
