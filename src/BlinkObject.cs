/*
 * Flips the enabled flag of any MonoBehaviour every m_fBlinkGap seconds, and does not count time
 * while no target is set.
 */
using UnityEngine;

public class BlinkObject : MonoBehaviour
{
	public float m_fBlinkGap = 1.0f;
	public MonoBehaviour m_target;

	private float m_fNowTime;

	void Update()
	{
		if (m_target != null)
		{
			m_fNowTime += Time.deltaTime;

			if (m_fNowTime >= m_fBlinkGap)
			{
				m_target.enabled = !m_target.enabled;

				m_fNowTime = 0;
			}
		}
	}
}
