using UnityEngine;
using Spine.Unity;

/// <summary>
/// The trash can of a stage (GameManager.CreateTrash). Whatever is dragged over it becomes the drop
/// target, and a drop throws it away (GameManager.CheckCollisionTrash then deletes it with
/// "success"). Master stages 1 and 5 lock it with SetNotUse.
/// </summary>
public class Trash : MonoBehaviour
{
	private bool m_bNotUse = false;
	private SkeletonAnimation m_Ani = null;

	void Awake()
	{
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		if (gameObject.GetComponent<BoxCollider2D>() == null)
		{
			BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
			box.size = new Vector2(150.0f, 150.0f);
			box.isTrigger = true;
		}
		SetTrashMotion("wait", true);
	}

	public void SetNotUse()
	{
		m_bNotUse = true;
	}

	/// <summary>
	/// Takes the dropped object; the stage then counts as one where the trash was used.
	/// </summary>
	public bool Collision(GameObject obj)
	{
		if (m_bNotUse || obj == null)
		{
			return false;
		}

		GameManager.Instance.m_UseTrashCan = true;
		return true;
	}

	private void SetTrashMotion(string name, bool loop)
	{
		if (m_Ani == null)
		{
			return;
		}
		m_Ani.state.SetAnimation(0, name, loop);
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (m_bNotUse)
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

	void Selected()
	{
		SetTrashMotion("open", true);
	}

	void UnSelected()
	{
		SetTrashMotion("wait", true);
	}
}
