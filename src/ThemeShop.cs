using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// What the 18 theme shops have in common: the stage's GameManager work that none of GameManager's own
/// code starts. ThemeManager adds the area's shop (a GameManager, so GameManager.Instance finds it) and
/// calls its InitXShop, which runs InitShop: InitGame, the hall, the trash, the kitchen (a source for
/// every stuff and bowl the stage has opened, the theme's machines), the ready sign, the music, and a
/// second later OpenAnimation, which leads to PlayGame. From then on Update reads the touch
/// (CheckTouch): a press takes a stuff from its source, a bowl from its stand, or a dish; a drag moves
/// it (MoveSelectObj); a release drops it on what it is over - the trash, a bowl, a customer, a theme
/// machine - or sends it back (RemoveSelectObj). A theme shop adds its own sources, machines and drop
/// targets through the virtual steps below.
/// The shop object also takes the messages sent to ThemeManager.m_ObjShop: AddBowlList, AddAppetizer,
/// PauseGame, ResumeGame, PauseSound and ResumeSound.
/// </summary>
public class ThemeShop : GameManager
{
	private const float OPEN_DELAY = 1.0f;			// seconds the ready sign shows before it moves
	private const float REDUCE_INTERVAL = 0.1f;		// seconds between two drains of the master gauge
	private const float APPETIZER_GAP = 90.0f;		// room between two appetizers on the counter

	// Bowls on the counter: made from a stand, or handed over by a machine (AddBowlList).
	protected List<Bowl> m_BowlList = new List<Bowl>();
	// Bowls a machine handed over with its product in them.
	private List<Bowl> m_MachineBowl = new List<Bowl>();
	// The stuffs each bowl has taken, and the bowls that hold something (a dish).
	private Dictionary<Bowl, List<StuffItems>> m_BowlStuff = new Dictionary<Bowl, List<StuffItems>>();
	private List<Bowl> m_FilledBowl = new List<Bowl>();
	// The bowl each stand made last, so a stand makes a new one only once it is gone.
	private Dictionary<GameObject, Bowl> m_StandBowl = new Dictionary<GameObject, Bowl>();
	// Stuffs taken raw from a source: they go into bowls and machines, never to a customer.
	protected List<GameObject> m_SourceStuff = new List<GameObject>();
	// The theme's machines; they get Pause/Resume and PauseSound/ResumeSound.
	protected List<GameObject> m_MachineList = new List<GameObject>();
	// Appetizers waiting on the counter (master mode).
	private List<GameObject> m_AppetizerList = new List<GameObject>();

	// The object pressed last, and a stuff a theme source made during that press.
	protected GameObject m_TouchObj = null;
	private GameObject m_CreatedStuff = null;

	// A press that began with nothing in hand (an object still going back is not dragged again).
	private bool m_bDrag = false;
	private bool m_bEndTouch = false;

	private Sound m_Bgm = null;
	private bool m_bImageShot = false;

	//--------------------------------------------------
	// Setup
	//--------------------------------------------------
	protected void InitShop()
	{
		InitGame();
		CreateHall();
		CreateTrash();
		LoadKitchen();
		LoadOpen();
		PlayBgm();

		Invoke("OpenAnimation", OPEN_DELAY);
		InvokeRepeating("ReduceMasterScore", OPEN_DELAY, REDUCE_INTERVAL);
	}

