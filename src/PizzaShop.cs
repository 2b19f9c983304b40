using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pizza restaurant (A_0017). Besides the common kitchen (ThemeShop):
/// - the dough bowls (B_17001, with their DoughBowl) from their stand take the stuffs, rest on the
///   dough tables (TABLE_TYPE.FIRST, DoughTable) and bake in the fire pots (PizzaFirePotSlot);
/// - the fire pots bake only while the fire burns: a log from the wood stock (Wood, S_17058) fed to
///   the fire (WoodFire) keeps it burning for the oven machine's (M_17004) operation time;
/// - the drink dispensers (SoftDrink, machine taking S_17012) and the fryer (ShrimpFried, machine
///   taking S_17015), which serves its bowls on the free tables of TABLE_TYPE.SECOND.
/// </summary>
public class PizzaShop : ThemeShop
{
	private const int MAX_DRINK = 3;
	private const int FIRE_POT_PLACE = 2;		// places for a bowl on each floor of the fire pot

	private Vector3[] m_DoughTablePos = new Vector3[]
	{
		new Vector3(-260.0f, -330.0f, -120.0f),
		new Vector3(-90.0f, -330.0f, -120.0f),
		new Vector3(80.0f, -330.0f, -120.0f)
	};

	private Vector3[] m_SecondTablePos = new Vector3[]
	{
		new Vector3(-640.0f, -250.0f, -110.0f),
		new Vector3(-540.0f, -250.0f, -110.0f),
		new Vector3(-440.0f, -250.0f, -110.0f)
	};

	private Vector3[] m_FirePotPos = new Vector3[]
	{
		new Vector3(560.0f, -330.0f, -150.0f),
		new Vector3(560.0f, -190.0f, -150.0f)
	};

	private List<DoughTable> m_DoughTableList = new List<DoughTable>();
	private DoughBowl[] m_TableBowl;
	private List<DoughBowl> m_DoughBowlList = new List<DoughBowl>();
	private Dictionary<DoughBowl, List<StuffItems>> m_DoughStuff = new Dictionary<DoughBowl, List<StuffItems>>();
	// The seconds each pizza has been in the fire pot.
	private Dictionary<DoughBowl, float> m_BakeTime = new Dictionary<DoughBowl, float>();

	private Bowl[] m_SecondTableBowl;
	private int m_ReservedTable = -1;

	private List<PizzaFirePotSlot> m_FirePotList = new List<PizzaFirePotSlot>();
	private WoodFire m_WoodFire = null;
	private int m_FireDuration = 0;
	private bool m_bFire = false;

	private byte[] _firetime;
	private float m_FireTime
	{
		get { return MemEnc.GetFloat(_firetime); }
		set { _firetime = MemEnc.SetFloat(value); }
	}

	public void InitPizzaShop()
	{
		m_SecondTableBowl = new Bowl[m_SecondTablePos.Length];
		m_TableBowl = new DoughBowl[m_DoughTablePos.Length];
		m_FireTime = 0.0f;

		InitShop();
		CreateDoughTables();
	}

	void LateUpdate()
	{
		if (!m_bPlayGame || m_bPause || m_bGameOver)
		{
			return;
		}

		m_DoughBowlList.RemoveAll(b => b == null);
		List<DoughBowl> gone = new List<DoughBowl>();
		foreach (DoughBowl bowl in m_DoughStuff.Keys)
		{
			if (bowl == null)
			{
				gone.Add(bowl);
			}
		}
		foreach (DoughBowl bowl in gone)
		{
			m_DoughStuff.Remove(bowl);
			m_BakeTime.Remove(bowl);
		}

		// A table is free again once its bowl is gone or has gone into the fire pot.
		for (int i = 0; i < m_DoughTableList.Count; ++i)
		{
			if (m_TableBowl[i] != null && m_TableBowl[i].m_FloorID == -1)
			{
				continue;
			}
			m_TableBowl[i] = null;
			if (!m_DoughTableList[i].GetEmpty())
			{
				m_DoughTableList[i].SetEmpty(true);
			}
		}

		if (m_bFire && m_FireTime > 0.0f)
		{
			m_FireTime -= Time.deltaTime;
			if (m_FireTime <= 0.0f)
			{
				m_FireTime = 0.0f;
				m_bFire = false;
			}
		}

		// A pizza that the fire pot took (while the fire burned) is done after the oven's operation time.
		foreach (DoughBowl bowl in m_DoughBowlList)
		{
			if (bowl.m_FloorID == -1 || bowl.m_CurMotion != DOUGH_BOWL_MOTION.WAIT)
			{
				continue;
			}
			float time = 0.0f;
			m_BakeTime.TryGetValue(bowl, out time);
			m_BakeTime[bowl] = time + Time.deltaTime;
			if (m_BakeTime[bowl] >= m_FireDuration)
			{
				bowl.SetDoughBowlMotion(DOUGH_BOWL_MOTION.DANGER);
			}
		}
	}

