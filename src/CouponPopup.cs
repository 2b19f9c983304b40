/*
 * Init registers the popup with PopupUIManager, builds the prefab under UI Root, fills the input
 * and plays the grow-in on the "Back" widget. OK trims the input, refuses an empty code with a
 * message box, and otherwise sends a REWARD_CODE request through VirtualServer.
 * RecvRewardCodePacket refreshes the money bar, loads any mailed gifts, shows a toast and closes
 * on success, or shows a failure box. Two flags gate both buttons, so a code cannot be sent twice
 * and the popup cannot close while a reply is pending.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Coupon entry, opened from the option popup. The player types a reward code and OK sends it to
/// the server (REWARD_CODE); the server adds the reward to the user, and a reward that comes as
/// mail lands in the mailbox.
/// </summary>
public class CouponPopup : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Instance finds a CouponPopup in the scene or adds one to a new object; OnDestroy clears the
	/// reference so the next call makes a fresh one.
	/// </summary>
	static CouponPopup _instance = null;
	public static CouponPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(CouponPopup)) as CouponPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("CouponPopup");
					_instance = obj.AddComponent(typeof(CouponPopup)) as CouponPopup;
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
	UIInput m_inputCode;
	/// <summary>
	/// Set once closing starts; every button does nothing after that.
	/// </summary>
	bool m_bClose = false;
	/// <summary>
	/// True from sending the code until the reply arrives, so OK and close are refused during that
	/// time.
	/// </summary>
	bool m_bWaitServerResponse = false;

	/// <summary>
	/// Code is put in the input field; an empty string leaves it for the player to fill.
	/// </summary>
	public void Init(string Code)
	{
		m_bClose = false;
		m_bWaitServerResponse = false;

		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();

		if (m_inputCode != null)
		{
			m_inputCode.value = Code;
		}

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, "EndOpen");
		}
	}

	void EndOpen() { }

	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load("Over100/OptionUI/CouponPopup")) as GameObject;
		GameObject objParent = GameObject.Find("UI Root");
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		UIWidget[] widgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			// Only the first widget named "Back" is kept; the open and close animations run on it.
			if (widget.name.Equals("Back"))
			{
				m_widgetBg = widget;
				break;
			}
		}

		m_inputCode = m_objPopup.GetComponentInChildren<UIInput>();

		UILabel[] labels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("MsgLabel"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("COUPON_INFO");
			}
		}

		UIButton[] buttons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("OkBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickOk));
			}
			else if (button.name.Equals("CloseBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}

	void ClickOk()
	{
		if (m_bClose || m_bWaitServerResponse)
			return;

		Sound.Play(SND.SELECT_BT_SND);

		// Trimming makes a code of only spaces count as empty.
		string code = (m_inputCode != null && m_inputCode.value != null) ? m_inputCode.value.Trim() : string.Empty;
		if (code.Length == 0)
		{
			GameExtern.OkBox(Extern.GetMsg("COUPON_EMPTY"), null);
			return;
		}

		SendRewardCodePacket(code);
	}

	void SendRewardCodePacket(string code)
	{
		m_bWaitServerResponse = true;

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(code, "reward_code");
		request.DoneFun = RecvRewardCodePacket;
		request.m_nCmd = Cmds.REWARD_CODE;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// ModelManager has already applied output.user; this shows the result and closes on success.
	/// </summary>
	void RecvRewardCodePacket(JSONNode response, Errors error)
	{
		// Cleared before the switch so that the ClickClose call on success passes its own wait
		// check.
		m_bWaitServerResponse = false;

		switch (error)
		{
			case Errors.NO_ERROR:
				{
					UserMoneyUI.Instance.UpdateUserMoney(true);

					// Mail is loaded only when the reply's gift.post_list is an array, and the
					// mail badge is refreshed only if the world menu exists.
					if (response["gift"]["post_list"] is JSONArray)
					{
						OperaterMailManager.Instance.Init(response["gift"]["post_list"] as JSONArray);
						if (WorldMenuUI.IsCreatedInstance())
						{
							WorldMenuUI.Instance.CheckNewMail();
						}
					}

					DefaultToast.Instance.Init(Extern.GetMsg("COUPON_SUCCESS"), 2f, 0, 0);
					ClickClose();
				}
				break;
			default:
				GameExtern.OkBox(Extern.GetMsg("COUPON_FAIL"), null);
				break;
		}
	}

	void ClickClose()
	{
		if (m_bClose || m_bWaitServerResponse)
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
			// With no background there is nothing to animate, so the objects are released at once.
			Release();
		}
	}

	void Release()
	{
		// The prefab instance is a separate object under UI Root, so it is destroyed along with
		// this one.
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
