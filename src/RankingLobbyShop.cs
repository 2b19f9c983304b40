using UnityEngine;

using Spine;
using Spine.Unity;

/// <summary>
/// One event area's restaurant in the ranking lobby (the world map's "World/Shop_A_xxxx"). The
/// lobby turns its shops, dishes and king faces round three spots together (m_nPosIndex: 0 the
/// center at full size, 1 and 2 the sides at 0.8 scale); a tap on a side restaurant makes it the
/// chosen one. A restaurant whose normal stages are not all cleared shows locked.
/// </summary>
public class RankingLobbyShop : MonoBehaviour
{
	enum LOBBY_SHOP_MOTION
	{
		LOCK,
		OPEN,
		WAIT
	}

	public AreaItems m_Area = AreaItems.NONE;
	// Index of the shop in the lobby's list (its area's place among the event's open areas).
	public int m_nDataListIndex = 0;
	public int m_nPosIndex = 0;

	private bool m_bOpen = true;
	private SkeletonAnimation m_Ani;
	private LOBBY_SHOP_MOTION m_CurMotion;

	private Vector3[] m_scales = new Vector3[3];
	private Vector3[] m_postions = new Vector3[3];
	private bool m_bMoveing = false;
	private float m_fNowMoveingStep = 0;
	private Vector3 m_posMoveStart = Vector3.zero;
	private Vector3 m_scaleMoveStart = Vector3.zero;

	private Vector3 m_ClickPos;

	void Awake()
	{
		m_scales[0] 	= new Vector3(1.0f, 1.0f, 1.0f);
		m_scales[1] 	= new Vector3(0.8f, 0.8f, 1.0f);
		m_scales[2] 	= new Vector3(0.8f, 0.8f, 1.0f);

		// Under the king face spots (313, -476.9, 766.2), in front of the lobby background (z -400).
		m_postions[0] 	= new Vector3(313f, -280f, -410f);
		m_postions[1] 	= new Vector3(-476.9f, -170f, -410f);
		m_postions[2] 	= new Vector3(766.2f, -170f, -410f);
	}

	void Update()
	{
		if (m_bMoveing == true)
		{
			// A move takes about 1/3 s, like the king faces.
			m_fNowMoveingStep += Time.deltaTime * 3.0f;

			if (m_fNowMoveingStep >= 1.0f)
			{
				m_fNowMoveingStep = 1.0f;

				m_bMoveing = false;
			}

			transform.localPosition = Vector3.Lerp(m_posMoveStart, m_postions[m_nPosIndex], m_fNowMoveingStep);
			transform.localScale = Vector3.Lerp(m_scaleMoveStart, m_scales[m_nPosIndex], m_fNowMoveingStep);
		}

		CheckClick();
	}

	private void CheckClick()
	{
		if (UICamera.Raycast(Input.mousePosition))
			return;

		if (PopupUIManager.Instance.IsShowPopup())
			return;

		if (Input.GetMouseButtonDown(0))
		{
			// The press position is kept so the release can tell a tap from a drag.
			m_ClickPos = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0))
		{
			Vector3 mousePosition = Input.mousePosition;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit_2d = Physics2D.Raycast(worldPos, Vector2.zero);
			if (hit_2d.collider != null && gameObject == hit_2d.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, mousePosition);
				// Press and release must be within 20 units; a longer move counts as a drag.
				if (distance <= 20f)
				{
					ClickShop();
				}
			}
		}
	}

	/// <summary>
	/// bOpen is how the restaurant shows until RunCheckOpen asks the event; data_index is its
	/// place in the lobby's list and pos_index its spot.
	/// </summary>
	public void InitShop(AreaItems area, bool bOpen, int data_index, int pos_index)
	{
		m_Area = area;
		m_bOpen = bOpen;
		m_nDataListIndex = data_index;
		m_nPosIndex = pos_index;
		name = "Shop_" + m_Area.ToString();

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndLobbyShopMotion;

		SetLobbyShopMotion(m_bOpen ? LOBBY_SHOP_MOTION.WAIT : LOBBY_SHOP_MOTION.LOCK);
	}

	/// <summary>
	/// The restaurant is open for the event once all its normal stages are cleared; one that
	/// opens since the last check plays its opening.
	/// </summary>
	public void RunCheckOpen()
	{
		bool open = RankingEvent.Instance.CheckAreaOpen(m_Area);
		if (open == m_bOpen)
		{
			return;
		}

		m_bOpen = open;
		if (m_bOpen)
		{
			SetLobbyShopMotion(LOBBY_SHOP_MOTION.OPEN);
		}
		else
		{
			SetLobbyShopMotion(LOBBY_SHOP_MOTION.LOCK);
		}
	}

	/// <summary>
	/// Snaps to the m_nPosIndex spot when bFirst is true, otherwise starts a slide from where it
	/// is. The center draws on top; bLeft decides which side draws above the other, as for the
	/// king faces (the shop draws over its dish, under its face).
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
			order = 31;
		}
		else if (m_nPosIndex == 1)
		{
			order = bLeft ? 11 : 21;
		}
		else if (m_nPosIndex == 2)
		{
			order = bLeft ? 21 : 11;
		}

		MeshRenderer[] renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer renderer in renderers)
		{
			renderer.sortingOrder = order;
		}
	}

	private void SetLobbyShopMotion(LOBBY_SHOP_MOTION motion)
	{
		m_CurMotion = motion;

		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
			case LOBBY_SHOP_MOTION.LOCK:
				m_Ani.state.SetAnimation(0, "0_lock", true);
				break;
			case LOBBY_SHOP_MOTION.OPEN:
				m_Ani.state.SetAnimation(0, "1_open", false);
				break;
			case LOBBY_SHOP_MOTION.WAIT:
				m_Ani.state.SetAnimation(0, "2_wait_0", true);
				break;
		}
	}

	private void EndLobbyShopMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case LOBBY_SHOP_MOTION.OPEN:
				SetLobbyShopMotion(LOBBY_SHOP_MOTION.WAIT);
				break;
		}
	}

	/// <summary>
	/// A side restaurant becomes the chosen one (the lobby turns it to the center); the center one
	/// is chosen already. Nothing happens before the lobby is ready.
	/// </summary>
	private void ClickShop()
	{
		RankingLobbyManager lobby = RankingLobbyManager.GetClass();
		if (lobby == null || !lobby.m_bAllReady)
			return;

		if (m_nPosIndex == 0)
			return;

		lobby.SetNowSelectShow(m_nDataListIndex);
	}
}
