// Stand-in for the game server's comeback bonus: a player whose last attendance lies some days back gets a reward with the day's attendance.
using System;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// user/dailyv2's comeback_info {"days","reward":{"type","value"}}: when the last attendance (a "yyyy-MM-dd" day) lies at
		// least the setting's comeback.days back, its reward is given; else null.
		JsonObject Comeback(string lastDay, JsonObject adds)
		{
			JsonNode rule = Table("setting")?["comeback"];
			DateTime last;
			if (rule == null || !DateTime.TryParseExact(lastDay, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out last))
				return null;
			int days = (int)(m_Now.Date - last).TotalDays;
			if (days < Int(rule["days"]))
				return null;
			Give(Str(rule["reward"]?["type"]), Int(rule["reward"]?["value"]), adds);
			return new JsonObject { ["days"] = days, ["reward"] = rule["reward"]?.DeepClone() };
		}
	}
}
