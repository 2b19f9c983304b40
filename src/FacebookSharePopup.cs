/*
 * Builds the share popup from a prefab under "UI Root" and registers it with PopupUIManager. It
 * plays a grow-edge opening on the "Back" widget and wires the Share and Close buttons. Share
 * hands the picture URL to FacebookSDKManager, with DoneShare as the completion callback. A
 * successful share shows a toast and closes the popup. Closing plays the reverse animation, then
 * Release destroys both the prefab instance and this host object.
 */
using UnityEngine;

/// <summary>
/// Offers to share a cleared stage on Facebook. The key names the area and stage, e.g.
/// "A_0003_4"; the shared picture is that key's image on the share server.
/// </summary>
public class FacebookSharePopup : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Lazily found in the scene or created; it is not marked DontDestroyOnLoad, so it goes with
	/// the scene.
	/// </summary>
	static FacebookSharePopup _instance = null;
	public static FacebookSharePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FacebookSharePopup)) as FacebookSharePopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("FacebookSharePopup");
					_instance = obj.AddComponent(typeof(FacebookSharePopup)) as FacebookSharePopup;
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
	/// <summary>
	/// Set once closing starts; after that, Share and Close clicks do nothing.
	/// </summary>
	bool m_bClose = false;
	string m_strKey = string.Empty;

	public void Init(string Key)
	{
		m_bClose = false;
		m_strKey = Key;

		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();

		if (m_widgetBg != null)
		{
			// "EndOpen" is the callback name for when the opening ends, and it does nothing; with
			// no "Back" widget the popup appears without an opening animation.
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, "EndOpen");
		}
	}

	void EndOpen() { }

	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load("Over100/StageUI/FacebookSharePopup")) as GameObject;
		GameObject objParent = GameObject.Find("UI Root");
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		UIWidget[] widgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			// The first widget named "Back" is the one animated on open and on close.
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
				label.text = Extern.GetMsg("FACEBOOK_SHARE_INFO");
			}
		}

		UIButton[] buttons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("ShareBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickShare));
			}
			else if (button.name.Equals("CloseBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}

	void ClickShare()
	{
		if (m_bClose)
			return;

		Sound.Play(SND.SELECT_BT_SND);

		// Sharing needs a Facebook login; the share call itself does nothing without one.
		if (FacebookSDKManager.Instance.Login == false)
		{
			GameExtern.OkBox(Extern.GetMsg("FACEBOOK_SHARE_LOGIN"), null);
			return;
		}

		// Registered before FeedShare so the result reaches DoneShare, which unregisters it.
		FacebookSDKManager.Instance.completeCallFunc = DoneShare;
		// With key "A_0003_4" the picture is PHOTO_URL + "A_0003_4.jpg".
		FacebookSDKManager.Instance.FeedShare(FacebookSDKManager.PHOTO_URL + m_strKey + ".jpg", Extern.GetMsg("FACEBOOK_SHARE_MENT"));
	}

	void DoneShare(bool result)
	{
		FacebookSDKManager.Instance.completeCallFunc = null;

		// On a failed share the popup stays open, so the player can try again or close it.
		if (result)
		{
			DefaultToast.Instance.Init(Extern.GetMsg("FACEBOOK_SHARE_SUCCESS"), 2f, 0, 0);
			ClickClose();
		}
	}

	void ClickClose()
	{
		if (m_bClose)
			return;
		m_bClose = true;

		Sound.Play(SND.SELECT_BT_SND);

		// Removed from PopupUIManager at once, before the closing animation runs.
		PopupUIManager.Instance.RemoveObject(gameObject);

		if (m_widgetBg != null)
		{
			// Release runs when the closing animation ends; without a "Back" widget it runs
			// immediately.
			PopupUIManager.Instance.StartCloseShow_GrowEdge(m_widgetBg.gameObject, gameObject, "Release");
		}
		else
		{
			Release();
		}
	}

	void Release()
	{
		// Destroying the host object runs OnDestroy, which clears the singleton so the next
		// Instance makes a new one.
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
