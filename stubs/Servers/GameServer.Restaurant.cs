// Stand-in for the game server's restaurant level of a second-world area (user/restaurant_levelup): the grades that the area's stars reach are stamped once each.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// user/restaurant_levelup {area_id, level}: the level (a grade of the area's auto_sales) is stamped when the area's
		// stars reach it; old_level lists the grades stamped before (its last entry their count, [0] for none), new_level
		// those stamped now.
		JsonObject RestaurantLevelUp(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			int level = Int(q, "level");
			JsonObject area = BoughtArea(id);
			int stars = Int(area["star"]);
			JsonArray sales = Table("area")?[id]?["auto_sales"] as JsonArray;
			int reached = sales == null ? 0 : sales.Where(s => Int(s["require_star"]) <= stars).Select(s => Int(s["grade"])).DefaultIfEmpty(0).Max();
			if (level > reached)
				throw Refuse(NotTryPreStage);

			int old = Int(area["level"]);
			JsonArray oldLevel = new JsonArray();
			for (int grade = 1; grade <= old; grade++)
				oldLevel.Add(grade);
			if (old == 0)
				oldLevel.Add(0);
			JsonArray newLevel = new JsonArray();
			for (int grade = old + 1; grade <= level; grade++)
				newLevel.Add(grade);
			if (level > old)
				area["level"] = level;

			JsonObject user = UserOut(null);
			user["restaurant_level"] = new JsonObject { ["old_level"] = oldLevel, ["new_level"] = newLevel };
			return new JsonObject { ["user"] = user };
		}
	}
}
