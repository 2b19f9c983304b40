using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

/// <summary>
/// The player's account as the game server reports it: id, money (coin, gem, energy, heart,
/// tiara, ticket, ranking ticket), energy timers, ad and spin timers, and bought one-time products.
/// Update reads the user object of any reply (USER_INFO sends it as the whole output); a field
/// absent from the reply keeps its value.
/// </summary>
public class UserData
{
	private string m_strUserID = string.Empty;
	private int m_nCoin = 0;
	private int m_nGem = 0;
	private int m_nEnergy = 0;
	private int m_nHeart = 0;
	private int m_nTiara = 0;
	private int m_nTicket = 0;
	private int m_nRankingTicket = 0;
	private int m_nTvCount = 0;
	private int m_nNeonCount = 0;
	private DateTime m_EnergyNextChargeTime;
	private DateTime m_FreeEnergyTime;
	private DateTime m_PowerBallSpinTime;
	private List<string> m_listSpecialShop = new List<string>();
	private Dictionary<string, List<string>> m_dicSpecialEvent = new Dictionary<string, List<string>>();
	private Dictionary<CompensationAdsType, DateTime> m_dicCompensationAds = new Dictionary<CompensationAdsType, DateTime>();

	public UserData()
	{
	}

	public string UserID { get { return m_strUserID; } }
	public int Coin { get { return m_nCoin; } }
	public int Gem { get { return m_nGem; } }
	public int Energy { get { return m_nEnergy; } }
	public int Heart { get { return m_nHeart; } }
	public int Tiara { get { return m_nTiara; } }
	public int Ticket { get { return m_nTicket; } }
	public int RankingTicket { get { return m_nRankingTicket; } }
	public int GetTvCount { get { return m_nTvCount; } }
	public int GetNeonCount { get { return m_nNeonCount; } }
	public DateTime EnergyNextChargeTime { get { return m_EnergyNextChargeTime; } }
	public DateTime FreeEnergyTime { get { return m_FreeEnergyTime; } }
	public DateTime PowerBallSpinTime { get { return m_PowerBallSpinTime; } }

	/// <summary>
	/// Free-energy time: playing costs no energy until FreeEnergyTime.
	/// </summary>
	public bool IsFreeTime
	{
		get { return m_FreeEnergyTime > Extern.GetCurTime(); }
	}

	/// <summary>
	/// Fields read: user_id, coin, gem, energy, heart_point, tiara, ticket, ranking_ticket,
	/// energy_next_charge_time, free_energy_time, power_ball_spin_time, tv_count, neon_count,
	/// special_shop [product_id], special_event {event_id: [product_id]}.
	/// </summary>
	public void Update(JSONNode json)
	{
		if(json == null)
			return;

		if(json["user_id"] != null) m_strUserID = json["user_id"].Value;
		if(json["coin"] != null) m_nCoin = json["coin"].AsInt;
		if(json["gem"] != null) m_nGem = json["gem"].AsInt;
		if(json["energy"] != null) m_nEnergy = json["energy"].AsInt;
		if(json["heart_point"] != null) m_nHeart = json["heart_point"].AsInt;
		if(json["tiara"] != null) m_nTiara = json["tiara"].AsInt;
		if(json["ticket"] != null) m_nTicket = json["ticket"].AsInt;
		if(json["ranking_ticket"] != null) m_nRankingTicket = json["ranking_ticket"].AsInt;
		if(json["tv_count"] != null) m_nTvCount = json["tv_count"].AsInt;
		if(json["neon_count"] != null) m_nNeonCount = json["neon_count"].AsInt;
		if(json["energy_next_charge_time"] != null) m_EnergyNextChargeTime = ParseTime(json["energy_next_charge_time"].Value);
		if(json["free_energy_time"] != null) m_FreeEnergyTime = ParseTime(json["free_energy_time"].Value);
		if(json["power_ball_spin_time"] != null) m_PowerBallSpinTime = ParseTime(json["power_ball_spin_time"].Value);

		if(json["special_shop"] != null)
		{
			m_listSpecialShop.Clear();
			for(int i = 0; i < json["special_shop"].Count; ++i)
			{
				m_listSpecialShop.Add(json["special_shop"][i].Value);
			}
		}

		if(json["special_event"] != null)
		{
			m_dicSpecialEvent.Clear();
			foreach(string eventID in json["special_event"].Keys)
			{
				List<string> list = new List<string>();
				for(int i = 0; i < json["special_event"][eventID].Count; ++i)
				{
					list.Add(json["special_event"][eventID][i].Value);
				}
				m_dicSpecialEvent[eventID] = list;
			}
		}
	}

	/// <summary>
	/// One energy charged locally when the charge timer runs out (the server grants the same by
	/// time); the next charge is one charging time (setting energy_charing_time, seconds) later.
	/// </summary>
	public void AddEnergy()
	{
		int chargingTime = JsonParse.Instance.GetSettingValue(SettingType.EnergyChargingTime);
		if(chargingTime <= 0)
			chargingTime = 1;

		DateTime now = Extern.GetCurTime();
		// No timer from the server yet: start one instead of charging.
		if(m_EnergyNextChargeTime.Ticks <= 0)
		{
			m_EnergyNextChargeTime = now.AddSeconds(chargingTime);
			return;
		}

		m_nEnergy++;
		m_EnergyNextChargeTime = m_EnergyNextChargeTime.AddSeconds(chargingTime);
		if(m_nEnergy >= JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy) && m_EnergyNextChargeTime < now)
		{
			m_EnergyNextChargeTime = now.AddSeconds(chargingTime);
		}
	}

	/// <summary>
	/// The starter pack with this product id was already bought.
	/// </summary>
	public bool IsSoldOutSpecialShop(string productID)
	{
		return m_listSpecialShop.Contains(productID);
	}

	/// <summary>
	/// The event product was already bought in that event.
	/// </summary>
	public bool IsSoldOutSpecialEvent(string eventID, string productID)
	{
		if(!m_dicSpecialEvent.ContainsKey(eventID))
			return false;
		return m_dicSpecialEvent[eventID].Contains(productID);
	}

	/// <summary>
	/// compensationads: {CompensationAdsType name: time the ad was last watched}.
	/// </summary>
	public void SetCompensationAds(JSONNode json)
	{
		foreach(string key in json.Keys)
		{
			if(!Enum.IsDefined(typeof(CompensationAdsType), key))
				continue;

			CompensationAdsType type = (CompensationAdsType)Enum.Parse(typeof(CompensationAdsType), key);
			m_dicCompensationAds[type] = ParseTime(json[key].Value);
		}
	}

	/// <summary>
	/// When the ad was last watched; the cool time counts from there. Never watched: DateTime.MinValue.
	/// </summary>
	public DateTime GetCompensationAdsTime(CompensationAdsType type)
	{
		if(!m_dicCompensationAds.ContainsKey(type))
			return DateTime.MinValue;
		return m_dicCompensationAds[type];
	}

	private static DateTime ParseTime(string value)
	{
		DateTime time;
		if(DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
			return time;
		return new DateTime();
	}
}