	//--------------------------------------------------
	// Kitchen
	//--------------------------------------------------
	protected override void LoadStuffSource(StuffItems item)
	{
		if (item != StuffItems.S_17058)
		{
			base.LoadStuffSource(item);
			return;
		}

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + item.ToString());
		GameObject obj = Instantiate(prefab) as GameObject;
		Wood wood = obj.AddComponent<Wood>();
		wood.InitWoodUI();
	}

	protected override void CreateMachine(MachineItems id, MachineStruct machine)
	{
		if (id == MachineItems.M_17004)
		{
			if (machine != null)
			{
				CreateFire(machine);
			}
			return;
		}

		if (IsMachineOf(id, StuffItems.S_17012))
		{
			if (machine == null)
			{
				return;
			}
			int slot = 0;
			foreach (GameObject obj in CreateMachineSlots(machine, MAX_DRINK))
			{
				SoftDrink drink = obj.AddComponent<SoftDrink>();
				drink.InitSoftDrink(new MachineInfo(machine), slot++);
			}
		}
		else if (IsMachineOf(id, StuffItems.S_17015))
		{
			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id.ToString());
			if (prefab == null)
			{
				return;
			}
			GameObject obj = Instantiate(prefab) as GameObject;
			m_MachineList.Add(obj);
			ShrimpFried fried = obj.AddComponent<ShrimpFried>();
			// A fryer the stage has not opened yet stands there locked.
			if (machine == null)
			{
				fried.InitShrimpFried();
			}
			else
			{
				fried.InitShrimpFried(new MachineInfo(machine), true);
			}
		}
	}

	// The wood fire and the fire pot floors of the oven.
	private void CreateFire(MachineStruct machine)
	{
		m_FireDuration = machine.OperationTime;

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "WoodFire");
		if (prefab != null)
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			m_WoodFire = obj.AddComponent<WoodFire>();
			m_WoodFire.InitWoodFire();
			m_MachineList.Add(obj);
		}

		prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "FirePotSlot");
		if (prefab == null)
		{
			return;
		}
		for (int floor = 0; floor < m_FirePotPos.Length; ++floor)
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			MyAssetBundle.ChangeShader(obj);
			obj.name = "FirePotSlot_" + floor;
			obj.transform.position = m_FirePotPos[floor];
			if (obj.GetComponent<BoxCollider2D>() == null)
			{
				BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
				box.size = new Vector2(240.0f, 120.0f);
			}
			if (obj.GetComponent<MeshRenderer>() == null)
			{
				obj.AddComponent<MeshRenderer>();
			}

			List<Vector3> places = new List<Vector3>();
			for (int i = 0; i < FIRE_POT_PLACE; ++i)
			{
				places.Add(new Vector3(m_FirePotPos[floor].x + (i - 0.5f) * 120.0f, m_FirePotPos[floor].y, m_FirePotPos[floor].z - 1.0f));
			}

			PizzaFirePotSlot slot = obj.AddComponent<PizzaFirePotSlot>();
			slot.InitFirePotSlot(floor, machine.OperationTime, places, false);
			m_FirePotList.Add(slot);
		}
	}

	// The dough tables: as many as the area's dough table item has slots (at least one).
	private void CreateDoughTables()
	{
		AreaItems area = GameExtern.Instance.AreaItem;
		foreach (ItemStruct item in JsonParse.Instance.GetItemList(area, "T"))
		{
			if (!Enum.IsDefined(typeof(TableItems), item.ID) || item.ID == TableItems.T_17002.ToString())
			{
				continue;
			}
			TableItems table = (TableItems)Enum.Parse(typeof(TableItems), item.ID);
			if (!JsonParse.Instance.IsEnableItem(area, GameExtern.Instance.NormalStage, table))
			{
				continue;
			}
			GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), item.ID);
			if (prefab == null)
			{
				continue;
			}

			int count = Mathf.Clamp(ModelManager.Instance.GetItemData().GetSlotLv(item.ID), 1, m_DoughTablePos.Length);
			for (int i = 0; i < count; ++i)
			{
				GameObject obj = Instantiate(prefab) as GameObject;
				MyAssetBundle.ChangeShader(obj);
				if (obj.GetComponent<BoxCollider2D>() == null)
				{
					BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
					box.size = new Vector2(150.0f, 100.0f);
				}
				DoughTable dough_table = obj.AddComponent<DoughTable>();
				dough_table.InitTables(table, i, m_DoughTablePos[i], obj.transform.localScale);
				m_DoughTableList.Add(dough_table);
			}
			return;
		}
	}

	//--------------------------------------------------
	// Fire
	//--------------------------------------------------
	/// <summary>
	/// A log has gone into the fire (WoodFire.Collision): the oven is lit.
	/// </summary>
	public void SetFireMotion()
	{
		m_bFire = true;
	}

	/// <summary>
	/// The log has caught (end of the feed animation): the fire burns for the oven's operation time.
	/// </summary>
	public void SetFireTime()
	{
		m_bFire = true;
		m_FireTime = m_FireDuration;
	}

	/// <summary>
	/// The log of the wood stock just pressed; it is taken in hand when the press is over.
	/// </summary>
	public GameObject CreateStuffFromWoodUI(StuffItems item)
	{
		return CreateStuffFromTouch(item);
	}

	//--------------------------------------------------
	// Tables
	//--------------------------------------------------
	/// <summary>
	/// A dough bowl is put down on dough table table_id (GameManager.CollisionDoughTable).
	/// </summary>
	public void SetFullDoughTable(int table_id, DoughBowl bowl)
	{
		DoughTable table = m_DoughTableList[table_id];
		table.SetEmpty(false);
		m_TableBowl[table_id] = bowl;

		Vector3 pos = table.GetObjPos();
		pos.z = pos.z - 1.0f;
		bowl.gameObject.transform.position = pos;
	}

	/// <summary>
	/// A free table of the type, or -1. A free SECOND table is kept for the bowl that the fryer puts
	/// on it next (AddBowlList).
	/// </summary>
	public int GetEmptyTableIndex(TABLE_TYPE type)
	{
		switch (type)
		{
		case TABLE_TYPE.FIRST:
			for (int i = 0; i < m_DoughTableList.Count; ++i)
			{
				if (m_DoughTableList[i].GetEmpty())
				{
					return i;
				}
			}
			break;
		case TABLE_TYPE.SECOND:
			for (int i = 0; i < m_SecondTableBowl.Length; ++i)
			{
				if (m_SecondTableBowl[i] == null && m_ReservedTable != i)
				{
					m_ReservedTable = i;
					return i;
				}
			}
			break;
		}
		return -1;
	}

	public Vector3 GetTablePos(TABLE_TYPE type, int index)
	{
		if (type == TABLE_TYPE.FIRST)
		{
			return m_DoughTableList[index].GetObjPos();
		}
		return m_SecondTablePos[index];
	}

	public Vector3 GetTableScale(TABLE_TYPE type, int index)
	{
		if (type == TABLE_TYPE.FIRST)
		{
			return m_DoughTableList[index].GetObjScale();
		}
		return new Vector3(1.0f, 1.0f, 1.0f);
	}

	public override void AddBowlList(Bowl bowl)
	{
		base.AddBowlList(bowl);
		if (m_ReservedTable != -1)
		{
			m_SecondTableBowl[m_ReservedTable] = bowl;
			m_ReservedTable = -1;
		}
	}

	//--------------------------------------------------
	// Touch
	//--------------------------------------------------
	protected override void CreateBowlFromStand(GameObject stand, string id)
	{
		if (id != "B_17001")
		{
			base.CreateBowlFromStand(stand, id);
			return;
		}

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id);
		if (prefab == null)
		{
			return;
		}
		GameObject obj = Instantiate(prefab) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		obj.name = id;
		Vector3 pos = stand.transform.position;
		pos.z = pos.z - 1.0f;
		obj.transform.position = pos;

		DoughBowl bowl = obj.GetComponentInChildren<DoughBowl>();
		if (bowl == null)
		{
			bowl = obj.AddComponent<DoughBowl>();
		}
		m_DoughBowlList.Add(bowl);

		SelectObject(obj);
	}

	protected override bool ClickObject(GameObject obj)
	{
		Wood wood = obj.GetComponent<Wood>();
		if (wood != null)
		{
			wood.ClickWoodUI();
			return true;
		}

		SoftDrink drink = obj.GetComponent<SoftDrink>();
		if (drink != null)
		{
			drink.ClickSoftDrink();
			return true;
		}

		ShrimpFried fried = obj.GetComponent<ShrimpFried>();
		if (fried != null)
		{
			fried.ClickShrimpFried();
			return true;
		}

		DoughBowl bowl = obj.GetComponentInChildren<DoughBowl>();
		if (bowl != null && m_DoughBowlList.Contains(bowl))
		{
			SelectObject(bowl.gameObject);
			return true;
		}

		return base.ClickObject(obj);
	}

	protected override bool IsCounterBowl(GameObject obj)
	{
		DoughBowl bowl = obj.GetComponentInChildren<DoughBowl>();
		if (bowl != null && m_DoughBowlList.Contains(bowl))
		{
			return true;
		}
		return base.IsCounterBowl(obj);
	}

	protected override void DropObject(GameObject target)
	{
		if (m_WoodFire != null && target == m_WoodFire.gameObject)
		{
			m_WoodFire.Collision(m_SelectObj);
			return;
		}

		DoughTable table = target.GetComponent<DoughTable>();
		if (table != null)
		{
			CollisionDoughTable(m_DoughTableList);
			return;
		}

		PizzaFirePotSlot slot = target.GetComponent<PizzaFirePotSlot>();
		if (slot != null)
		{
			// The pot bakes only while the fire burns; a bowl it takes stays there.
			if (m_bFire && slot.Collision(m_SelectObj))
			{
				m_SelectObj = null;
			}
			return;
		}

		DoughBowl dough = target.GetComponentInChildren<DoughBowl>();
		if (dough != null && m_DoughBowlList.Contains(dough))
		{
			GameObject stuff = m_SelectObj;
			StuffItems item = CheckCollisionDoughBowl(m_DoughBowlList);
			if (item != StuffItems.None)
			{
				if (!m_DoughStuff.ContainsKey(dough))
				{
					m_DoughStuff[dough] = new List<StuffItems>();
				}
				m_DoughStuff[dough].Add(item);
				// The dough with its topping is a pizza to bake.
				dough.m_CompleteGoods = DOUGH_BOWL_GOODS.PIZZA;
			}
			if (m_SelectObj == null)
			{
				m_SourceStuff.Remove(stuff);
			}
			return;
		}

		base.DropObject(target);
	}

	/// <summary>
	/// A baked pizza (a dough bowl with its goods, done in the fire pot) is worth the dough bowl and the stuffs in it.
	/// </summary>
	protected override bool GetDishPrice(GameObject obj, out int price)
	{
		DoughBowl dough = obj.GetComponentInChildren<DoughBowl>();
		if (dough != null)
		{
			price = 0;
			if (dough.m_CompleteGoods == DOUGH_BOWL_GOODS.NONE || dough.m_CurMotion != DOUGH_BOWL_MOTION.DANGER)
			{
				return false;
			}
			price = GetItemPrice(GetItemName(dough.gameObject));
			List<StuffItems> list = null;
			if (m_DoughStuff.TryGetValue(dough, out list))
			{
				foreach (StuffItems item in list)
				{
					price += GetPrice(item.ToString(), m_Info.GetInfo(item).Lv);
				}
			}
			return true;
		}

		return base.GetDishPrice(obj, out price);
	}

	// A baked pizza is the goods of the dough bowl with the stuffs put in it.
	protected override GoodsItems GetDishGoods(GameObject obj)
	{
		DoughBowl dough = obj.GetComponentInChildren<DoughBowl>();
		if (dough != null)
		{
			List<StuffItems> list = null;
			m_DoughStuff.TryGetValue(dough, out list);
			return GetGoods(GetItemName(dough.gameObject), list ?? new List<StuffItems>());
		}

		return base.GetDishGoods(obj);
	}
}
