using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// The pizza shop's mixing bowl ("B_17001"). Stuffs are dropped in while it waits; when its dough
/// is ready (DANGER) it is carried to a dough table; a bowl holding finished goods goes into an
/// oven slot (m_FloorID, m_PosID; -1 while it is in none).
/// </summary>
public class DoughBowl : MonoBehaviour
{
	public DOUGH_BOWL_MOTION m_CurMotion = DOUGH_BOWL_MOTION.WAIT;
	public DOUGH_BOWL_GOODS m_CompleteGoods = DOUGH_BOWL_GOODS.NONE;
	public int m_FloorID = -1;
	public int m_PosID = -1;

	private bool m_bCatch = false;
	// The oven floor the bowl was lifted from while it is held.
	private int m_CatchFloorID = -1;
	private List<StuffInfo> m_StuffList = new List<StuffInfo>();
	private SkeletonAnimation m_Ani = null;

	/// <summary>
	/// The dragged obj was dropped in the bowl: while the bowl waits with no goods done, the stuff
	/// it carries goes in and its id is returned; otherwise StuffItems.None.
	/// </summary>
	public StuffItems Collision(GameObject obj)
	{
		if (m_CurMotion != DOUGH_BOWL_MOTION.WAIT || m_CompleteGoods != DOUGH_BOWL_GOODS.NONE)
		{
			return StuffItems.None;
		}

		Stuff stuff = obj.GetComponentInChildren<Stuff>();
		if (stuff == null || stuff.m_StuffInfo == null)
		{
			return StuffItems.None;
		}

		m_StuffList.Add(stuff.m_StuffInfo);
		return stuff.m_StuffInfo.ID;
	}

	public void SetDoughBowlMotion(DOUGH_BOWL_MOTION motion)
	{
		m_CurMotion = motion;

		if (m_Ani == null)
		{
			m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		}
		if (m_Ani == null)
		{
			return;
		}

		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
			case DOUGH_BOWL_MOTION.WAIT:
				m_Ani.state.SetAnimation(0, "1_wait", true);
				break;
			case DOUGH_BOWL_MOTION.DANGER:
				m_Ani.state.SetAnimation(0, "2_danger", true);
				break;
			case DOUGH_BOWL_MOTION.END:
				m_Ani.state.SetAnimation(0, "3_end", false);
				break;
		}
	}

	/// <summary>
	/// The dough went onto a dough table: the bowl is emptied and belongs to no oven slot.
	/// </summary>
	public void ClearDoughTable()
	{
		m_StuffList.Clear();
		m_CompleteGoods = DOUGH_BOWL_GOODS.NONE;
		m_FloorID = -1;
		m_PosID = -1;
		m_CatchFloorID = -1;
		m_bCatch = false;
	}

	/// <summary>
	/// Put into oven floor floor_id at position pos_id.
	/// </summary>
	public void SetDataWithFirePot(int floor_id, int pos_id)
	{
		m_FloorID = floor_id;
		m_PosID = pos_id;
		m_CatchFloorID = -1;
		m_bCatch = false;
	}

	/// <summary>
	/// Lifted from (true) or let go of (false) by the player. A bowl lifted out of the oven is on
	/// no floor while held, so an oven slot can take it back (at its own m_PosID); let go, it is
	/// back on its floor.
	/// </summary>
	public void SetCatch(bool bCatch)
	{
		if (bCatch == m_bCatch)
		{
			return;
		}

		m_bCatch = bCatch;
		if (m_bCatch)
		{
			m_CatchFloorID = m_FloorID;
			m_FloorID = -1;
		}
		else
		{
			if (m_FloorID == -1 && m_CatchFloorID != -1)
			{
				m_FloorID = m_CatchFloorID;
			}
			m_CatchFloorID = -1;
		}
	}
}
