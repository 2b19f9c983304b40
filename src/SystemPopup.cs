/*
 * Shows a single message box with one button and an optional callback. Init registers with
 * PopupUIManager, builds the window from a Resources prefab and plays a grow-in effect on its Back
 * widget. The button runs the callback, unregisters, and destroys the window and this object, and
 * OnDestroy then clears the singleton.
 */
using UnityEngine;

public class SystemPopup : MonoBehaviour 
{
	private static SystemPopup _instance = null;
	/// <summary>
	/// Lazy singleton, taken from the scene or created on a new GameObject when none exists.
	/// </summary>
	public static SystemPopup Instance {
		get {
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(SystemPopup)) as SystemPopup;
				
				if(!_instance)
				{
					GameObject obj = new GameObject("SystemPopup");
					_instance = obj.AddComponent(typeof(SystemPopup)) as SystemPopup;
				}
			}
			return _instance;
		}
	}

	private GameObject objPrefab;
	/// <summary>
	/// Init stores it and the button runs it on close; null means no callback.
	/// </summary>
	private PopupCallBackFunc _CallBackFunc;

	private UILabel labelMessage;
	private UIWidget widgetBg;
	
	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}
	
	//-----------------------------------------------
	// 초기화
	//-----------------------------------------------
	public void Init(string Message, PopupCallBackFunc CallBack = null)
	{
		// An earlier popup still open on this instance is replaced by the new one.
		if (objPrefab != null)
		{
			PopupUIManager.Instance.RemoveObject(this.gameObject);
			Destroy(objPrefab);
		}

		_CallBackFunc = CallBack;
		
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		CreatePopup ();
		SetMessage (Message);

		UIWidget[] aWidgets = objPrefab.GetComponentsInChildren<UIWidget> ();

		foreach (UIWidget widget in aWidgets) 
		{
			if(widget.name.Equals("Back"))
			{
				widgetBg = widget;
				// The opening effect runs only on a widget named Back, so without one the popup
				// appears with no effect.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject);
				break;
			}
		}
	}
	
	private void CreatePopup()
	{
		// The child paths below must match this prefab's hierarchy.
		objPrefab = (GameObject)Instantiate(Resources.Load("Over100/UI/SystemPopup"));
		
		GameObject GoUiRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = GoUiRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		labelMessage = objPrefab.transform.Find("Back/Bg/Scroll View/MsgLabel").gameObject.GetComponent<UILabel>();
		labelMessage.trueTypeFont = Config.Instance.FONT;

		UILabel textTitle = objPrefab.transform.Find("Back/Bg/SpriteTitleBg/TitleText").gameObject.GetComponent<UILabel>();
		textTitle.trueTypeFont = Config.Instance.FONT;
		textTitle.text = "알림";

		UIButton btnClose = objPrefab.transform.Find("Back/Bg/YesBtn").GetComponent<UIButton>();
		btnClose.onClick.Add(new EventDelegate (ClickClose));
	}
	
	//-----------------------------------------------
	// 메시지 설정
	//-----------------------------------------------
	public void SetMessage(string Message)
	{
		labelMessage.text = Message;
	}

	private void ClickClose()
	{
		Sound.Play(SND.SELECT_BT_SND);
		// The callback runs before the popup is unregistered and destroyed.
		if (_CallBackFunc != null)
			_CallBackFunc ();

		PopupUIManager.Instance.RemoveObject(this.gameObject);
		
		Release();
	}
	
	private void Release()
	{
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
