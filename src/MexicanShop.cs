using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Mexican restaurant (A_0008). Besides the common kitchen (ThemeShop) it has the taco pans of
/// M_8001 (TacoPanManager): a stuff dropped on a pan cooks there, and a pan that is done (TacoPan
/// in DANGER) is taken to the customer as it is.
/// </summary>
public class MexicanShop : ThemeShop
{
	public void InitMexicanShop()
	{
		InitShop();
	}

	protected override void CreateMachine(MachineItems id, MachineStruct machine)
	{
		if (machine == null || id != MachineItems.M_8001)
		{
			return;
		}

		TacoPanManager.Instance.InitTacoPanManager();
		m_MachineList.Add(TacoPanManager.Instance.gameObject);
	}

	protected override bool ClickObject(GameObject obj)
	{
		TacoPan pan = obj.GetComponent<TacoPan>();
		if (pan != null)
		{
			if (pan.IsCollision())
			{
				SelectObject(obj);
			}
			return true;
		}

		return base.ClickObject(obj);
	}

	protected override void DropObject(GameObject target)
	{
		if (target.GetComponent<TacoPan>() != null)
		{
			TacoPanManager.Instance.CheckCollisionTacoPan();
			return;
		}

		base.DropObject(target);
	}

	protected override bool GetDishPrice(GameObject obj, out int price)
	{
		TacoPan pan = obj.GetComponent<TacoPan>();
		if (pan != null)
		{
			price = 0;
			if (!pan.IsCollision())
			{
				return false;
			}
			StuffInfo stuff = pan.GetCompleteStuff();
			price = GetPrice(stuff.ID.ToString(), stuff.Lv);
			return true;
		}

		return base.GetDishPrice(obj, out price);
	}

	// A taco is the pan's product, a goods without a bowl.
	protected override GoodsItems GetDishGoods(GameObject obj)
	{
		TacoPan pan = obj.GetComponent<TacoPan>();
		if (pan != null)
		{
			return GetGoods(string.Empty, new List<StuffItems> { pan.GetCompleteStuff().ID });
		}

		return base.GetDishGoods(obj);
	}
}
