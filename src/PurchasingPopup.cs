/*
 * Shows a waiting label under UI Root that cycles through PURCHASING with zero to three trailing
 * dots, changing every 0.2 seconds.
 */
using UnityEngine;

public class PurchasingPopup : MonoBehaviour
{
	private UILabel m_Label;
	private float m_UpdateTime;
	private int m_UpdateCnt;

	void Update()
	{
		// The label stays null until Init runs, so Update does nothing before then.
		if (m_Label == null)
			return;

		m_UpdateTime += Time.deltaTime;
		if (m_UpdateTime >= 0.2f)
		{
			m_Label.text = GetTitleText();
			m_UpdateTime = 0f;
		}
	}

	public void Init()
	{
		GameObject rootObj = GameObject.Find ("UI Root");
		this.gameObject.transform.parent = rootObj.transform;
		this.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		m_Label = this.gameObject.GetComponentInChildren<UILabel>();
	}

	public void Release()
	{
		Destroy (this.gameObject);
	}

	private string GetTitleText()
	{
		string text = "PURCHASING";
		for (int i=0; i<m_UpdateCnt; ++i)
			text += ".";

		// The dots are added from the count before it is incremented, so successive calls give 0,
		// 1, 2, 3, then 0 dots again.
		m_UpdateCnt++;
		if (m_UpdateCnt > 3)
			m_UpdateCnt = 0;

		return text;
	}
}
