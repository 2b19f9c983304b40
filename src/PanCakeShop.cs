using UnityEngine;

/// <summary>
/// The pancake shop (A_0018). The batter S_18001 comes from a PanCakeMixer (one batter out at a time);
/// the other stuffs from the common sources (ThemeShop). Its coffee machines (AffogatoCoffee, one per
/// slot of the machine that takes S_18021) brew a cup per tap, and the cup goes to the customer.
/// </summary>
public class PanCakeShop : ThemeShop
{
	private const int MAX_COFFEE = 3;

	public void InitPanCakeShop()
	{
		InitShop();
	}

	protected override void LoadStuffSource(StuffItems item)
	{
		if (item != StuffItems.S_18001)
		{
			base.LoadStuffSource(item);
			return;
		}

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "UI_" + item.ToString());
		GameObject obj = Instantiate(prefab) as GameObject;
		PanCakeMixer mixer = obj.AddComponent<PanCakeMixer>();
		mixer.InitPanCakeMixer(item);
	}

	protected override void CreateMachine(MachineItems id, MachineStruct machine)
	{
		if (machine == null || !IsMachineOf(id, StuffItems.S_18021))
		{
			return;
		}

		int slot = 0;
		foreach (GameObject obj in CreateMachineSlots(machine, MAX_COFFEE))
		{
			AffogatoCoffee coffee = obj.AddComponent<AffogatoCoffee>();
			coffee.InitAffogatoMachine(new MachineInfo(machine), slot++);
		}
	}

	/// <summary>
	/// The batter of the PanCakeMixer just pressed; it is taken in hand when the press is over.
	/// </summary>
	public GameObject CreateStuffFromPanCakeMixer(StuffItems item)
	{
		return CreateStuffFromTouch(item);
	}

	protected override bool ClickObject(GameObject obj)
	{
		PanCakeMixer mixer = obj.GetComponent<PanCakeMixer>();
		if (mixer != null)
		{
			mixer.ClickPanCakeMixer();
			return true;
		}

		AffogatoCoffee coffee = obj.GetComponent<AffogatoCoffee>();
		if (coffee != null)
		{
			coffee.ClickAffogatoMachine();
			return true;
		}

		return base.ClickObject(obj);
	}
}
