using UnityEngine;

/// <summary>
/// A vitamin (energy) a customer leaves on a chair (Chair.SetEnergy). A tap on it (Chair.Update), or the
/// automatic collection at the end (Chair.AutoClick), adds it to the energy the stage sends with its
/// clear packet ("add_energy"), then it is gone.
/// </summary>
public class Vitamin : MonoBehaviour
{
	private bool m_bCollected = false;

	private byte[] _value;
	private int m_Value
	{
		get { return MemEnc.GetInt(_value); }
		set { _value = MemEnc.SetInt(value); }
	}

	public void InitVitamin(int chair_id, Vector3 pos, int val)
	{
		m_Value = val;

		gameObject.name = "Vitamin_" + chair_id;
		gameObject.transform.position = pos;
		MyAssetBundle.ChangeShader(gameObject);

		if (gameObject.GetComponent<BoxCollider2D>() == null)
		{
			BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
			box.size = new Vector2(100.0f, 100.0f);
		}

		Spine.Unity.SkeletonAnimation ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		if (ani != null)
		{
			ani.state.SetAnimation(0, "wait", true);
		}
	}

	public bool CheckCollisionVitamin(GameObject obj)
	{
		if (obj != gameObject)
		{
			return false;
		}

		CollisionVitamin();
		return true;
	}

	public void CollisionVitamin()
	{
		if (m_bCollected)
		{
			return;
		}
		m_bCollected = true;

		GameManager.Instance.m_TotalVitamin += m_Value;

		GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Energy, m_Value, gameObject.transform.position);

		Destroy(gameObject);
	}
}
