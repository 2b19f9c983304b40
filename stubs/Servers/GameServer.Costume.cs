// Stand-in for the game server's beauty salon and TV ads: a costume bought with game money (shopv2/buy/custume), a costume put on (user/costume/equip) and the reward of a watched daily TV ad (user/tv/ads).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// The costume table's parts, in the order of their numbers (the client's CostumeParts); the costume display's
		// list of each part.
		static readonly string[] s_CostumeParts = { "DRESS", "HAIR", "EYE", "DOLL" };
		static readonly string[] s_CostumeLists = { "dress", "hair", "face", "doll" };

		// The daily TV ads: five a day.
		const int TvAdsPerDay = 5;

		//-----------------------------------------------
		// The beauty salon (the state's costume: {costume_id: {time}}, equip: {part number: costume_id})
		//-----------------------------------------------
		// shopv2/buy/custume {costume_id}: a costume of the costume display, once, for its price (price_type, price);
		// answers the user with the money taken and every owned costume.
		JsonObject CostumeBuy(Dictionary<string, string> q)
		{
			string id = Str(q, "costume_id");
			JsonNode row = CostumeOnShow(id);
			if (row == null || CostumeRow(id) == null)
				throw Refuse(NotExistItem);
			JsonObject owned = Obj(m_Work, "costume");
			if (owned.ContainsKey(id))
				throw Refuse(AlreadyBuy);

			string money = Str(row["price_type"]);
			if (money.Length == 0)
				money = "Coin";
			if (!s_Money.ContainsKey(money))
				throw Refuse(NotFoundProduct);
			JsonObject adds = new JsonObject();
			Pay(money, Int(row["price"]), adds);
			owned[id] = new JsonObject { ["time"] = Time(m_Now) };
			Arr(m_Work, "purchases").Add(new JsonObject { ["shop"] = "costume", ["product_id"] = id, [money.ToLowerInvariant()] = Int(row["price"]), ["time"] = Time(m_Now) });
			return new JsonObject { ["user"] = UserOut(adds), ["costume"] = Copy("costume") };
		}

		// user/costume/equip {parts, costume_id}: puts on a costume of that part that the user owns, or one the costume
		// display does not sell (a part's basic costume); answers the costume worn on each part.
		JsonObject CostumeEquip(Dictionary<string, string> q)
		{
			string id = Str(q, "costume_id");
			int part = Int(q, "parts");
			JsonNode costume = CostumeRow(id);
			if (costume == null || part < 0 || part >= s_CostumeParts.Length || Str(costume["parts"]) != s_CostumeParts[part])
				throw Refuse(NotExistItem);
			if (CostumeOnShow(id) != null && !Obj(m_Work, "costume").ContainsKey(id))
				throw Refuse(NotExistItem);

			JsonObject equip = Obj(m_Work, "equip");
			equip[part.ToString()] = id;
			return new JsonObject { ["equip"] = Copy("equip") };
		}

		JsonNode CostumeRow(string id)
		{
			return id.Length == 0 ? null : Table("costume")?[id];
		}

		// The costume display's row selling the costume, or null.
		JsonNode CostumeOnShow(string id)
		{
			JsonNode display = Table("costume_display");
			foreach (string list in s_CostumeLists)
				if (display?[list] is JsonObject rows)
					foreach (KeyValuePair<string, JsonNode> r in rows)
						if (Str(r.Value?["product"]) == id)
							return r.Value;
			return null;
		}

		//-----------------------------------------------
		// The daily TV ads (the user's tv_count, tv_date)
		//-----------------------------------------------
		// user/tv/ads: one more ad watched today, at most five a day (then WATCH_TV_LIMIT); the setting's tv_ads
		// reward of that ad ([{type, value}] in order, the last one for any later ad).
		JsonObject TvAds(Dictionary<string, string> q)
		{
			JsonObject user = User;
			if (Str(user["tv_date"]) != Today)
			{
				user["tv_date"] = Today;
				user["tv_count"] = 0;
			}
			int count = Int(user["tv_count"]);
			if (count >= TvAdsPerDay)
				throw Refuse(WatchTvLimit);

			JsonObject adds = new JsonObject();
			if (Table("setting")?["tv_ads"] is JsonArray rewards && rewards.Count > 0)
			{
				JsonNode reward = rewards[Math.Min(count, rewards.Count - 1)];
				Give(Str(reward?["type"]), Int(reward?["value"]), adds);
			}
			user["tv_count"] = count + 1;
			return new JsonObject { ["user"] = UserOut(adds) };
		}
	}
}
