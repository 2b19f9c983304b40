using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dish the player fills and serves: either a bowl of a kind ("B_17002") that stuffs are
/// combined in, or a finished product handed out by a machine (a cup of tea), which holds that
/// product and takes nothing more. Stuffs dragged over it are offered to the drag code
/// (GameManager.TriggerEnter); a drop goes through Collision.
/// </summary>
public class Bowl : MonoBehaviour
{
	private string m_BowlID = string.Empty;
	private TABLE_TYPE m_TableType = TABLE_TYPE.NONE;
	private int m_TableID = 0;
	private GoodsType m_GoodsType = GoodsType.NONE;
	private Vector3 m_OrgPos;
	private Vector3 m_OrgScale;
	private List<StuffInfo> m_StuffList = new List<StuffInfo>();

	/// <summary>
	/// A machine's finished product served as it is. The object is renamed from the product's
	/// "S_" name to "B_" plus its number (a "S_" name is taken for a loose stuff by the drag
	/// code), and image, when given, is its tk2d sprite.
	/// </summary>
	public void InitBowl(StuffInfo stuff, TABLE_TYPE table, int table_id, Vector3 pos, Vector3 scale, string image)
	{
		SetBowl("B_" + stuff.ID.ToString().Replace("S_", string.Empty), table, table_id, pos, scale, GoodsType.NONE);
		AddStuff(stuff);

		if (!string.IsNullOrEmpty(image))
		{
			tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
			if (sprite != null)
			{
				sprite.SetSprite(image);
			}
		}
	}

	/// <summary>
	/// A bowl of the kind bowl ("B_17002") on a table (or on its machine when table is NONE).
	/// </summary>
	public void InitBowl(string bowl, TABLE_TYPE table, int table_id, Vector3 pos, Vector3 scale, GoodsType type)
	{
		SetBowl(bowl, table, table_id, pos, scale, type);
	}

	private void SetBowl(string bowl, TABLE_TYPE table, int table_id, Vector3 pos, Vector3 scale, GoodsType type)
	{
		m_BowlID = bowl;
		m_TableType = table;
		m_TableID = table_id;
		m_GoodsType = type;
		m_StuffList.Clear();

		name = m_BowlID;
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;

		m_OrgPos = pos;
		m_OrgScale = scale;
	}

	// What the bowl holds: the stuffs put in, or a machine's product.
	public List<StuffInfo> StuffList
	{
		get { return m_StuffList; }
	}

	public void AddStuff(StuffInfo stuff)
	{
		if (stuff == null)
		{
			return;
		}

		m_StuffList.Add(stuff);
	}

	/// <summary>
	/// The dragged obj was dropped on this bowl: the stuff it carries goes in and its id is
	/// returned; StuffItems.None when the bowl does not take it.
	/// </summary>
	public StuffItems Collision(GameObject obj)
	{
		// Undoes the 1.2x enlargement applied by Selected.
		gameObject.transform.localScale = m_OrgScale;

		if (!IsAddStuff(obj))
		{
			return StuffItems.None;
		}

		Stuff stuff = obj.GetComponentInChildren<Stuff>();
		AddStuff(stuff.m_StuffInfo);

		return stuff.m_StuffInfo.ID;
	}

	/// <summary>
	/// Only a combining bowl takes stuffs, each kind once; a finished product takes nothing.
	/// </summary>
	private bool IsAddStuff(GameObject obj)
	{
		if (m_GoodsType != GoodsType.Combine)
		{
			return false;
		}

		Stuff stuff = obj.GetComponentInChildren<Stuff>();
		if (stuff == null || stuff.m_StuffInfo == null)
		{
			return false;
		}

		for (int i = 0; i < m_StuffList.Count; ++i)
		{
			if (m_StuffList[i].ID == stuff.m_StuffInfo.ID)
			{
				return false;
			}
		}

		return true;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// The bowl being dragged does not take anything.
		if (GameManager.Instance.m_SelectObj == gameObject)
		{
			return;
		}

		if (col.name.Contains("UI_"))
		{
			return;
		}

		if (!col.name.Contains("S_") && !col.name.Contains("M_"))
		{
			return;
		}

		if (IsAddStuff(col.gameObject))
		{
			GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
		}
	}

	void OnTriggerStay2D(Collider2D col)
	{
		// Stay repeats the enter checks only until this bowl is the drop target.
		if (GameManager.Instance.m_CollisionObj == gameObject)
		{
			return;
		}

		OnTriggerEnter2D(col);
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if (GameManager.Instance.m_SelectObj == gameObject)
		{
			return;
		}

		GameManager.Instance.TriggerExit(gameObject);
	}

	void Selected()
	{
		// Enlarges the bowl by 1.2x while it is the drop target; UnSelected restores it.
		gameObject.transform.localScale = new Vector3(m_OrgScale.x * 1.2f, m_OrgScale.y * 1.2f, m_OrgScale.z);
	}

	void UnSelected()
	{
		gameObject.transform.localScale = m_OrgScale;
	}
}
