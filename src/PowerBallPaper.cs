using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The Lucky Ball ticket ("Paper" of the interface bundle): the player marks the four numbers the
/// balls are drawn against. Folded ("Close", tapped through "PaperBtn") it shows the chosen
/// numbers; opened ("Open") it offers the number buttons "Number_1" to "Number_N" (a chosen one
/// shows its "Check") and "CloseBtn". The fourth number folds it again. While the balls play it
/// stays folded and takes no choice.
/// </summary>
public class PowerBallPaper : MonoBehaviour
{
	private const int MAX_CHOICE = 4;

	private GameObject m_Close = null;
	private GameObject m_Open = null;
	private UILabel m_labelNumber = null;
	private Dictionary<int, GameObject> m_CheckDic = new Dictionary<int, GameObject>();
	private List<int> m_ChoiceList = new List<int>();
	private bool m_bPlay = false;

	/// <summary>
	/// Put on the lucky-ball screen (parent) where the prefab places it, folded.
	/// </summary>
	public void Init(GameObject parent)
	{
		Vector3 pos = gameObject.transform.localPosition;
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		gameObject.transform.localPosition = pos;

		m_Close = gameObject.transform.Find("Close").gameObject;
		m_Open = gameObject.transform.Find("Open").gameObject;

		UIButton[] btns = gameObject.GetComponentsInChildren<UIButton>(true);
		foreach (UIButton btn in btns)
		{
			if (btn.name.Equals("PaperBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickPaper));
			}
			else if (btn.name.Equals("CloseBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClosePaper));
			}
			else if (btn.name.StartsWith("Number_"))
			{
				// The number is the button name's suffix: "Number_12" is 12.
				int number = Convert.ToInt32(btn.name.Replace("Number_", string.Empty));
				btn.onClick.Add(new EventDelegate(delegate() { ClickNumber(number); }));

				Transform check = btn.transform.Find("Check");
				if (check != null)
				{
					m_CheckDic[number] = check.gameObject;
					check.gameObject.SetActive(false);
				}
			}
		}

		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("NumberLabel"))
			{
				m_labelNumber = label;
			}
		}

		ShowPaper(false);
		UpdateNumber();
	}

	/// <summary>
	/// Opens the ticket for choosing (not while the balls play).
	/// </summary>
	public void ClickPaper()
	{
		if (m_bPlay)
		{
			return;
		}

		ShowPaper(true);
	}

	/// <summary>
	/// The spin started: the ticket folds and is locked until ReadyBall.
	/// </summary>
	public void PlayBall()
	{
		m_bPlay = true;
		CancelInvoke("ClosePaper");
		ShowPaper(false);
	}

	/// <summary>
	/// The spin is over: the ticket takes choices again; the numbers stay marked for the next
	/// spin.
	/// </summary>
	public void ReadyBall()
	{
		m_bPlay = false;
	}

	/// <summary>
	/// The chosen numbers in the order chosen.
	/// </summary>
	public List<int> GetChoiceNumberList()
	{
		return m_ChoiceList;
	}

	/// <summary>
	/// The chosen numbers as the spin request sends them: a JSON array, e.g. "[3,7,12,18]".
	/// </summary>
	public string GetChoiceNumber()
	{
		return JsonWriter.Serialize(m_ChoiceList);
	}

	/// <summary>
	/// A tap marks the number, or unmarks it when marked; at most four are marked.
	/// </summary>
	private void ClickNumber(int number)
	{
		if (m_bPlay)
		{
			return;
		}

		if (m_ChoiceList.Contains(number))
		{
			m_ChoiceList.Remove(number);
		}
		else
		{
			if (m_ChoiceList.Count >= MAX_CHOICE)
			{
				return;
			}
			m_ChoiceList.Add(number);
		}

		UpdateNumber();

		// The fourth number folds the ticket shortly after it is marked.
		if (m_ChoiceList.Count >= MAX_CHOICE)
		{
			Invoke("ClosePaper", 0.3f);
		}

		Sound.Play(SND.ITEM_ON_OFF_SND);
	}

	private void ClosePaper()
	{
		ShowPaper(false);
	}

	private void ShowPaper(bool open)
	{
		m_Open.SetActive(open);
		m_Close.SetActive(!open);
	}

	private void UpdateNumber()
	{
		foreach (KeyValuePair<int, GameObject> pair in m_CheckDic)
		{
			pair.Value.SetActive(m_ChoiceList.Contains(pair.Key));
		}

		if (m_labelNumber != null)
		{
			string text = string.Empty;
			for (int i = 0; i < m_ChoiceList.Count; ++i)
			{
				text += (i > 0 ? " " : string.Empty) + m_ChoiceList[i];
			}
			m_labelNumber.text = text;
		}
	}
}
