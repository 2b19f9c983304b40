/*
 * Shows one operator mail by id. Init looks the mail up, marks it read with its expiry date,
 * builds the prefab with the title, body and deadline, and starts an open animation on the "Back"
 * widget. Closing is ignored until that animation calls EndOpen. After that, the close animation
 * calls Release, which destroys the prefab and this object.
 */
using System;
using UnityEngine;


public class MailDetailPopup : MonoBehaviour {

	private static MailDetailPopup _instance = null;

	private GameObject objPrefab;
	private OperaterMail _OperaterMail;
	private UIWidget widgetBg;
	
	private bool isOpenCompleted;
	
	/// <summary>
	/// Returns the cached instance, or else one found in the scene, or else a new GameObject
	/// carrying this component.
	/// </summary>
	public static MailDetailPopup Instance
	{
		get
		{
			
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MailDetailPopup)) as MailDetailPopup;
				
				if(!_instance)
				{
					var obj = new GameObject("MailDetailPopup");
					_instance = obj.AddComponent(typeof(MailDetailPopup)) as MailDetailPopup;
				}
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Clearing the static lets the next Instance access build a fresh popup.
	/// </summary>
	void OnDestroy(){
		_instance = null;
		objPrefab = null;
	}
	
	// Use this for initialization
	public void Init(string ID) {
		isOpenCompleted = false;
		
		PopupUIManager.Instance.AddPopup (this.gameObject);
		
		// Find returns null when no mail has this id; the popup is then removed and nothing is
		// built.
		_OperaterMail = OperaterMailManager.Instance.m_OperaterMail.Find(item => item.post_id.Equals(ID));
		
		if(_OperaterMail == null){
			PopupUIManager.Instance.RemoveObject (this.gameObject);
			Destroy (this.gameObject);
			return;
		}
		
		if(_OperaterMail != null){
			OperaterMailManager.Instance.ReadMail(ID, _OperaterMail.expire_date);
		}
		
		CreatePopup ();
		
		UIWidget[] objs = objPrefab.GetComponentsInChildren<UIWidget> ();
		foreach (UIWidget obj in objs) {
			if (obj.name.Equals("Back")){
				widgetBg = obj;
				// Only the first widget named Back is animated; its open animation calls EndOpen
				// on this object by name, which unlocks closing.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(obj.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}
		
		Sound.Play (SND.MAIL_SND);
	}
	
	void EndOpen()
	{
		isOpenCompleted = true;
	}
	
	void CreatePopup()
	{		
		objPrefab = Instantiate (Resources.Load("Over100/WorldUI/MailDetailPopup")) as GameObject;
		GameObject UI_ROOT = GameObject.Find ("UI Root");
		objPrefab.transform.parent = UI_ROOT.transform;
		objPrefab.transform.localScale = new Vector3 (1, 1, 1);
		
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel> ();
		foreach (UILabel label in labels) {
			// Every label gets the configured font, not only the three that are filled in.
			label.trueTypeFont = Config.Instance.FONT;
			if (label.name.Equals("TitleLabel")){
				label.text = _OperaterMail.title;
			}
			else if(label.name.Equals("MsgLabel")){
				label.text = _OperaterMail.content;
			}
			else if(label.name.Equals("LimitLabel")){
				// The expiry date is converted to local time before formatting, so the deadline
				// shown follows the device's time zone.
				DateTime date = _OperaterMail.expire_date.ToLocalTime();
				label.text = string.Format (Extern.GetMsg ("MAIL_DEADLINE"), date.ToString ("yyyy/MM/dd HH:mm"));
			}
		}
		
		UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton> ();
		foreach (UIButton btn in btns) {
			if (btn.name.Equals("CloseBtn")){
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}
	
	void ClickClose()
	{
		if (!isOpenCompleted) { return; }
		// The popup is unregistered at once, while Release runs only when the close animation
		// finishes.
		PopupUIManager.Instance.RemoveObject (this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge (widgetBg.gameObject, this.gameObject, "Release");
		
		Sound.Play (SND.SELECT_BT_SND);
	}
	
	void Release()
	{
		Destroy (objPrefab);
		Destroy (this.gameObject);
	}
}
