/*
 * Reveals a string progressively. Update advances m_Len every m_TypingTime seconds, and
 * GetTypingString returns that prefix. A bracketed section is revealed in a single step.
 */
using UnityEngine;

public class TypingString : MonoBehaviour
{
	private const float SPEED = 0.1F;
	string m_OrgStr = "";
	int m_Len = 0;
	float m_DeltaTime = 0;
	bool m_IsDoneTyping = false;
	float m_TypingTime = 0;
	void Update()
	{
		if (m_IsDoneTyping == true)
		{
			return;
		}
		m_DeltaTime += Time.deltaTime;
		if (m_DeltaTime >= m_TypingTime)
		{
			m_DeltaTime = 0;
			m_Len++;
			if (m_OrgStr.Length <= m_Len)
			{
				return;
			}
			// When the new character is "[", m_Len advances to include the matching "]". For
			// example, "a[ff0000]b" jumps from "a" to "a[ff0000]".
			if (m_OrgStr.Substring(m_Len-1, 1).Equals("["))
			{
				while(true)
				{
					m_Len++;
					if (m_OrgStr.Substring(m_Len - 1, 1).Equals("]"))
					{
						break;
					}
				}
			}
		}
	}

	public void DeleteTypingString()
	{
		Destroy(this.gameObject);
	}

	public void SetTime(float time)
	{
		m_TypingTime = time;
	}

	public void SetOrgString(string str, bool doneTyping = false)
	{
		m_IsDoneTyping = doneTyping;
		m_OrgStr = str;
		m_Len = 0;
		m_TypingTime = SPEED;
		if (m_IsDoneTyping == true)
		{
			SetDoneTyping();
		}
	}

	public void AddString(string str, bool doneTyping = false)
	{
		m_IsDoneTyping = doneTyping;
		// Appends with a space and keeps m_Len, so typing continues from where it was.
		m_OrgStr = m_OrgStr + " " + str;
		if (m_IsDoneTyping == true)
		{
			SetDoneTyping();
		}
	}

	public string GetTypingString()
	{
		string typingstr = "";
		// m_Len can pass the end by one because Update increments it before checking. The else
		// branch then returns the whole string and sets the done flag, which stops Update.
		if (m_OrgStr.Length >= m_Len)
		{
			typingstr = m_OrgStr.Substring(0, m_Len);
		}
		else
		{
			m_IsDoneTyping = true;
			typingstr = m_OrgStr;
		}
		return typingstr;
	}

	public bool IsDoneTyping()
	{
		return m_IsDoneTyping;
	}
	public void SetDoneTyping()
	{
		// Only moves m_Len to the end; the done flag is left unchanged.
		m_Len = m_OrgStr.Length;
	}
	public void StartTyping()
	{
		m_IsDoneTyping = false;
	}
}
