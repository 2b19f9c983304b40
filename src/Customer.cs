using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

/// <summary>
/// One customer of a stage (CustomerManager.CreateCustomer). The guest walks to a chair (guests that
/// JsonParse.GetNotMoveGuest lists appear there), shows the goods it orders in its balloon and waits
/// for them as long as the goods' wait time allows. Each dish served fills one goods of the order;
/// when all are served it leaves its money (and, for the stage's event guest, a vitamin) on the chair.
/// When its patience runs out it leaves angry and unserved.
/// </summary>
public class Customer : MonoBehaviour
{
	enum CUSTOMER_STATE
	{
		NONE,
		ENTER,
		WAIT,
		LEAVE
	}

	private const float WALK_SPEED = 600.0f;		// units per second
	private const float WALK_DISTANCE = 500.0f;		// the door is this far left of the chair
	private const float LEAVE_DELAY = 1.0f;			// seconds the guest shows its mood before going

	private GuestItems m_Guest = GuestItems.None;
	private int m_ChairID;
	private List<GoodsItems> m_Goods = new List<GoodsItems>();
	private int m_ServedCnt = 0;
	private bool m_bEventGuest = false;
	private bool m_bServed = false;
	private Vector3 m_SeatPos;
	private CUSTOMER_STATE m_State = CUSTOMER_STATE.NONE;
	private string m_CurMotion = string.Empty;

	private SkeletonAnimation m_Ani = null;
	private GameObject m_Balloon = null;
	private List<GameObject> m_GoodsIcon = new List<GameObject>();
	private Color m_GoodsColor = Color.white;

	private byte[] _waittime;
	private float m_WaitTime
	{
		get { return MemEnc.GetFloat(_waittime); }
		set { _waittime = MemEnc.SetFloat(value); }
	}

