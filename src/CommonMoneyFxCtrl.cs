using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Plays the money effects of a reward reply over the object it sits on: one effect for each
/// currency the reply added, then the money bar rolls to the new values.
/// </summary>
public class CommonMoneyFxCtrl : MonoBehaviour
{
	private List<KeyValuePair<MoneyTypes, int>> m_RewardList = new List<KeyValuePair<MoneyTypes, int>>();

	/// <summary>
	/// Reads the amounts added by the server from the reply's user block ("add_coin", "add_gem",
	/// "add_energy", "add_tiara", "add_ticket", "add_heart_point"); zero and missing amounts are
	/// skipped.
	/// </summary>
	public void SetRewardInfo(JSONNode response)
	{
		m_RewardList.Clear();

		if (response == null)
			return;

		JSONNode user = response["user"];

		AddReward(MoneyTypes.Coin, user["add_coin"].AsInt);
		AddReward(MoneyTypes.Gem, user["add_gem"].AsInt);
		AddReward(MoneyTypes.Energy, user["add_energy"].AsInt);
		AddReward(MoneyTypes.Tiara, user["add_tiara"].AsInt);
		AddReward(MoneyTypes.Ticket, user["add_ticket"].AsInt);
		AddReward(MoneyTypes.Heart, user["add_heart_point"].AsInt);
	}

	private void AddReward(MoneyTypes type, int count)
	{
		if (count > 0)
		{
			m_RewardList.Add(new KeyValuePair<MoneyTypes, int>(type, count));
		}
	}

	public void RunRewardEffect()
	{
		Vector3 pos = transform.localPosition;

		for (int i = 0; i < m_RewardList.Count; ++i)
		{
			GameExtern.Instance.CreateInGameMoneyEffect(m_RewardList[i].Key, m_RewardList[i].Value, pos);
		}

		m_RewardList.Clear();

		UserMoneyUI.Instance.UpdateUserMoney(true);
	}
}
