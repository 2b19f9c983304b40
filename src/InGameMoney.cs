/*
 * Shows a currency change under the UI root or a given parent, using an icon with the signed
 * amount that a one-second tween moves 50 units up. For positive amounts, this object first plays
 * a Spine burst with a currency-specific skin, and the icon stays hidden until the burst
 * completes. For zero or negative amounts, the burst object is hidden at once. In both paths
 * DeleteInGameMoney runs 1.5 s after the icon shows and destroys both objects.
 */
using UnityEngine;

public class InGameMoney : MonoBehaviour
{
	private Spine.Unity.SkeletonAnimation m_EffectAni = null;
	private GameObject m_Icon = null;

	public void Init(MoneyTypes type, int Count, Vector3 pos, Transform parent = null)
	{
		GameObject CameraObj = GameObject.Find(("UI Root"));
		GameObject moneyIcon = Resources.Load("Prefabs/Effect/InGameMoneyIcon") as GameObject;
		m_Icon = Instantiate(moneyIcon) as GameObject;
		if (parent == null)
		{
			m_Icon.transform.parent = CameraObj.transform;
		}
		else
		{
			m_Icon.transform.parent = parent;
		}
		m_Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_Icon.transform.localPosition = pos;
		m_Icon.GetComponentInChildren<UISprite>().spriteName = type.ToString();
		// Positive amounts get a "+" prefix, negative ones keep their own minus sign, and zero
		// shows no text.
		if (Count > 0)
		{
			m_Icon.GetComponentInChildren<UILabel>().text = "+" + Extern.GetByTheThousands(Count);
		}
		else if (Count < 0)
		{
			m_Icon.GetComponentInChildren<UILabel>().text = Extern.GetByTheThousands(Count);
		}
		else
		{
			m_Icon.GetComponentInChildren<UILabel>().text = string.Empty;
		}
		TweenPosition pc = m_Icon.AddComponent<TweenPosition>();
		pc.duration = 1.0f;
		pc.from = m_Icon.transform.localPosition;
		pc.to = new Vector3(m_Icon.transform.localPosition.x, m_Icon.transform.localPosition.y + 50, m_Icon.transform.localPosition.z);

		if (Count > 0)
		{
			if (parent == null)
			{
				gameObject.transform.parent = CameraObj.transform;
			}
			else
			{
				gameObject.transform.parent = parent;
			}
			gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			gameObject.transform.localPosition = pos;
			m_EffectAni = gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
			m_EffectAni.state.Complete += EndEffectMotion;
			m_EffectAni.state.SetAnimation(0, "1_start", false);
			// Currency types without a case keep the skeleton's current skin.
			switch (type)
			{
				case MoneyTypes.Gem:
					m_EffectAni.skeleton.SetSkin("jem");
					break;
				case MoneyTypes.Coin:
					m_EffectAni.skeleton.SetSkin("cony");
					break;
				case MoneyTypes.Ticket:
					m_EffectAni.skeleton.SetSkin("ticket");
					break;
				case MoneyTypes.Energy:
					m_EffectAni.skeleton.SetSkin("energy");
					break;
				case MoneyTypes.Tiara:
					m_EffectAni.skeleton.SetSkin("tiara");
					break;
				case MoneyTypes.FreeEngrgy:
					m_EffectAni.skeleton.SetSkin("energy_free");
					break;
                case MoneyTypes.Heart:
                    m_EffectAni.skeleton.SetSkin("heart");
                    break;
            }
			// The icon stays hidden until EndEffectMotion shows it after the burst.
			m_Icon.SetActive(false);
		}
		else
		{
			gameObject.SetActive(false);
			Invoke("DeleteInGameMoney", 1.5f);
		}
	}

	void EndEffectMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		gameObject.SetActive(false);
		m_Icon.SetActive(true);
		Invoke("DeleteInGameMoney", 1.5f);
	}

	public void DeleteInGameMoney()
	{
		// Cancelling the pending timed call means an early external call is not followed by a
		// second one.
		CancelInvoke("DeleteInGameMoney");
		Destroy(m_Icon);
		Destroy(gameObject);
	}
}
