using UnityEngine;

/// <summary>
/// The bakery (A_0016). Its stuff sources are BakerySpriteUI buttons; its machines are the cake ovens
/// (CakeOven, one per slot of the machine that takes S_16001: a stuff dropped on an oven bakes, and
/// the finished cake goes to the customer) and the tea machines (BakeryTea, one per slot of the
/// machine that takes S_16020, pouring cups by themselves). The hall curtain (BakeryCurtain) takes
/// the interior's level.
/// </summary>
public class BakeryShop : ThemeShop
{
	private const int MAX_OVEN = 4;
	private const int MAX_TEA = 3;

	public void InitBakeryShop()
	{
		InitShop();
		BakeryCurtain.Instance.InitBakeryCurtain(GetInteriorLv());
	}

	// The highest upgrade level of the area's interiors, at least 1.
	private int GetInteriorLv()
	{
		ItemModel data = ModelManager.Instance.GetItemData();
		int lv = 1;
		foreach (ItemStruct item in JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "I"))
		{
			lv = Mathf.Max(lv, data.GetPlaytimeLv(item.ID));
			lv = Mathf.Max(lv, data.GetWaittimeLv(item.ID));
			lv = Mathf.Max(lv, data.GetBonusLv(item.ID));
		}
		return lv;
	}

	protected override void LoadStuffSource(StuffItems item)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + item.ToString());
		GameObject obj = Instantiate(prefab) as GameObject;
		BakerySpriteUI ui = obj.AddComponent<BakerySpriteUI>();
		ui.InitBakerySpriteUI(item);
	}

	protected override void CreateMachine(MachineItems id, MachineStruct machine)
	{
		if (machine == null)
		{
			return;
		}

		if (IsMachineOf(id, StuffItems.S_16020))
		{
			int slot = 0;
			foreach (GameObject obj in CreateMachineSlots(machine, MAX_TEA))
			{
				BakeryTea tea = obj.AddComponent<BakeryTea>();
				tea.InitBakeryTea(new MachineInfo(machine), slot++);
			}
		}
		else if (IsMachineOf(id, StuffItems.S_16001))
		{
			int slot = 0;
			foreach (GameObject obj in CreateMachineSlots(machine, MAX_OVEN))
			{
				CakeOven oven = obj.AddComponent<CakeOven>();
				oven.InitCakeOven(new MachineInfo(machine), slot++);
			}
		}
	}

	/// <summary>
	/// The stuff of the BakerySpriteUI just pressed; it is taken in hand when the press is over.
	/// </summary>
	public GameObject CreateStuffFromBakerySpriteUI(StuffItems item)
	{
		return CreateStuffFromTouch(item);
	}

	protected override bool ClickObject(GameObject obj)
	{
		BakerySpriteUI ui = obj.GetComponent<BakerySpriteUI>();
		if (ui != null)
		{
			ui.ClickBakerySpriteUI();
			return true;
		}

		return base.ClickObject(obj);
	}

	protected override void DropObject(GameObject target)
	{
		CakeOven oven = target.GetComponent<CakeOven>();
		if (oven != null)
		{
			if (oven.Collision(GetItemName(m_SelectObj)))
			{
				DeleteSelectObj("success");
			}
			return;
		}

		base.DropObject(target);
	}
}
