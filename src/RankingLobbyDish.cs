using UnityEngine;

/// <summary>
/// The dish under one restaurant of the ranking lobby ("Bg_0" to "Bg_2" of the ranking bundle's
/// "RankingLobbyDish"). Like the shop and the king face above it, it slides between three spots:
/// 0 the center at full size, 1 and 2 the sides at 0.8 scale.
/// </summary>
public class RankingLobbyDish : MonoBehaviour
{
	private Vector3[] m_scales = new Vector3[3] { Vector3.zero, Vector3.zero, Vector3.zero };
	private Vector3[] m_postions = new Vector3[3] { Vector3.zero, Vector3.zero, Vector3.zero };

	public int m_nPosIndex = 0;
	private bool m_bMoveing = false;
	private float m_fNowMoveingStep = 0;

	// 이동시킬때 처음 위치.
	private Vector3 m_posMoveStart = Vector3.zero;
	private Vector3 m_scaleMoveStart = Vector3.zero;

	void Awake()
	{
		m_scales[0] 	= new Vector3(1.0f, 1.0f, 1.0f);
		m_scales[1] 	= new Vector3(0.8f, 0.8f, 0.8f);
		m_scales[2] 	= new Vector3(0.8f, 0.8f, 0.8f);

		// Under the king face spots (313, -476.9, 766.2), below the restaurants.
		m_postions[0] 	= new Vector3(313f, -420f, -405f);
		m_postions[1] 	= new Vector3(-476.9f, -290f, -405f);
		m_postions[2] 	= new Vector3(766.2f, -290f, -405f);
	}

	void Update()
	{
		if (m_bMoveing == true)
		{
			// A move takes about 1/3 s; the step is clamped at 1 so it ends exactly on the target.
			m_fNowMoveingStep += Time.deltaTime * 3.0f;

			if (m_fNowMoveingStep >= 1.0f)
			{
				m_fNowMoveingStep = 1.0f;

				m_bMoveing = false;
			}

			transform.localPosition = Vector3.Lerp(m_posMoveStart, m_postions[m_nPosIndex], m_fNowMoveingStep);
			transform.localScale = Vector3.Lerp(m_scaleMoveStart, m_scales[m_nPosIndex], m_fNowMoveingStep);
		}
	}

	/// <summary>
	/// Snaps to the m_nPosIndex spot when bFirst is true, otherwise starts a slide from where it
	/// is. The center draws on top; bLeft decides which side draws above the other, as for the
	/// king faces (the dish draws under its shop).
	/// </summary>
	public void ResetPos(bool bLeft, bool bFirst = false)
	{
		if (bFirst == true)
		{
			transform.localPosition = m_postions[m_nPosIndex];
			transform.localScale 	= m_scales[m_nPosIndex];
		}
		else
		{
			m_bMoveing = true;

			m_posMoveStart 			= transform.localPosition;
			m_scaleMoveStart 		= transform.localScale;
			m_fNowMoveingStep		= 0.0f;
		}

		int order = 0;
		if (m_nPosIndex == 0)
		{
			order = 30;
		}
		else if (m_nPosIndex == 1)
		{
			order = bLeft ? 10 : 20;
		}
		else if (m_nPosIndex == 2)
		{
			order = bLeft ? 20 : 10;
		}

		SpriteRenderer[] sprRenderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spr in sprRenderers)
		{
			spr.sortingOrder = order;
		}
	}
}
