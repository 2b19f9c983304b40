/*
 * Shows a message toast beside a button for three seconds, then destroys the toast and its host.
 * Update fades the background during the last second before calling Release.
 */
using UnityEngine;

public class CostumeHelpToast : MonoBehaviour
{
	private GameObject objPrefab;

	private float Duration;
	private UI2DSprite sprBg;
	private UILabel labelMsg;

	void Update()
	{
		// Update fades only while Duration is between 0 and 1, so the first two seconds stay
		// opaque.
		Duration -= Time.deltaTime;
		if (Duration <= 0.0f)
		{
			Release();
		}
		else if(Duration > 0.0f && Duration < 1.0f)
		{
			sprBg.alpha -= Time.deltaTime;
		}
	}

	public void Init(Transform ButtonTransform, string Message)
	{
		Duration = 3.0f;
		
		objPrefab = Instantiate(MyAssetBundle.LoadPrefab("interface", "CostumeHelpToast")) as GameObject;
		GameObject rootObj = GameObject.Find("UI Root");
		objPrefab.transform.parent = ButtonTransform.parent;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		sprBg = objPrefab.GetComponentInChildren<UI2DSprite>();
		// Shifts the background left by half its width, using integer division: a button at x 100
		// and a width of 200 give x 0.
		sprBg.transform.localPosition = new Vector3(ButtonTransform.localPosition.x-(sprBg.width/2), ButtonTransform.localPosition.y, ButtonTransform.localPosition.z);

		labelMsg = objPrefab.GetComponentInChildren<UILabel>();
		labelMsg.trueTypeFont = Config.Instance.FONT;
		labelMsg.text = Message;

	}

	void Release()
	{
		Destroy(objPrefab);
		objPrefab = null;
		Destroy(this.gameObject);
	}
}
