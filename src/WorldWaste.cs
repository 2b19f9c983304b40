using UnityEngine;
using SimpleJSON;

using Spine;
using Spine.Unity;

/// <summary>
/// Litter on the first world's street ("World/WorldWaste", positioned by its prefab). A tap cleans
/// it up: STREET_CLEANING is sent, and on success the reward rises where the litter was and the
/// litter is gone.
/// </summary>
public class WorldWaste : MonoBehaviour
{
	SkeletonAnimation m_Ani;
	Vector3 m_ClickPos;
	bool m_bSendPacket = false;

	void Update()
	{
		if (UICamera.Raycast(Input.mousePosition))
			return;

		if (!WorldManager.Instance.m_bEnableClick)
			return;

		if (PopupUIManager.Instance.IsShowPopup())
			return;

		if (Input.GetMouseButtonDown(0))
		{
			// The press position is kept so the release can tell a tap from a drag.
			m_ClickPos = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0))
		{
			Vector3 mousePosition = Input.mousePosition;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit_2d = Physics2D.Raycast(worldPos, Vector2.zero);
			if (hit_2d.collider != null && gameObject == hit_2d.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, mousePosition);
				// Press and release must be within 20 units; a longer move counts as a drag.
				if (distance <= 20f)
				{
					ClickWorldWaste();
				}
			}
		}
	}

	public void InitWorldWaste()
	{
		name = "WorldWaste";

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.SetAnimation(0, "wait", true);
	}

	void ClickWorldWaste()
	{
		if (UITutorialManager.Instance.m_IsTutorial)
			return;

		SendStreetCleaningPacket();
	}

	void SendStreetCleaningPacket()
	{
		// One request at a time.
		if (m_bSendPacket)
			return;

		m_bSendPacket = true;
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
		request.DoneFun = RecvStreetCleaningPacket;
		request.m_nCmd = Cmds.STREET_CLEANING;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// ModelManager has already applied the reply's user; the gain is user.add_coin (or add_gem).
	/// </summary>
	void RecvStreetCleaningPacket(JSONNode response, Errors error)
	{
		m_bSendPacket = false;
		if (error != Errors.NONE)
		{
			GameExtern.OkBox(error.ToString(), null);
			return;
		}

		UserMoneyUI.Instance.UpdateUserMoney(true);

		Vector3 pos = gameObject.transform.localPosition;
		pos.y += 50f;

		int coin = response["user"]["add_coin"].AsInt;
		int gem = response["user"]["add_gem"].AsInt;
		if (coin > 0)
		{
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Coin, coin, pos, gameObject.transform.parent);
		}
		else if (gem > 0)
		{
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Gem, gem, pos, gameObject.transform.parent);
		}

		Destroy(gameObject);
	}
}