	private byte[] _time;
	private float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}

	private byte[] _price;
	private int m_Price
	{
		get { return MemEnc.GetInt(_price); }
		set { _price = MemEnc.SetInt(value); }
	}

	private byte[] _tip;
	private int m_Tip
	{
		get { return MemEnc.GetInt(_tip); }
		set { _tip = MemEnc.SetInt(value); }
	}

	public GuestItems Guest
	{
		get { return m_Guest; }
	}

	/// <summary>
	/// Seated and still waiting for goods: only then does it take a dish.
	/// </summary>
	public bool IsWaiting
	{
		get { return m_State == CUSTOMER_STATE.WAIT; }
	}

	/// <summary>
	/// The goods of the order that the customer takes next (while it is waiting).
	/// </summary>
	public GoodsItems NextGoods
	{
		get { return m_Goods[m_ServedCnt]; }
	}

	public void InitCustomer(GuestItems guest, List<GoodsItems> goods, int chair_id, Vector3 seat, bool walk, bool event_guest)
	{
		m_Guest = guest;
		m_Goods = goods;
		m_ChairID = chair_id;
		m_SeatPos = seat;
		m_bEventGuest = event_guest;
		m_ServedCnt = 0;
		m_Price = 0;
		m_Tip = 0;
		m_Time = 0.0f;

		// Patience: the goods' wait times, corrected for the platform, plus the interior upgrades.
		int wait = JsonParse.Instance.GetGoodsDefaultWaitTime(m_Goods);
		wait = JsonParse.Instance.WaitTimeCorrection(GameExtern.Instance.AreaItem, wait);
		wait += GameManager.Instance.GetInteirorValue(UpgradeAttribute.WaitTime);
		m_WaitTime = wait;

		gameObject.name = "Customer_" + chair_id;

		BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
		box.size = new Vector2(160.0f, 260.0f);
		box.offset = new Vector2(0.0f, 100.0f);
		box.isTrigger = true;

		GameObject prefab = MyAssetBundle.LoadPrefab("customer", guest.ToString() + "_Prefab");
		if (prefab != null)
		{
			GameObject body = Instantiate(prefab) as GameObject;
			MyAssetBundle.ChangeShader(body);
			body.transform.parent = gameObject.transform;
			body.transform.localPosition = Vector3.zero;
			body.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			m_Ani = body.GetComponentInChildren<SkeletonAnimation>();
			// The customer is taken as a whole: only its own collider counts.
			foreach (BoxCollider2D col in body.GetComponentsInChildren<BoxCollider2D>())
			{
				col.enabled = false;
			}
		}

		CreateOrderBalloon();

		if (TutorialManager.Instance.m_IsTutorial)
		{
			SetGoodsColor(TutorialManager.Instance.GetGoodsColor());
		}

		if (walk)
		{
			gameObject.transform.position = new Vector3(m_SeatPos.x - WALK_DISTANCE, m_SeatPos.y, m_SeatPos.z);
			m_Balloon.SetActive(false);
			m_State = CUSTOMER_STATE.ENTER;
			SetMotion("move", true);
		}
		else
		{
			gameObject.transform.position = m_SeatPos;
			Sit();
		}
	}

	private void CreateOrderBalloon()
	{
		GameObject prefab = Resources.Load("Prefabs/Box/OrderBalloon") as GameObject;
		if (prefab != null)
		{
			m_Balloon = Instantiate(prefab) as GameObject;
		}
		else
		{
			m_Balloon = new GameObject();
		}
		m_Balloon.name = "Order_UI";
		m_Balloon.transform.parent = gameObject.transform;
		m_Balloon.transform.localPosition = new Vector3(0.0f, 260.0f, -1.0f);
		m_Balloon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		for (int i = 0; i < m_Goods.Count; ++i)
		{
			GameObject icon = null;
			GameObject icon_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Order_" + m_Goods[i].ToString());
			if (icon_prefab != null)
			{
				icon = Instantiate(icon_prefab) as GameObject;
				MyAssetBundle.ChangeShader(icon);
			}
			else
			{
				icon = new GameObject();
			}
			icon.name = m_Goods[i].ToString();
			icon.transform.parent = m_Balloon.transform;
			icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// Goods sit side by side, 90 apart, centred on the balloon.
			icon.transform.localPosition = new Vector3((i - (m_Goods.Count - 1) * 0.5f) * 90.0f, 0.0f, -1.0f);
			m_GoodsIcon.Add(icon);
		}

		foreach (BoxCollider2D col in m_Balloon.GetComponentsInChildren<BoxCollider2D>())
		{
			col.enabled = false;
		}
	}

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
		{
			return;
		}

		switch (m_State)
		{
		case CUSTOMER_STATE.ENTER:
			Vector3 pos = gameObject.transform.position;
			pos.x += WALK_SPEED * Time.deltaTime;
			if (pos.x >= m_SeatPos.x)
			{
				gameObject.transform.position = m_SeatPos;
				Sit();
			}
			else
			{
				gameObject.transform.position = pos;
			}
			break;

		case CUSTOMER_STATE.WAIT:
			// Patience holds while a tutorial explains the stage.
			if (TutorialManager.Instance.m_IsTutorial || ImageTutorialManager.Instance.m_IsTutorial)
			{
				return;
			}
			m_Time += Time.deltaTime;
			if (m_Time >= m_WaitTime)
			{
				Leave(false);
			}
			else
			{
				SetMotion(GetWaitMotion(), true);
			}
			break;
		}
	}

	private void Sit()
	{
		m_State = CUSTOMER_STATE.WAIT;
		m_Balloon.SetActive(true);
		SetMotion(GetWaitMotion(), true);
	}

	// The part of its patience used up, 0 to 1.
	private float GetWaitRate()
	{
		if (m_WaitTime <= 0.0f)
		{
			return 1.0f;
		}
		return m_Time / m_WaitTime;
	}

	// Calm for the first half of its patience, impatient up to 80%, then close to leaving.
	private string GetWaitMotion()
	{
		float per = GetWaitRate();
		if (per < 0.5f)
		{
			return "wait_0";
		}
		if (per < 0.8f)
		{
			return "wait_1";
		}
		return "wait_2";
	}

	private void SetMotion(string motion, bool loop)
	{
		if (m_CurMotion == motion)
		{
			return;
		}
		m_CurMotion = motion;
		if (m_Ani != null)
		{
			m_Ani.state.SetAnimation(0, motion, loop);
		}
	}

	/// <summary>
	/// A dish worth price fills the next goods of the order (the shop hands over only that goods). Served in the first half of its
	/// patience the guest is delighted and tips the interior bonus percentage of the price; in master
	/// mode that fills the master's gauge by the perfect score, otherwise by the good score.
	/// </summary>
	public void Serve(int price)
	{
		if (!IsWaiting)
		{
			return;
		}

		bool perfect = GetWaitRate() < 0.5f;
		GoodsItems goods = m_Goods[m_ServedCnt];

		m_Price += price;
		if (perfect)
		{
			m_Tip += price * GameManager.Instance.GetInteirorValue(UpgradeAttribute.Bonus) / 100;
		}

		int time_bonus = JsonParse.Instance.GetGoodsTimeBonus(goods);
		if (time_bonus > 0)
		{
			GameManager.Instance.AddPlayTime(time_bonus);
		}

		if (GameExtern.Instance.IsMasterMode)
		{
			SettingType score = perfect ? SettingType.MasterPerfectScore : SettingType.MasterGoodScore;
			GameManager.Instance.SetCheckScore(JsonParse.Instance.GetSettingValue(score), m_ChairID);
			GameManager.Instance.ResetCheckScore();
		}

		m_GoodsIcon[m_ServedCnt].SetActive(false);
		++m_ServedCnt;

		if (m_ServedCnt >= m_Goods.Count)
		{
			m_bServed = true;
			SetMotion(perfect ? "happy" : "good", false);
			Leave(true);
		}
	}

	/// <summary>
	/// Patience back to full (the master's wait-time bonus, an appetizer).
	/// </summary>
	public void FullWaitTime()
	{
		m_Time = 0.0f;
		if (IsWaiting)
		{
			SetMotion(GetWaitMotion(), true);
		}
	}

	private void Leave(bool served)
	{
		if (m_State == CUSTOMER_STATE.LEAVE)
		{
			return;
		}
		m_State = CUSTOMER_STATE.LEAVE;
		m_Balloon.SetActive(false);

		if (!served)
		{
			SetMotion("angry", false);
		}

		Invoke("Exit", LEAVE_DELAY);
	}

	/// <summary>
	/// The stage is over: the guest goes at once, paying for what was served.
	/// </summary>
	public void GetOut()
	{
		if (m_State == CUSTOMER_STATE.LEAVE)
		{
			return;
		}
		m_State = CUSTOMER_STATE.LEAVE;
		m_Balloon.SetActive(false);
		Exit();
	}

	private void Exit()
	{
		CancelInvoke();

		if (m_Price > 0)
		{
			ChairManager.Instance.SetMoneyToChair(default(MONEY_EFFECT), m_ChairID, m_Price, m_Tip, m_SeatPos);
		}
		if (m_bServed && m_bEventGuest)
		{
			ChairManager.Instance.SetEnergyToChair(m_ChairID, m_SeatPos, 1);
		}

		GameManager.Instance.AppendResultData(m_Guest, m_bServed, m_Price + m_Tip);
		ChairManager.Instance.SetEmptyChair(m_ChairID);
		CustomerManager.Instance.ExitCustomer(this, m_bServed);

		Destroy(gameObject);
	}

	public void ShowOrderBalloon(bool show)
	{
		if (m_Balloon != null)
		{
			m_Balloon.SetActive(show && IsWaiting);
		}
	}

	public void SetGoodsColor(Color color)
	{
		m_GoodsColor = color;
		foreach (GameObject icon in m_GoodsIcon)
		{
			foreach (tk2dSprite sprite in icon.GetComponentsInChildren<tk2dSprite>())
			{
				sprite.color = m_GoodsColor;
			}
		}
	}

	public void Pause()
	{
		if (m_Ani != null)
		{
			m_Ani.timeScale = 0.0f;
		}
	}

	public void Resume()
	{
		if (m_Ani != null)
		{
			m_Ani.timeScale = 1.0f;
		}
	}

	#region Collider
	void OnTriggerEnter2D(Collider2D col)
	{
		if (!IsWaiting)
		{
			return;
		}
		if (GameManager.Instance.m_SelectObj == null || col.gameObject != GameManager.Instance.m_SelectObj)
		{
			return;
		}
		GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == gameObject)
		{
			return;
		}
		OnTriggerEnter2D(col);
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}
	#endregion

	void Selected()
	{
		if (m_Balloon != null)
		{
			m_Balloon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
		}
	}

	void UnSelected()
	{
		if (m_Balloon != null)
		{
			m_Balloon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
}
