/*
 * Drives a loading overlay. Init attaches it under "UI Root" and finds the labels, progress bar
 * and effect sprites by child name. Update then adds trailing dots to the title every 0.2 s and
 * refreshes the tip every 10 s. It also eases the bar toward m_fTartgetRate and slides the effect
 * sprite to the bar's filled end. UpdateState is the outside feed of progress, and Release
 * destroys the overlay object.
 */
using UnityEngine;

public class Loading :MonoBehaviour
{
	private UILabel m_labelTitle;
	private UILabel m_labelPercent;
	private UILabel m_labelTip;
	private UIProgressBar m_Bar;
	private UI2DSprite m_sprBarFx;
	private UI2DSprite m_sprBarBase;

	private string m_Title = string.Empty;
	private float m_UpdateTime = 0.0f;
	private int m_UpdateCnt = 0;
	private bool m_ShowTip = true;
	private float m_UpdateTipTime = 0.0f;

	/// <summary>
	/// The target bar value that Update moves the bar toward.
	/// </summary>
	private float m_fTartgetRate = 1.0f;

	// Initialize.
	public void Init(string title, bool show_tip = true)
	{
		m_Title = title;

		GameObject objRoot = GameObject.Find("UI Root");
		this.gameObject.transform.parent = objRoot.transform;
		this.gameObject.transform.localScale = new Vector3(1, 1, 1);
		m_Bar = this.gameObject.GetComponentInChildren<UIProgressBar>();

		UILabel[] arrLabel = this.gameObject.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in arrLabel)
		{
			if (label.name.Equals("NowLoading"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				m_labelTitle = label;
			}
			if (label.name.Equals("LoadingPercent"))
			{
				m_labelPercent = label;
			}
			// With show_tip, every label except the percent label gets the configured font, and
			// "TipMsg" becomes the tip label. Without it, only the title gets the font and
			// m_labelTip stays null, so UpdateTip does nothing.
			if (show_tip)
			{
				if (!label.name.Equals("LoadingPercent"))
				{
					label.trueTypeFont = Config.Instance.FONT;
				}
				if (label.name.Equals("TipMsg"))
				{
					m_labelTip = label;
				}
			}
		}

		//バー調整
		m_sprBarBase = transform.Find("Container/Gauge/Front2d").gameObject.GetComponent<UI2DSprite>();
		m_sprBarFx = transform.Find("Container/Gauge/bar_fx").gameObject.GetComponent<UI2DSprite>();

		UpdateTip();
	}

	// Release.
	public void Release()
	{
		Destroy(this.gameObject);
	}

	public void ClickClose()
	{
	}


	void Update()
	{
		m_UpdateTime += Time.deltaTime;
		if (m_UpdateTime >= 0.2f)
		{
			m_UpdateTime = 0.0f;
			UpdateTitle();
		}


		m_UpdateTipTime += Time.deltaTime;
		if (m_UpdateTipTime >= 10.0f)
		{
			m_UpdateTipTime = 0.0f;
			UpdateTip();
		}


		// The bar moves at 2 units per second and is clamped at the target to avoid overshoot;
		// going from 0.2 to 0.8 takes 0.3 s.
		if (m_fTartgetRate != m_Bar.value)
		{
			float rate = m_Bar.value;
			if (rate > m_fTartgetRate)
			{
				rate -= Time.deltaTime*2.0f;
				if (rate <= m_fTartgetRate)
				{
					rate = m_fTartgetRate;
				}
			}
			else
			{
				rate += Time.deltaTime*2.0f;

				if (rate >= m_fTartgetRate)
				{
					rate = m_fTartgetRate;
				}
			}
			m_Bar.value = rate;
		}

		if (m_sprBarFx != null)
		{
			// The effect is hidden when the bar is full or at most 0.01, and shown in between.
			if (m_Bar.value >= 1.0f)
			{
				m_sprBarFx.gameObject.SetActive(false);
			}
			else if (m_Bar.value <= 0.01f)
			{
				m_sprBarFx.gameObject.SetActive(false);
			}
			else
			{
				m_sprBarFx.gameObject.SetActive(true);
			}
			// The effect's x is the base sprite's drawn right edge scaled by the bar value, plus
			// the base's own x. An edge of 400 at value 0.5 puts it at 200 plus the base x; y is
			// fixed at 13.
			float posX = m_sprBarBase.drawingDimensions.z * m_Bar.value;
			posX = posX + m_sprBarBase.transform.localPosition.x;
			m_sprBarFx.transform.localPosition = new Vector3(posX, 13.0f, 0.0f);
		}
	}

	public void UpdateTitle()
	{
		if(m_labelTitle) m_labelTitle.text = GetTitleText();
	}

	public void UpdateTip()
	{
		if (m_labelTip)
		{
			m_labelTip.text = JsonParse.Instance.GetMessage("GAME_TIP");
		}
	}

	public void UpdateState(string str, float percent)
	{
		// Because the target and the bar value are set together, the easing in Update has nothing
		// left to do after this call.
		m_fTartgetRate = percent;
		m_Bar.value = percent;
		m_labelPercent.text = str;
	}

	public void SetTitle(string title)
	{
		m_Title = title;
	}

	private string GetTitleText()
	{
		string updating = m_Title;

		// The dot count cycles 0,1,2,3, so the title shows "", ".", "..", "..." and then repeats.
		// The count is incremented after the string is built, so each call uses the previous
		// count.
		for (int i = 0; i < m_UpdateCnt; ++i)
		{
			updating += ".";
		}
		if (++m_UpdateCnt > 3)
		{
			m_UpdateCnt = 0;
		}

		return updating;
	}
}
