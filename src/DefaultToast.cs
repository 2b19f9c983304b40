/*
 * Shows one timed message (a toast) under the "UI Root" object and then destroys itself. Init
 * stores the text, position and duration. On the first call it builds the prefab loaded from
 * Resources; on later calls it hides the background and, 0.1 s later, Show restores it with the
 * new text. Update counts the duration down, fades the background during the last second, and
 * calls Release at zero. Release destroys both the prefab and this component's GameObject.
 */
using UnityEngine;
using System;

public class DefaultToast : MonoBehaviour {

	static DefaultToast _instance = null;
	public static DefaultToast Instance
	{
		get
		{
			// A destroyed UnityEngine.Object compares as false here, so a toast released earlier
			// is replaced by a new one.
			if( !_instance )
			{
				_instance = FindObjectOfType(typeof(DefaultToast)) as DefaultToast;
				if( !_instance )
				{
					var obj = new GameObject("DefaultToast");
					_instance = obj.AddComponent(typeof(DefaultToast)) as DefaultToast;
				}
			}
			return _instance;
		}
	}


	GameObject objPrefab;
	float fDuration;
	UI2DSprite sprBg;
	UILabel labelMsg;
	int xpos;
	int ypos;
	string msg;
	void OnDestroy(){
		// Clears the static reference so the next Instance access finds or creates a fresh toast.
		_instance = null;
		objPrefab = null;
	}

	// Update is called once per frame
	void Update () {
		// fDuration starts at 0, so Init must be called in the same frame the instance is created,
		// or the first Update releases it.
		fDuration -= Time.deltaTime;

		if (fDuration <= 0) {
			Release();
		} else if(fDuration > 0 && fDuration < 1){
			// The alpha drops by the frame time, so it goes from 1 to about 0 over the last
			// second. For example, a duration of 2 gives 1 s fully visible and then 1 s of fading.
			sprBg.alpha -= Time.deltaTime;
		} 
	}

	//message, duration
	public void Init(string Message, float Duration = 2, int PosX = 0, int PosY = 0){
		xpos = PosX;
		ypos = PosY;
		msg = Message;
		fDuration = Duration;

		if (objPrefab == null) {
			objPrefab = Instantiate (Resources.Load("Obnonex/UI/DefaultToast")) as GameObject;

			GameObject root = GameObject.Find ("UI Root");
			objPrefab.transform.parent = root.transform;  // $$ì¼???° ë¶?ê°?? https://forum.unity3d.com/threads/the-negative-1-scele-prblem-of-ngui-after-instantiate.244622/$$
			// Setting the parent keeps the world scale and changes the local scale, so it is reset
			// to 1 under the UI root.
			objPrefab.transform.localScale = new Vector3 (1f, 1f, 1f);

			sprBg = objPrefab.GetComponentInChildren<UI2DSprite> ();
			sprBg.transform.localPosition = new Vector3 (PosX, PosY, 0f);

			labelMsg = objPrefab.GetComponentInChildren<UILabel> ();
			labelMsg.trueTypeFont = Config.Instance.FONT;
			labelMsg.text = Message;
		} 
		else {
			// Reusing the toast resets fDuration and restarts the countdown. The text and position
			// only change when Show runs 0.1 s later.
			sprBg.gameObject.SetActive(false);
			Invoke("Show", 0.1f);
		}

	}

	void Show() {
		sprBg.gameObject.SetActive(true);
		sprBg.alpha = 1f;
		sprBg.transform.localPosition = new Vector3 (xpos, ypos, 0f);
		labelMsg.text = msg;
	}

	//destroy
	public void Release (){
		if( objPrefab )
   			Destroy(objPrefab);

		if (this.gameObject)
			Destroy(gameObject);
	}

	public void TermsCheckBox(bool agree){
		// Both consent methods put the current date in the message and show it for 2 seconds at
		// the origin.
		string times = DateTime.Now.ToString("yyyy.MM.dd");

		if (agree == true) {
			Init (string.Format("[예시게임즈]{0}\n광고성정보 수신 동의가 처리되었습니다.",times), 2, 0, 0);
		} else {
			Init (string.Format("[예시게임즈]{0}\n광고성정보 수신 동의가 해제되었습니다.",times), 2, 0, 0);
		}
	}
	public void PushCheckBox(bool agree){
		string times = DateTime.Now.ToString("yyyy.MM.dd");

		if (agree == true) {
			Init (string.Format("[예시게임즈]{0}\n야간광고성정보 수신 동의가 처리되었습니다.",times), 2, 0, 0);
		} else {
			Init (string.Format("[예시게임즈]{0}\n야간광고성정보 수신 동의가 해제되었습니다.",times), 2, 0, 0);
		}
	}
}
