using UnityEngine;

using Spine;
using Spine.Unity;

/// <summary>
/// One area's restaurant on the world map. A tap on a bought restaurant enters the area
/// (WorldManager.StartStage); a tap on one not bought yet offers it (OpenThemaPopup). A restaurant
/// whose grade earns money shows an income icon over it; a tap there collects the income
/// (WorldObjectManager.SendDailyInComePacket), and the reply shows the coins over the icon.
/// </summary>
public class WorldShop : MonoBehaviour
{
	enum WORLD_SHOP_MOTION
	{
		LOCK,
		OPEN,
		WAIT
	}

	private AreaItems m_Area = AreaItems.NONE;
	private int m_Grade = 0;
	private bool m_bLock = false;

	private SkeletonAnimation m_Ani;
	private WORLD_SHOP_MOTION m_CurMotion;
	private GameObject m_InComeIcon = null;

	private Vector3 m_ClickPos;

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
			if (hit_2d.collider == null)
				return;

			// Press and release must be within 20 units; a longer move scrolls the map.
			float distance = Vector3.Distance(m_ClickPos, mousePosition);
			if (distance > 20f)
				return;

			if (m_InComeIcon != null && m_InComeIcon == hit_2d.collider.gameObject)
			{
				ClickInCome();
			}
			else if (gameObject == hit_2d.collider.gameObject)
			{
				ClickShop();
			}
		}
	}

	/// <summary>
	/// grade is the restaurant grade its stars reach (0 below the first); it picks the building's
	/// look and whether it earns income. An area whose star count in the area list is below 0 is
	/// not bought yet.
	/// </summary>
	public void InitWorldShop(AreaItems area, int grade)
	{
		m_Area = area;
		m_Grade = grade;
		// Named after the area, as the world tutorial names what to tap.
		name = "Shop_" + m_Area.ToString();

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndWorldShopMotion;

		m_bLock = ModelManager.Instance.GetStageModel().GetAreaStars(m_Area) < 0;
		if (m_bLock)
		{
			SetWorldShopMotion(WORLD_SHOP_MOTION.LOCK);
		}
		else
		{
			SetWorldShopMotion(WORLD_SHOP_MOTION.WAIT);
			CreateInComeIcon();
		}
	}

	/// <summary>
	/// The area was just bought: the building opens, then idles.
	/// </summary>
	public void BuyShop()
	{
		m_bLock = false;
		SetWorldShopMotion(WORLD_SHOP_MOTION.OPEN);
	}

	/// <summary>
	/// The collected income: "+coin" rises over the income icon, which goes away.
	/// </summary>
	public void CreateInComeEffect(int coin)
	{
		Vector3 pos = WorldObjectManager.Instance.GetWorldStarPos(m_Area);
		GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Coin, coin, pos, gameObject.transform);

		if (m_InComeIcon != null)
		{
			Destroy(m_InComeIcon);
			m_InComeIcon = null;
		}
	}

	// Only a grade whose row earns money has income to collect.
	private void CreateInComeIcon()
	{
		if (m_Grade <= 0)
			return;

		AreaAutoSales sales = JsonParse.Instance.GetItemInfo(m_Area).GetSalesGroupFromGarde(m_Grade);
		if (sales == null || sales.EarnMoney <= 0)
			return;

		m_InComeIcon = Instantiate(Resources.Load("World/InComeIcon")) as GameObject;
		m_InComeIcon.name = "InComeIcon";
		m_InComeIcon.transform.parent = gameObject.transform;
		m_InComeIcon.transform.localScale = new Vector3(1f, 1f, 1f);
		m_InComeIcon.transform.localPosition = WorldObjectManager.Instance.GetWorldStarPos(m_Area);
	}

	private void SetWorldShopMotion(WORLD_SHOP_MOTION motion)
	{
		m_CurMotion = motion;

		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
			case WORLD_SHOP_MOTION.LOCK:
				m_Ani.state.SetAnimation(0, "0_lock", true);
				break;
			case WORLD_SHOP_MOTION.OPEN:
				m_Ani.state.SetAnimation(0, "1_open", false);
				break;
			case WORLD_SHOP_MOTION.WAIT:
				// One idle per grade: "2_wait_0" below the first grade.
				m_Ani.state.SetAnimation(0, "2_wait_" + m_Grade, true);
				break;
		}
	}

	private void EndWorldShopMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case WORLD_SHOP_MOTION.OPEN:
				SetWorldShopMotion(WORLD_SHOP_MOTION.WAIT);
				break;
		}
	}

	private void ClickShop()
	{
		if (!UITutorialManager.Instance.IsButtonDown(name))
			return;

		if (m_bLock)
		{
			OpenThemaPopup.Instance.Init(GameExtern.Instance.GetPreviousThemaID(m_Area), m_Area);
			return;
		}

		Sound.Play(SND.RESTAURANT_BT_SND);
		WorldManager.Instance.StartStage(m_Area);
	}

	private void ClickInCome()
	{
		if (UITutorialManager.Instance.m_IsTutorial)
			return;

		// WorldObjectManager refuses a second request while one is on its way.
		WorldObjectManager.Instance.SendDailyInComePacket(m_Area);
	}
}
