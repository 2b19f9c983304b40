/*
 * Toggles visibility every m_fBlinkGap seconds, and only the first assigned target is driven: a
 * UISprite's alpha, else a UITexture's alpha, else the active state of m_objTarget. If neither the
 * sprite nor the texture is set, m_objTarget must be.
 */
using UnityEngine;

public class BlinkGameObject : MonoBehaviour
{
	private const float _ACTIVE = 1.0f;
	private const float _INACTIVE = 0.003f;

	public float m_fBlinkGap = 1.0f;
	public GameObject m_objTarget;
	public UISprite m_sprTarget;
	public UITexture m_texTarget;

	private float m_fNowTime;
	private bool m_bActive = false;


	void Update()
	{
		m_fNowTime += Time.deltaTime;

		if (m_fNowTime >= m_fBlinkGap)
		{
			m_bActive = !m_bActive;

			if (m_sprTarget != null)
			{
				if (m_bActive)
				{
					m_sprTarget.alpha = _ACTIVE;
				}
				else
				{
					m_sprTarget.alpha = _INACTIVE;
				}
			}
			else
			if (m_texTarget != null)
			{
				if (m_bActive)
				{
					m_texTarget.alpha = _ACTIVE;
				}
				else
				{
					m_texTarget.alpha = _INACTIVE;
				}
			}
			else{

				m_objTarget.SetActive(!m_objTarget.activeSelf);

			}

			// The timer goes back to 0 rather than subtracting the gap, so any time past the gap
			// is dropped.
			m_fNowTime = 0;
		}
	}
}
