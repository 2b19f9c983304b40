// Stand-in for the game server's friend and account commands: friendship gifts sent (once a day per friend) and received, invites, and linking a platform account.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// social/gift/sendv2 {social_id, target: "a|b|..."}: a gift to each friend named; one already given a gift
		// today is refused, and so is a send to nobody.
		JsonObject GiftSend(Dictionary<string, string> q)
		{
			JsonObject social = Obj(m_Work, "social");
			if (Str(social["gift_date"]) != Today)
				social["gift_sent"] = new JsonArray();
			JsonArray sent = Arr(social, "gift_sent");
			List<string> targets = Split(Str(q, "target")).Distinct().ToList();
			if (targets.Count == 0)
				throw Refuse(NotExistItem);
			if (targets.Any(t => sent.Any(s => Str(s) == t)))
				throw Refuse(AlreadyBuy);
			foreach (string target in targets)
				sent.Add(target);
			social["gift_date"] = Today;
			return new JsonObject { ["gift"] = new JsonObject { ["today_sent"] = sent.DeepClone() }, ["user"] = UserOut(null) };
		}

		// social/gift/recive {social_id}: the gifts received ([{user_id, count}]) are taken, a ticket each; none: refused.
		JsonObject GiftRecv(Dictionary<string, string> q)
		{
			JsonArray received = Arr(Obj(m_Work, "social"), "received");
			if (received.Count == 0)
				throw Refuse(NotExistItem);
			JsonObject adds = new JsonObject();
			Give("Ticket", received.Sum(r => Int(r?["count"])), adds);
			received.Clear();
			return new JsonObject { ["user"] = UserOut(adds) };
		}

		// social/invitev2 {uuid}: the invite is counted, once per friend; no one named: refused.
		JsonObject Invite(Dictionary<string, string> q)
		{
			string uuid = Str(q, "uuid");
			JsonObject social = Obj(m_Work, "social");
			JsonArray invited = Arr(social, "invited");
			if (uuid.Length == 0)
				throw Refuse(NotExistItem);
			if (invited.Any(i => Str(i?["id"]) == uuid))
				throw Refuse(AlreadyBuy);
			invited.Add(new JsonObject { ["id"] = uuid, ["date"] = Today });
			JsonObject invite = Invites(social);
			invite["bonus_tiara"] = 0;
			return new JsonObject { ["invite"] = invite, ["user"] = UserOut(null) };
		}

		// {today, invite_total_count, list}: the invites of today and of all time.
		JsonObject Invites(JsonObject social)
		{
			JsonArray invited = Arr(social, "invited");
			return new JsonObject { ["today"] = invited.Count(i => Str(i?["date"]) == Today), ["invite_total_count"] = invited.Count, ["list"] = new JsonArray(invited.Select(i => (JsonNode)Str(i?["id"])).ToArray()) };
		}

		// account/merge {fb_id}: the platform account keeps the user it was linked to first; a new one is linked to
		// this user. assign_userid: the user that the account holds.
		JsonObject AccountMerge(Dictionary<string, string> q)
		{
			string platform = Str(q, "fb_id");
			if (platform.Length == 0)
				throw Refuse(NotExistItem);
			JsonObject links = Obj(m_Work, "links");
			if (links[platform] == null)
				links[platform] = Str(User["user_id"]);
			return new JsonObject { ["assign_userid"] = Str(links[platform]) };
		}
	}
}
