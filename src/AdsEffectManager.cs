using UnityEngine;

/// <summary>
/// Shows the reward of a watched offerwall ad: a money burst for each of gems, coins and tickets
/// received, side by side.
/// </summary>
public class AdsEffectManager : MonoBehaviour
{
	private static AdsEffectManager _instance = null;
	public static AdsEffectManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(AdsEffectManager)) as AdsEffectManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("AdsEffectManager");
					_instance = obj.AddComponent(typeof(AdsEffectManager)) as AdsEffectManager;
				}
			}
			return _instance;
		}
	}

	// Distance between two bursts.
	private const float EFFECT_GAP = 150f;

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void Init(int gem, int coin, int ticket)
	{
		float x = 0f;
		if (gem > 0)
		{
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Gem, gem, new Vector3(x, 0f, 0f));
			x += EFFECT_GAP;
		}
		if (coin > 0)
		{
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Coin, coin, new Vector3(x, 0f, 0f));
			x += EFFECT_GAP;
		}
		if (ticket > 0)
		{
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Ticket, ticket, new Vector3(x, 0f, 0f));
		}

		// The bursts remove themselves; this manager is done.
		Destroy(gameObject);
	}
}
