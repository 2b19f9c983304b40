using UnityEngine;

using Spine;
using Spine.Unity;

/// <summary>
/// The beauty salon on the world map ("World/BeautySalon", "World/BeautySalon_2"; each prefab
/// carries its world's position). A tap plays its touch animation, then opens the costume shop.
/// </summary>
public class BeautySalon : MonoBehaviour
{
	enum BEAUTY_SALON_MOTION
	{
		WAIT,
		TOUCH
	}

	SkeletonAnimation m_Ani;
	BEAUTY_SALON_MOTION m_CurMotion;
	Vector3 m_ClickPos;

	void Update()
	{
		if (UICamera.Raycast(Input.mousePosition))
			return;

		if (!WorldManager.Instance.m_bEnableClick)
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
					ClickBeautySalon();
				}
			}
		}
	}

	public void InitBeautySalon()
	{
		name = "BeautySalon";

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndBeautySalonMotion;

		SetBeautySalonMotion(BEAUTY_SALON_MOTION.WAIT);
	}

	void SetBeautySalonMotion(BEAUTY_SALON_MOTION motion)
	{
		m_CurMotion = motion;

		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
			case BEAUTY_SALON_MOTION.WAIT:
				m_Ani.state.SetAnimation(0, "wait", false);
				break;
			case BEAUTY_SALON_MOTION.TOUCH:
				m_Ani.state.SetAnimation(0, "touch", false);
				break;
		}
	}

	/// <summary>
	/// The idle replays itself; the shop opens only after the touch animation, then the idle
	/// resumes and taps are unlocked.
	/// </summary>
	void EndBeautySalonMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case BEAUTY_SALON_MOTION.WAIT:
				SetBeautySalonMotion(BEAUTY_SALON_MOTION.WAIT);
				break;
			case BEAUTY_SALON_MOTION.TOUCH:
				BeautyShopPopup.Instance.Init();
				SetBeautySalonMotion(BEAUTY_SALON_MOTION.WAIT);
				WorldManager.Instance.m_bEnableClick = true;
				break;
		}
	}

	void ClickBeautySalon()
	{
		if (UITutorialManager.Instance.m_IsTutorial)
			return;

		// A tap during the touch animation would restart it and delay the shop.
		if (m_CurMotion == BEAUTY_SALON_MOTION.TOUCH)
			return;

		// Blocks taps on all props until the touch animation completes.
		WorldManager.Instance.m_bEnableClick = false;

		SetBeautySalonMotion(BEAUTY_SALON_MOTION.TOUCH);
	}
}