	private void CreateHall()
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Hall");
		if (prefab == null)
		{
			return;
		}
		GameObject hall = Instantiate(prefab) as GameObject;
		hall.name = "Hall";
		MyAssetBundle.ChangeShader(hall);
		SetBgEffectObj(hall);
	}

	/// <summary>
	/// A source for every stuff and a stand for every bowl of the area (JsonParse.GetItemList) that
	/// the stage has opened and that has its "UI_" art, then the theme's machines.
	/// </summary>
	private void LoadKitchen()
	{
		AreaItems area = GameExtern.Instance.AreaItem;

		foreach (ItemStruct item in JsonParse.Instance.GetItemList(area, "S"))
		{
			if (!Enum.IsDefined(typeof(StuffItems), item.ID) || !HasPrefab("UI_" + item.ID))
			{
				continue;
			}
			StuffItems stuff = (StuffItems)Enum.Parse(typeof(StuffItems), item.ID);
			if (JsonParse.Instance.IsEnableItem(area, GameExtern.Instance.NormalStage, stuff))
			{
				LoadStuffSource(stuff);
			}
		}

		foreach (ItemStruct item in JsonParse.Instance.GetItemList(area, "B"))
		{
			if (!Enum.IsDefined(typeof(BowlItems), item.ID) || !HasPrefab("UI_" + item.ID))
			{
				continue;
			}
			BowlItems bowl = (BowlItems)Enum.Parse(typeof(BowlItems), item.ID);
			LoadSauceUI(area, GameExtern.Instance.NormalStage, bowl);
		}

		foreach (ItemStruct item in JsonParse.Instance.GetItemList(area, "M"))
		{
			if (!Enum.IsDefined(typeof(MachineItems), item.ID))
			{
				continue;
			}
			MachineItems id = (MachineItems)Enum.Parse(typeof(MachineItems), item.ID);
			MachineStruct machine = null;
			if (JsonParse.Instance.IsEnableItem(area, GameExtern.Instance.NormalStage, id))
			{
				int operation_lv = ModelManager.Instance.GetItemData().GetOperationLv(item.ID);
				int slot_lv = ModelManager.Instance.GetItemData().GetSlotLv(item.ID);
				machine = JsonParse.Instance.GetItemInfo(id, operation_lv, slot_lv);
			}
			CreateMachine(id, machine);
		}
	}

	/// <summary>
	/// The source of one stuff: its "UI_" art, a Spine one or a sprite one.
	/// </summary>
	protected virtual void LoadStuffSource(StuffItems item)
	{
		AreaItems area = GameExtern.Instance.AreaItem;
		GameObject prefab = MyAssetBundle.LoadPrefab(area.ToString(), "UI_" + item.ToString());
		if (prefab.GetComponentInChildren<SkeletonAnimation>() != null)
		{
			LoadSauceUIFromSpine(area, GameExtern.Instance.NormalStage, item);
		}
		else
		{
			LoadSauceUI(area, GameExtern.Instance.NormalStage, item);
		}
	}

	/// <summary>
	/// One machine of the area; machine is null while the stage has not opened it.
	/// </summary>
	protected virtual void CreateMachine(MachineItems id, MachineStruct machine)
	{
	}

	// True when one of the machine's recipes takes this stuff (a machine without recipes takes none).
	protected bool IsMachineOf(MachineItems id, StuffItems input)
	{
		List<MachineTable> recipes = null;
		try
		{
			recipes = JsonParse.Instance.GetMachineFunc(id);
		}
		catch (DataNotFoundException)
		{
			return false;
		}
		foreach (MachineTable recipe in recipes)
		{
			if (recipe.Input.Contains(input))
			{
				return true;
			}
		}
		return false;
	}

	// One object per slot of the machine (at most max_slot), with its own MachineInfo.
	protected List<GameObject> CreateMachineSlots(MachineStruct machine, int max_slot)
	{
		List<GameObject> list = new List<GameObject>();
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), machine.ID.ToString());
		if (prefab == null)
		{
			return list;
		}
		int count = Mathf.Min(machine.SlotCount, max_slot);
		for (int i = 0; i < count; ++i)
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			m_MachineList.Add(obj);
			list.Add(obj);
		}
		return list;
	}

	protected bool HasPrefab(string name)
	{
		return MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), name) != null;
	}

	private void PlayBgm()
	{
		if (GameSetting.Instance.Music == 0)
		{
			return;
		}
		GameObject obj = new GameObject("Sound");
		m_Bgm = obj.AddComponent<Sound>();
		m_Bgm.PlayOn("BGM_" + GameExtern.Instance.GetAreaString(), obj, false);
	}

	//--------------------------------------------------
	// Frame
	//--------------------------------------------------
	void Update()
	{
		if (!m_bPlayGame)
		{
			return;
		}

		CleanLists();

		if (m_bPause || m_bGameOver || m_bTimeOver)
		{
			// At the end what is in hand goes back, once.
			if ((m_bGameOver || m_bTimeOver) && !m_bEndTouch)
			{
				m_bEndTouch = true;
				m_bDrag = false;
				if (m_SelectObj != null)
				{
					ReleaseDropTarget();
					RemoveSelectObj();
				}
			}
			return;
		}

		CheckTouch();
		if (m_bDown)
		{
			TouchDown();
		}
		if (m_bMove && m_bDrag)
		{
			MoveSelectObj();
		}
		if (m_bUp)
		{
			TouchUp();
		}

		if (m_BgBack != null && m_BgFront != null)
		{
			CheckBgEffect();
		}
	}

	private void ReduceMasterScore()
	{
		if (!m_bPlayGame || m_bPause || m_bGameOver || TutorialManager.Instance.m_IsTutorial)
		{
			return;
		}
		UpdateReduceMasterScore();
	}

	// Destroyed objects leave the lists (a destroyed object compares equal to null).
	private void CleanLists()
	{
		m_BowlList.RemoveAll(b => b == null);
		m_FilledBowl.RemoveAll(b => b == null);
		m_MachineBowl.RemoveAll(b => b == null);
		m_SourceStuff.RemoveAll(o => o == null);
		m_AppetizerList.RemoveAll(o => o == null);

		List<Bowl> gone = new List<Bowl>();
		foreach (Bowl bowl in m_BowlStuff.Keys)
		{
			if (bowl == null)
			{
				gone.Add(bowl);
			}
		}
		foreach (Bowl bowl in gone)
		{
			m_BowlStuff.Remove(bowl);
		}
	}

	private void TouchDown()
	{
		m_bDrag = (m_SelectObj == null);
		if (m_SelectObj != null)
		{
			return;
		}
		if (UICamera.Raycast(Input.mousePosition) || PopupUIManager.Instance.IsShowPopup())
		{
			return;
		}
		if (ImageTutorialManager.Instance.m_IsTutorial)
		{
			return;
		}

		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
		if (hit.collider == null)
		{
			// Nothing under the finger: the first bowl close to it.
			FindNearObject(m_BowlList);
			return;
		}

		m_TouchObj = hit.collider.gameObject;
		m_CreatedStuff = null;
		ClickObject(m_TouchObj);

		// A stuff that a theme source made (CreateStuffFromXxx) is taken at once.
		if (m_CreatedStuff != null)
		{
			TakeStuff(m_CreatedStuff);
			m_CreatedStuff = null;
		}
	}

	/// <summary>
	/// A press on obj. The common kitchen: a stuff source ("UI_S_"), a bowl stand ("UI_B_"), a bowl,
	/// a finished stuff (a machine's product) or an appetizer. A theme shop checks its own machines
	/// first. True when the press was used.
	/// </summary>
	protected virtual bool ClickObject(GameObject obj)
	{
		if (obj.name.StartsWith("UI_S_"))
		{
			string id = obj.name.Substring(3);
			if (Enum.IsDefined(typeof(StuffItems), id))
			{
				TakeStuff(CreateStuffFromSource((StuffItems)Enum.Parse(typeof(StuffItems), id), obj));
			}
			return true;
		}

		if (obj.name.StartsWith("UI_B_"))
		{
			CreateBowlFromStand(obj, obj.name.Substring(3));
			return true;
		}

		Bowl bowl = obj.GetComponent<Bowl>();
		if (bowl != null && m_BowlList.Contains(bowl))
		{
			SelectObject(obj);
			return true;
		}

		if (m_AppetizerList.Contains(obj))
		{
			SelectObject(obj);
			return true;
		}

		Stuff stuff = obj.GetComponent<Stuff>();
		if (stuff != null)
		{
			SelectObject(obj);
			return true;
		}

		return false;
	}

	/// <summary>
	/// A stuff at its level (InfoManager), placed just in front of its source.
	/// </summary>
	protected GameObject CreateStuffFromSource(StuffItems item, GameObject source)
	{
		if (!HasPrefab(item.ToString()))
		{
			return null;
		}

		GameObject obj = CreateSauce(m_Info.GetInfo(item));
		obj.name = item.ToString();
		Vector3 pos = (source != null) ? source.transform.position : Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = pos.z - 1.0f;
		obj.transform.position = pos;
		m_SourceStuff.Add(obj);
		return obj;
	}

	/// <summary>
	/// For the theme sources (wood, bakery sprites, pancake mixers): the stuff is made now and taken
	/// when the press is over.
	/// </summary>
	protected GameObject CreateStuffFromTouch(StuffItems item)
	{
		m_CreatedStuff = CreateStuffFromSource(item, m_TouchObj);
		return m_CreatedStuff;
	}

	// Takes a new stuff in hand; one the tutorial does not let go is given back as a failure.
	private void TakeStuff(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		SelectObject(obj);
		if (m_SelectObj != obj)
		{
			MyCallBack callback = obj.GetComponent<MyCallBack>();
			if (callback != null)
			{
				callback.ActionCallBack("fail");
			}
			Destroy(obj);
		}
	}

	/// <summary>
	/// A stand gives a new, empty bowl in front of it, or the one it gave that is still there.
	/// </summary>
	protected virtual void CreateBowlFromStand(GameObject stand, string id)
	{
		Bowl bowl = null;
		if (m_StandBowl.TryGetValue(stand, out bowl) && bowl != null)
		{
			SelectObject(bowl.gameObject);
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

		bowl = obj.AddComponent<Bowl>();
		bowl.InitBowl(id, TABLE_TYPE.NONE, 0, pos, obj.transform.localScale, GoodsType.Combine);
		m_BowlList.Add(bowl);
		m_StandBowl[stand] = bowl;
		OnCreateBowl(bowl);

		SelectObject(obj);
	}

	protected virtual void OnCreateBowl(Bowl bowl)
	{
	}

	private void TouchUp()
	{
		bool drag = m_bDrag;
		m_bDrag = false;
		if (!drag || m_SelectObj == null)
		{
			return;
		}

		FindDropTarget();

		if (m_CollisionObj != null && TutorialManager.Instance.IsButtonUp(m_CollisionObj.name))
		{
			DropObject(m_CollisionObj);
		}

		ReleaseDropTarget();
		if (m_SelectObj != null)
		{
			RemoveSelectObj();
		}
	}

	/// <summary>
	/// Where the physics has given no drop target, the object under the dragged one is told that it
	/// is entered (OnTriggerEnter2D, as the trigger would), so it can offer itself
	/// (GameManager.TriggerEnter). A bowl of the counter takes a stuff even if it does not.
	/// </summary>
	private void FindDropTarget()
	{
		if (m_CollisionObj != null)
		{
			return;
		}
		BoxCollider2D box = m_SelectObj.GetComponent<BoxCollider2D>();
		if (box == null)
		{
			return;
		}

		// Where the dragged object is let go: above the finger by the touch gap, else at the finger.
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		box.enabled = false;
		Collider2D hit = Physics2D.OverlapPoint(new Vector2(pos.x, pos.y + TOUCH_GAP));
		if (hit == null)
		{
			hit = Physics2D.OverlapPoint(new Vector2(pos.x, pos.y));
		}
		box.enabled = true;
		if (hit == null)
		{
			return;
		}

		GameObject target = hit.gameObject;
		target.SendMessage("OnTriggerEnter2D", box, SendMessageOptions.DontRequireReceiver);
		if (m_CollisionObj == null && m_SelectObj != null && IsCounterBowl(target))
		{
			m_CollisionObj = target;
		}
	}

	protected virtual bool IsCounterBowl(GameObject obj)
	{
		Bowl bowl = obj.GetComponent<Bowl>();
		return bowl != null && m_BowlList.Contains(bowl);
	}

	// The drop is over: the target hears that the dragged object has left it (GameManager.TriggerExit,
	// for a target that may have no UnSelected).
	private void ReleaseDropTarget()
	{
		if (m_CollisionObj == null)
		{
			return;
		}
		m_CollisionObj.SendMessage("UnSelected", SendMessageOptions.DontRequireReceiver);
		m_CollisionObj = null;
	}

	/// <summary>
	/// The dragged object (m_SelectObj) is dropped on target. The common targets: the trash, a customer,
	/// a bowl of the counter. A theme shop checks its own first. What is used up is deleted
	/// (m_SelectObj becomes null); what is not goes back.
	/// </summary>
	protected virtual void DropObject(GameObject target)
	{
		if (m_Trash != null && target == m_Trash.gameObject)
		{
			CheckCollisionTrash();
			return;
		}

		Customer customer = target.GetComponent<Customer>();
		if (customer != null)
		{
			DropOnCustomer(customer);
			return;
		}

		Bowl bowl = target.GetComponent<Bowl>();
		if (bowl != null && m_BowlList.Contains(bowl))
		{
			GameObject stuff = m_SelectObj;
			StuffItems item = CheckCollisionBowl(m_BowlList);
			if (item != StuffItems.None)
			{
				AddBowlStuff(bowl, item);
			}
			if (m_SelectObj == null)
			{
				m_SourceStuff.Remove(stuff);
			}
		}
	}

	/// <summary>
	/// A stuff went into a bowl: the bowl now holds a dish.
	/// </summary>
	protected void AddBowlStuff(Bowl bowl, StuffItems item)
	{
		if (!m_BowlStuff.ContainsKey(bowl))
		{
			m_BowlStuff[bowl] = new List<StuffItems>();
		}
		m_BowlStuff[bowl].Add(item);
		if (!m_FilledBowl.Contains(bowl))
		{
			m_FilledBowl.Add(bowl);
		}
	}

	private void DropOnCustomer(Customer customer)
	{
		if (!customer.IsWaiting)
		{
			return;
		}

		// An appetizer gives the customer back all its patience.
		if (m_AppetizerList.Contains(m_SelectObj))
		{
			m_AppetizerList.Remove(m_SelectObj);
			customer.FullWaitTime();
			DeleteSelectObj("success");
			return;
		}

		// Only the goods the customer waits for next is taken; another dish goes back unpaid.
		int price = 0;
		if (!GetDishPrice(m_SelectObj, out price) || GetDishGoods(m_SelectObj) != customer.NextGoods)
		{
			return;
		}
		customer.Serve(price);
		DeleteSelectObj("success");
	}

	/// <summary>
	/// Whether obj is a dish a customer takes, and what it is worth: the price upgrade values
	/// (JsonParse.GetUpgradePrice) of the bowl at its level, of the product a machine put in it
	/// (Bowl names a product "S_n" "B_n") and of the stuffs put in. A bowl with nothing in it, or a
	/// raw stuff from a source, is no dish; a loose product (a cake, a cup) is one when it has a price,
	/// so what a machine burnt is not.
	/// </summary>
	protected virtual bool GetDishPrice(GameObject obj, out int price)
	{
		price = 0;

		Bowl bowl = obj.GetComponent<Bowl>();
		if (bowl != null)
		{
			if (!m_FilledBowl.Contains(bowl))
			{
				return false;
			}
			string name = GetItemName(obj);
			price = GetItemPrice(name) + GetBowlStuffPrice(bowl);
			if (m_MachineBowl.Contains(bowl) && name.StartsWith("B_"))
			{
				price += GetItemPrice("S_" + name.Substring(2));
			}
			return true;
		}

		Stuff stuff = obj.GetComponent<Stuff>();
		if (stuff != null && stuff.m_StuffInfo != null && !m_SourceStuff.Contains(obj))
		{
			price = GetPrice(stuff.m_StuffInfo.ID.ToString(), stuff.m_StuffInfo.Lv);
			return price > 0;
		}

		return false;
	}

	/// <summary>
	/// The goods a dish is (JsonParse.GetRecipe): a bowl makes the goods of its kind whose stuffs
	/// are the ones it holds; a machine's product alone, loose or in a machine's bowl that is no
	/// bowl kind ("B_n"), makes a goods without a bowl. GoodsItems.NONE when it makes none.
	/// </summary>
	protected virtual GoodsItems GetDishGoods(GameObject obj)
	{
		Bowl bowl = obj.GetComponent<Bowl>();
		if (bowl != null)
		{
			return GetGoods(GetItemName(obj), bowl.StuffList.ConvertAll(s => s.ID));
		}

		Stuff stuff = obj.GetComponent<Stuff>();
		if (stuff != null && stuff.m_StuffInfo != null)
		{
			return GetGoods(string.Empty, new List<StuffItems> { stuff.m_StuffInfo.ID });
		}

		return GoodsItems.NONE;
	}

	// The goods that a bowl of this name (none when it is no bowl kind) makes of the stuffs.
	protected GoodsItems GetGoods(string bowl, List<StuffItems> stuffs)
	{
		BowlItems id = StaticRow.Enum<BowlItems>(bowl, BowlItems.None);
		return JsonParse.Instance.GetRecipe(m_Info.GetInfo(id)).GetGoods(stuffs);
	}

	protected int GetBowlStuffPrice(Bowl bowl)
	{
		int price = 0;
		List<StuffItems> list = null;
		if (m_BowlStuff.TryGetValue(bowl, out list))
		{
			foreach (StuffItems item in list)
			{
				price += GetPrice(item.ToString(), m_Info.GetInfo(item).Lv);
			}
		}
		return price;
	}

	// The price of an item at its current price level.
	protected int GetItemPrice(string id)
	{
		return GetPrice(id, ModelManager.Instance.GetItemData().GetPriceLv(id));
	}

	protected int GetPrice(string id, int lv)
	{
		UpgradeStruct price = JsonParse.Instance.GetUpgradePrice(id, lv);
		if (price == null)
		{
			return 0;
		}
		return price.Value;
	}

	// The item id an object stands for: its name without the "(Clone)" of an instance.
	protected string GetItemName(GameObject obj)
	{
		return obj.name.Replace("(Clone)", string.Empty).Trim();
	}

	//--------------------------------------------------
	// Image shot (the hint shown the first time a stage is played)
	//--------------------------------------------------
	protected void ShowImageHint()
	{
		if (m_bImageShot || !GameExtern.Instance.IsNormalMode || m_OldStar > 0)
		{
			return;
		}
		m_bImageShot = true;

		int hint = GameExtern.Instance.NormalStage;
		string name = GameExtern.Instance.GetAreaString() + "_ko_" + hint;
		if (MyAssetBundle.LoadPrefab("interface", name) == null)
		{
			return;
		}
		ImageTutorialManager.Instance.InitImageTutorialManager(hint);
	}

	//--------------------------------------------------
	// Appetizers (master mode)
	//--------------------------------------------------
	public int GetAppetizerCount()
	{
		return m_AppetizerList.Count;
	}

	/// <summary>
	/// An appetizer flown in by the master (ThemeManager.DestroyBezier) waits on the counter.
	/// </summary>
	public void AddAppetizer()
	{
		if (m_AppetizerList.Count >= MAX_APPETIZER)
		{
			return;
		}

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");
		if (prefab == null)
		{
			return;
		}
		GameObject uiRoot = GameObject.Find("UI Root");
		GameObject obj = Instantiate(prefab) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		obj.name = "B_ITEM";
		obj.layer = uiRoot.layer;
		obj.transform.parent = uiRoot.transform;
		obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		Vector2 end = ThemeManager.Instance.GetAppetizerEndPos();
		obj.transform.localPosition = new Vector3(end.x + APPETIZER_GAP * m_AppetizerList.Count, end.y, -100.0f);
		if (obj.GetComponent<BoxCollider2D>() == null)
		{
			BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
			box.size = new Vector2(80.0f, 80.0f);
		}

		m_AppetizerList.Add(obj);
	}

	//--------------------------------------------------
	// Messages to ThemeManager.m_ObjShop
	//--------------------------------------------------
	/// <summary>
	/// A machine made a dish in a bowl of its own.
	/// </summary>
	public virtual void AddBowlList(Bowl bowl)
	{
		if (!m_BowlList.Contains(bowl))
		{
			m_BowlList.Add(bowl);
		}
		if (!m_FilledBowl.Contains(bowl))
		{
			m_FilledBowl.Add(bowl);
		}
		if (!m_MachineBowl.Contains(bowl))
		{
			m_MachineBowl.Add(bowl);
		}
	}

	public void PauseGame()
	{
		foreach (GameObject machine in m_MachineList)
		{
			if (machine != null)
			{
				machine.SendMessage("Pause", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void ResumeGame()
	{
		foreach (GameObject machine in m_MachineList)
		{
			if (machine != null)
			{
				machine.SendMessage("Resume", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void PauseSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM)
		{
			if (m_Bgm != null)
			{
				m_Bgm.Pause();
			}
			return;
		}
		foreach (GameObject machine in m_MachineList)
		{
			if (machine != null)
			{
				machine.SendMessage("PauseSound", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void ResumeSound(SOUND_TYPE type)
	{
		if (type == SOUND_TYPE.BGM)
		{
			if (m_Bgm != null)
			{
				m_Bgm.Resume();
			}
			else
			{
				PlayBgm();
			}
			return;
		}
		foreach (GameObject machine in m_MachineList)
		{
			if (machine != null)
			{
				machine.SendMessage("ResumeSound", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
