// Stand-in for the game server's shop commands: an order for a store product (real money, paid only through the device's billing), energy bought with gems and the special store's items bought with gems.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// The shop table's lists of store products (each row: product_id, version, price ...); the starter packs are
		// per area, their rows "3".."5" being the special store's gem items.
		static readonly string[] s_StoreLists = { "gem", "coin", "tiara", "spcial", "cheerup" };
		static readonly string[] s_ItemRows = { "3", "4", "5" };

		// shopv2/info {product_id, version, market, event_id}: opens an order for a store product and answers its
		// payload, which the device's billing carries; nothing is given here (only a paid receipt, shopv2/buy/android,
		// gives the product). A starter pack is sold once.
		JsonObject ShopInfo(Dictionary<string, string> q)
		{
			string product = Str(q, "product_id");
			bool starter;
			JsonNode row = StoreProduct(product, out starter);
			if (row == null || Str(row["version"]) != Str(q, "version"))
				throw Refuse(NotFoundProduct);
			if (starter && Arr(User, "special_shop").Any(p => Str(p) == product))
				throw Refuse(AlreadyBuy);

			JsonObject orders = Obj(m_Work, "orders");
			string payload = Sha1(product + "|" + Str(User["user_id"]) + "|" + Time(m_Now) + "|" + orders.Count);
			orders[payload] = new JsonObject
			{
				["product_id"] = product,
				["version"] = Str(q, "version"),
				["market"] = Int(q, "market"),
				["event_id"] = Str(q, "event_id"),
				["price"] = row["price"]?.DeepClone(),
				["time"] = Time(m_Now),
				["status"] = "issued",
			};
			return new JsonObject { ["payload"] = payload, ["product_id"] = product };
		}

		// The row of a store product: a shop list's, else an area's starter pack (not its gem items).
		JsonNode StoreProduct(string product, out bool starter)
		{
			starter = false;
			JsonNode shop = Table("shop_display");
			foreach (string list in s_StoreLists)
				if (shop?[list] is JsonObject rows)
					foreach (KeyValuePair<string, JsonNode> r in rows)
						if (Str(r.Value?["product_id"]) == product)
							return r.Value;
			if (shop?["starter"] is JsonObject areas)
				foreach (KeyValuePair<string, JsonNode> area in areas)
					if (area.Value is JsonObject rows)
						foreach (KeyValuePair<string, JsonNode> r in rows)
							if (!s_ItemRows.Contains(r.Key) && Str(r.Value?["product_id"]) == product)
							{
								starter = true;
								return r.Value;
							}
			return null;
		}

		// shopv2/buy/energy {product_id, version}: the energy shop's row for its price in gems; it gives its
		// free_time minutes of free play (a row without them refills energy to the maximum). Refused while energy
		// is full or free play runs, as the client checks.
		JsonObject VitaminShop(Dictionary<string, string> q)
		{
			JsonNode row = null;
			if (Table("shop_display")?["energy"] is JsonObject rows)
				row = rows.Select(r => r.Value).FirstOrDefault(r => Str(r?["product_id"]) == Str(q, "product_id") && Str(r["version"]) == Str(q, "version"));
			if (row == null)
				throw Refuse(NotFoundProduct);
			JsonObject user = User;
			if (Int(user["energy"]) >= MaxEnergy || ParseTime(user["free_energy_time"]) > m_Now)
				throw Refuse(NotEnoughEnergy);

			JsonObject adds = new JsonObject();
			Pay("Gem", Int(row["price"]), adds);
			if (Int(row["free_time"]) > 0)
				Give("FreeEngrgy", Int(row["free_time"]), adds);
			else
				Give("Energy", MaxEnergy - Int(user["energy"]), adds);
			Arr(m_Work, "purchases").Add(new JsonObject { ["shop"] = "energy", ["product_id"] = Str(row["product_id"]), ["gem"] = Int(row["price"]), ["time"] = Time(m_Now) });
			return new JsonObject { ["user"] = UserOut(adds) };
		}

		// shopv2/buy/item_160704 {item, version, is_sale}: a special-store item of an area's starter rows, once, for its
		// price in gems; the item is then sold out (game_item {item: {sale, date}}), which a stage start may use.
		JsonObject ShopItem(Dictionary<string, string> q)
		{
			string item = Str(q, "item");
			JsonNode row = null;
			if (Table("shop_display")?["starter"] is JsonObject areas)
				row = areas.SelectMany(a => a.Value is JsonObject rows ? rows.Where(r => s_ItemRows.Contains(r.Key)).Select(r => r.Value) : Enumerable.Empty<JsonNode>())
					.FirstOrDefault(r => Str(r?["product_id"]) == item && Str(r["version"]) == Str(q, "version"));
			if (row == null)
				throw Refuse(NotExistItem);
			JsonObject items = Obj(m_Work, "game_item");
			if (Int(items[item]?["sale"]) == SoldOut)
				throw Refuse(AlreadyBuy);

			JsonObject adds = new JsonObject();
			Pay("Gem", Int(row["price"]), adds);
			items[item] = new JsonObject { ["sale"] = SoldOut, ["date"] = Today };
			Arr(m_Work, "purchases").Add(new JsonObject { ["shop"] = "special", ["product_id"] = item, ["gem"] = Int(row["price"]), ["time"] = Time(m_Now) });
			return new JsonObject { ["user"] = UserOut(adds), ["item"] = item };
		}
	}
}
