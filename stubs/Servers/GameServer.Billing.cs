// Stand-in for the game server's store receipts: a paid Android purchase (shopv2/buy/android) gives the product of its order once.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// What a store product's row gives: its field and the money type.
		static readonly string[][] s_ProductGives =
		{
			new[] { "gem_count", "Gem" }, new[] { "cony_count", "Coin" }, new[] { "tiara_count", "Tiara" }, new[] { "energy_free_time", "FreeEngrgy" },
		};

		// shopv2/buy/android {signature, purchase}: the store's purchase data {orderId, productId, developerPayload}, whose
		// payload names an order that shopv2/info opened for that product (else NOT_FOUND_PRODUCT). The order gives the
		// shop table's row once (a starter pack is then sold); an order already given is refused with ALREADY_BUY, on
		// which the client consumes the purchase and gives nothing.
		JsonObject BuyAndroid(Dictionary<string, string> q)
		{
			JsonNode purchase;
			try { purchase = JsonNode.Parse(Str(q, "purchase")); }
			catch (JsonException) { throw Refuse(NotFoundProduct); }
			JsonObject order = Obj(m_Work, "orders")[Str(purchase?["developerPayload"])] as JsonObject;
			string product = Str(order?["product_id"]);
			bool starter;
			JsonNode row = StoreProduct(product, out starter);
			if (row == null || product != Str(purchase["productId"]))
				throw Refuse(NotFoundProduct);
			if (Str(order["status"]) != "issued")
				throw Refuse(AlreadyBuy);

			JsonObject adds = new JsonObject();
			foreach (string[] give in s_ProductGives)
				Give(give[1], Int(row[give[0]]), adds);
			if (starter)
				Arr(User, "special_shop").Add(product);
			order["status"] = "paid";
			Arr(m_Work, "purchases").Add(new JsonObject { ["shop"] = "android", ["product_id"] = product, ["order_id"] = Str(purchase["orderId"]), ["price"] = row["price"]?.DeepClone(), ["time"] = Time(m_Now) });
			return new JsonObject { ["user"] = UserOut(adds) };
		}
	}
}
