// Stand-in for the game server's special promotion: the cheer-up sale offered once, with the answer that gives a player a first star.
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		const string PromotionList = "cheerup";

		// Any successful answer whose command gave the user a first star (none in any area before, one after), when
		// the shop table's cheer-up product was never offered: the answer carries it as "special_promotion_item" with
		// new_product 1 (the client then shows its popup at the stage menu); the state records the offer, so it is
		// made once.
		void Promote(JsonObject output)
		{
			if ((m_Work["promotions"] as JsonObject)?.ContainsKey(PromotionList) == true)
				return;
			if (Starred(m_State) || !Starred(m_Work))
				return;
			JsonNode row = (Table("shop_display")?[PromotionList] as JsonObject)?.Select(r => r.Value).FirstOrDefault();
			if (row == null)
				return;

			JsonObject item = (JsonObject)row.DeepClone();
			item["new_product"] = 1;
			output["special_promotion_item"] = item;
			Obj(m_Work, "promotions")[PromotionList] = new JsonObject { ["product_id"] = Str(row["product_id"]), ["offered"] = Time(m_Now) };
		}

		// Whether a state's user holds a star in some area.
		static bool Starred(JsonObject state)
		{
			return state["areas"] is JsonObject areas && areas.Any(area => Int(area.Value?["star"]) > 0);
		}
	}
}
