// Stand-in for the game server's tutorial command: the upgrade popup's tutorial upgrade, given free.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// item/upgrade_free {area_id, item_id, func_id}: the next level of the upgrade table, as item/upgrade gives
		// it, at no cost.
		JsonObject ItemUpgradeFree(Dictionary<string, string> q)
		{
			return Upgrade(q, false);
		}
	}
}
