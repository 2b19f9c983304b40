using UnityEngine;

/// <summary>
/// Rolls a shown number from a start value to an end value over a duration. The owner calls Update
/// every frame while IsUpdate is true and shows curNumber.
/// </summary>
public class NumberRollingAni
{
	private float				m_fStart		= 0f;
	private float				m_fEnd			= 0f;
	private float				m_fDuration		= 0f;
	private float				m_fElapsed		= 0f;
	private bool				m_bUpdate		= false;
	private System.Action		m_EndFunc		= null;

	public float				curNumber		= 0f;

	/// <summary>
	/// Sets the shown number without a roll.
	/// </summary>
	public void Init(int Number)
	{
		m_bUpdate = false;
		m_EndFunc = null;
		m_fStart = Number;
		m_fEnd = Number;
		m_fElapsed = 0f;
		curNumber = Number;
	}

	/// <summary>
	/// Starts a roll from Start to End. EndFunc, when given, runs once the roll reaches End. A
	/// duration of zero or less shows End at the next Update.
	/// </summary>
	public void SetStart(int Start, int End, System.Action EndFunc, float Duration)
	{
		m_fStart = Start;
		m_fEnd = End;
		m_fDuration = Duration;
		m_fElapsed = 0f;
		m_EndFunc = EndFunc;
		curNumber = Start;
		m_bUpdate = true;
	}

	/// <summary>
	/// Finishes a running roll at its end value and returns the value the number reached, so a new
	/// roll can start from there.
	/// </summary>
	public int SetEnd()
	{
		if (m_bUpdate)
		{
			Finish();
		}
		return (int)curNumber;
	}

	public bool IsUpdate()
	{
		return m_bUpdate;
	}

	public void Update()
	{
		if (!m_bUpdate)
			return;

		m_fElapsed += Time.deltaTime;

		if (m_fDuration <= 0f || m_fElapsed >= m_fDuration)
		{
			Finish();
			return;
		}

		curNumber = m_fStart + (m_fEnd - m_fStart) * (m_fElapsed / m_fDuration);
	}

	private void Finish()
	{
		m_bUpdate = false;
		curNumber = m_fEnd;

		System.Action func = m_EndFunc;
		m_EndFunc = null;
		if (func != null)
		{
			func();
		}
	}
}
