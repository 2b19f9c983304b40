using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The customers of a stage. InitCustomerManager lines up as many customers as the stage's order rows
/// stand for (JsonParse.GetStageOrder / GetMasterStageOrder), each a guest the stage has opened with
/// one or two of its opened goods; the stage's event guest comes halfway. GameInterface shows the
/// queue (m_CustomerIconList) and calls CreateCustomer when a chair is free. When the last customer
/// of a normal or master stage has left, the service is over (GameManager.GameOver). A ranking stage
/// plays the area's last normal stage with an endless queue (AddRankingCustomer) until its time runs
/// out or the referee has seen too many unserved customers.
/// </summary>
public class CustomerManager : MonoBehaviour
{
	private const int MAX_ORDER_GOODS = 2;

	private class Order
	{
		public GuestItems		Guest;
		public List<GoodsItems>	Goods;
		public bool				EventGuest;
	}

	private static CustomerManager _instance = null;

	public static CustomerManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(CustomerManager)) as CustomerManager;
				if (_instance == null)
				{
					GameObject obj = new GameObject("CustomerManager");
					_instance = obj.AddComponent(typeof(CustomerManager)) as CustomerManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public int m_CustomerCnt = 0;											// customers that came in
	public List<string> m_CustomerIconList = new List<string>();			// queue icons not shown yet
	public List<Customer> m_CustomerList = new List<Customer>();			// customers in the shop

	private List<Order> m_OrderList = new List<Order>();					// customers still to come
	private StageStruct m_Stage = null;
	private List<GoodsItems> m_GoodsList = new List<GoodsItems>();
	private List<GuestItems> m_GuestList = new List<GuestItems>();
	private List<string> m_NotMoveGuest = new List<string>();
	private int m_MaxCustomerCnt = 0;
	private int m_NotServiceCnt = 0;
	private GuestItems m_NowCustomer = GuestItems.None;

	// Where the guest of each chair (ChairManager ids 0 to 3) sits.
	private Vector3[] m_SeatPos = new Vector3[]
	{
		new Vector3(-420.0f, 120.0f, -50.0f),
		new Vector3(-140.0f, 120.0f, -50.0f),
		new Vector3(140.0f, 120.0f, -50.0f),
		new Vector3(420.0f, 120.0f, -50.0f)
	};

	public void InitCustomerManager()
	{
		AreaItems area = GameExtern.Instance.AreaItem;
		int last_stage = JsonParse.Instance.GetNormalStageCount(area);
		StageStruct last = JsonParse.Instance.GetNormalStageSetting(area, last_stage);
		List<OrderStruct> orders = null;

		switch (GameExtern.Instance.m_GameMode)
		{
		case GameMode.MASTER:
			m_Stage = JsonParse.Instance.GetMasterStageSetting(area, GameExtern.Instance.MasterStage);
			orders = JsonParse.Instance.GetMasterStageOrder(area, GameExtern.Instance.MasterStage);
			break;
		case GameMode.RANKING:
			m_Stage = last;
			orders = JsonParse.Instance.GetStageOrder(area, last_stage);
			break;
		default:
			m_Stage = JsonParse.Instance.GetNormalStageSetting(area, GameExtern.Instance.NormalStage);
			orders = JsonParse.Instance.GetStageOrder(area, GameExtern.Instance.NormalStage);
			break;
		}

		// A master stage comes after the whole area, so what it lists nothing of, it has all of.
		m_GoodsList = (m_Stage.OpenedGoods.Count > 0) ? m_Stage.OpenedGoods : last.OpenedGoods;
		m_GuestList = (m_Stage.OpenedGuest.Count > 0) ? m_Stage.OpenedGuest : last.OpenedGuest;

		List<string> not_move = JsonParse.Instance.GetNotMoveGuest(area);
		if (not_move != null)
		{
			m_NotMoveGuest = not_move;
		}

		int total = 0;
		foreach (OrderStruct order in orders)
		{
			total += order.OrderCount;
		}
		for (int i = 0; i < total; ++i)
		{
			AddOrder();
		}

		if (GameExtern.Instance.IsNormalMode && total > 0)
		{
			GuestItems event_guest = m_Stage.EventType;
			if (event_guest != GuestItems.None)
			{
				int idx = total / 2;
				m_OrderList[idx].Guest = event_guest;
				m_OrderList[idx].EventGuest = true;
				m_CustomerIconList[idx] = event_guest.ToString();
			}
		}

		m_MaxCustomerCnt = total;
		m_CustomerCnt = 0;
		m_NotServiceCnt = 0;
	}

	private void AddOrder()
	{
		Order order = new Order();
		order.Guest = (m_GuestList.Count > 0) ? m_GuestList[Random.Range(0, m_GuestList.Count)] : GuestItems.None;
		order.Goods = new List<GoodsItems>();
		order.EventGuest = false;

		int cnt = Random.Range(1, MAX_ORDER_GOODS + 1);
		for (int i = 0; i < cnt && m_GoodsList.Count > 0; ++i)
		{
			order.Goods.Add(m_GoodsList[Random.Range(0, m_GoodsList.Count)]);
		}

		m_OrderList.Add(order);
		m_CustomerIconList.Add(order.Guest.ToString());
	}

	/// <summary>
	/// The next customer of the queue sits on the chair that GameInterface has taken for it.
	/// </summary>
	public void CreateCustomer(int chair_id)
	{
		if (m_OrderList.Count <= 0)
		{
			ChairManager.Instance.SetEmptyChair(chair_id);
			return;
		}

		Order order = m_OrderList[0];
		m_OrderList.RemoveAt(0);

		GameObject obj = new GameObject("Customer");
		Customer customer = obj.AddComponent<Customer>();
		bool walk = !m_NotMoveGuest.Contains(order.Guest.ToString());
		customer.InitCustomer(order.Guest, order.Goods, chair_id, m_SeatPos[chair_id], walk, order.EventGuest);

		m_CustomerList.Add(customer);
		++m_CustomerCnt;
		m_NowCustomer = order.Guest;
	}

	/// <summary>
	/// A ranking stage never runs out of customers: each one that comes in puts another in the queue.
	/// </summary>
	public void AddRankingCustomer()
	{
		AddOrder();
		++m_MaxCustomerCnt;
	}

	/// <summary>
	/// Called by a customer that leaves the shop.
	/// </summary>
	public void ExitCustomer(Customer customer, bool served)
	{
		m_CustomerList.Remove(customer);

		// Guests sent home by the end of time do not count against the service.
		if (served || GameManager.Instance.m_bTimeOver || GameManager.Instance.m_bGameOver)
		{
			CheckEndService();
			return;
		}

		++m_NotServiceCnt;
		if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			Referee.Instance.Miss(m_NotServiceCnt);
		}
		CheckEndService();
	}

	// Everyone of a normal or master stage has been and gone: the rest of the time becomes the bonus.
	private void CheckEndService()
	{
		if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			return;
		}
		if (m_OrderList.Count > 0 || m_CustomerList.Count > 0)
		{
			return;
		}
		if (GameManager.Instance.m_bTimeOver || GameManager.Instance.m_bGameOver)
		{
			return;
		}

		ChairManager.Instance.AutoTipClick();
		if (GameManager.Instance.m_TotalCoin <= 0)
		{
			GameManager.Instance.ZeroTimeBonus();
		}
		GameManager.Instance.GameOver();
	}

	public string GetCurrentCustomerCount()
	{
		if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			return m_CustomerCnt.ToString();
		}
		return string.Format("{0}/{1}", m_CustomerCnt, m_MaxCustomerCnt);
	}

	public int GetIncomtime()
	{
		return m_Stage.NextGenTime;
	}

	public int GetMaxCustomerCount()
	{
		return m_MaxCustomerCnt;
	}

	public GuestItems GetNowCustomer()
	{
		return m_NowCustomer;
	}

	public bool IsNotService()
	{
		return m_NotServiceCnt > 0;
	}

	public void GetOutAllCustomer()
	{
		foreach (Customer customer in m_CustomerList.ToArray())
		{
			customer.GetOut();
		}
	}

	public void FullWaitTime()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.FullWaitTime();
		}
	}

	public void HideOrderBalloon()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.ShowOrderBalloon(false);
		}
	}

	public void ShowOrderBalloon()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.ShowOrderBalloon(true);
		}
	}

	public void Pause()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.Pause();
		}
	}

	public void Resume()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.Resume();
		}
	}

	/// <summary>
	/// Customers make no sound of their own in this build, so there is nothing to pause.
	/// </summary>
	public void PauseSound(SOUND_TYPE type)
	{
	}

	public void ResumeSound(SOUND_TYPE type)
	{
	}
}
