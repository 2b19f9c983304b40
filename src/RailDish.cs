using UnityEngine;

/// <summary>
/// A dish that rides a slot of a conveyor rail. It follows its slot (m_Dish, a child of the same rail)
/// one unit in front of it; a dragged rail dish that is let go snaps straight back to its slot
/// (GameManager.RemoveSelectObj).
/// </summary>
public class RailDish : MonoBehaviour
{
	public GameObject m_Dish = null;

	public void InitRailDish(GameObject slot)
	{
		m_Dish = slot;
		gameObject.transform.parent = slot.transform.parent;
		FollowSlot();
	}

	void LateUpdate()
	{
		if (m_Dish == null)
		{
			return;
		}
		// A dragged dish moves with the finger, not with its slot.
		if (GameManager.Instance.m_SelectObj == gameObject)
		{
			return;
		}
		FollowSlot();
	}

	private void FollowSlot()
	{
		Vector3 pos = m_Dish.transform.localPosition;
		pos.z = pos.z - 1.0f;
		gameObject.transform.localPosition = pos;
	}
}
