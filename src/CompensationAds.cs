using Kernys.Bson;

/// <summary>
/// One rewarded ad (setting "compensation_ads": energy_shop, tiara_shop, willy, looloo): the
/// minutes before it can be watched again and what it pays. Row: {"cool_mins", "reward":
/// {"type", "value"}}. The empty one (an unknown ad) has no cooldown and no reward.
/// </summary>
public class CompensationAds
{
	private CompensationAdsType	m_Type;
	private double				m_CoolMins;
	private MoneyAmount			m_Reward;

	public CompensationAds()
	{
		m_CoolMins	= 0;
		m_Reward	= new MoneyAmount();
	}

	public CompensationAds(CompensationAdsType type, BSONObject node)
	{
		m_Type		= type;
		m_CoolMins	= StaticRow.Double(node, "cool_mins");
		m_Reward	= StaticRow.Has(node, "reward") ? new MoneyAmount(node["reward"] as BSONObject) : new MoneyAmount();
	}

	public	double		CoolMins	{
		get				{ return m_CoolMins;	}
	}

	public	MoneyAmount	Reward		{
		get				{ return m_Reward;		}
	}
}
