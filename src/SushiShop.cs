using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sushi restaurant (A_0004). Its kitchen is the common one (ThemeShop), with a conveyor rail: a
/// plate made at a stand is put on a free slot of the rail ("Rail", its children are the slots) and
/// rides it as a RailDish; a plate let go goes straight back to its slot. ThemeManager.CheckImageShot
/// shows its hint image once the tutorial is over.
/// </summary>
public class SushiShop : ThemeShop
{
	private const float RAIL_SPEED = 40.0f;		// units per second
	private const float RAIL_LEFT = -960.0f;
	private const float RAIL_RIGHT = 960.0f;

	private List<GameObject> m_SlotList = new List<GameObject>();
	private List<RailDish> m_RailDishList = new List<RailDish>();

	public void InitSushiShop()
	{
		InitShop();
		CreateRail();
	}

	private void CreateRail()
	{
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Rail");
		if (prefab == null)
		{
			return;
		}
		GameObject rail = Instantiate(prefab) as GameObject;
		rail.name = "Rail";
		MyAssetBundle.ChangeShader(rail);
		for (int i = 0; i < rail.transform.childCount; ++i)
		{
			m_SlotList.Add(rail.transform.GetChild(i).gameObject);
		}
	}

	void LateUpdate()
	{
		if (!m_bPlayGame || m_bPause || m_bGameOver)
		{
			return;
		}

		m_RailDishList.RemoveAll(d => d == null);

		// The slots run left to right and come round again.
		foreach (GameObject slot in m_SlotList)
		{
			Vector3 pos = slot.transform.localPosition;
			pos.x += RAIL_SPEED * Time.deltaTime;
			if (pos.x > RAIL_RIGHT)
			{
				pos.x -= (RAIL_RIGHT - RAIL_LEFT);
			}
			slot.transform.localPosition = pos;
		}
	}

	protected override void OnCreateBowl(Bowl bowl)
	{
		GameObject slot = GetEmptySlot();
		if (slot == null)
		{
			return;
		}
		RailDish dish = bowl.gameObject.AddComponent<RailDish>();
		dish.InitRailDish(slot);
		m_RailDishList.Add(dish);
	}

	private GameObject GetEmptySlot()
	{
		foreach (GameObject slot in m_SlotList)
		{
			bool used = false;
			foreach (RailDish dish in m_RailDishList)
			{
				if (dish != null && dish.m_Dish == slot)
				{
					used = true;
					break;
				}
			}
			if (!used)
			{
				return slot;
			}
		}
		return null;
	}

	/// <summary>
	/// The hint image of a stage played for the first time (after its tutorial).
	/// </summary>
	public void ShowImageShot()
	{
		ShowImageHint();
	}
}
