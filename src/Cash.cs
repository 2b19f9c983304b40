using UnityEngine;

/// <summary>
/// The money a served customer leaves on a chair (Chair.SetMoney): its price and its tip. A tap on it
/// (Chair.Update), or the automatic collection at the end (Chair.AutoClick), adds both to the stage's
/// coins and the tip to its tips, then it is gone.
/// </summary>
public class Cash : MonoBehaviour
{
	private const float MONEY_Z_GAP = 10.0f;

	private bool m_bCollected = false;

	private byte[] _value;
	private int m_Value
	{
		get { return MemEnc.GetInt(_value); }
		set { _value = MemEnc.SetInt(value); }
	}

	private byte[] _tip;
	private int m_Tip
	{
		get { return MemEnc.GetInt(_tip); }
		set { _tip = MemEnc.SetInt(value); }
	}

	public void InitCash(int chair_id, MONEY_EFFECT type, int value, int tip, Vector3 pos)
	{
		m_Value = value;
		m_Tip = tip;

		gameObject.name = "Cash_" + chair_id;
		// In front of the guests, so a guest walking past does not take the tap meant for it.
		pos.z = pos.z - MONEY_Z_GAP;
		gameObject.transform.position = pos;
		MyAssetBundle.ChangeShader(gameObject);

		// The tap is found by a 2D point test, so the money needs a collider.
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

	public bool CheckCollisionCash(GameObject obj)
	{
		if (obj != gameObject)
		{
			return false;
		}

		CollisionCash();
		return true;
	}

	public void CollisionCash()
	{
		if (m_bCollected)
		{
			return;
		}
		m_bCollected = true;

		int total = m_Value + m_Tip;
		GameManager.Instance.m_TotalCoin += total;
		GameManager.Instance.m_TotalTip += m_Tip;
		GameManager.Instance.UpdateUI();

		GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Coin, total, gameObject.transform.position);

		Destroy(gameObject);
	}
}
