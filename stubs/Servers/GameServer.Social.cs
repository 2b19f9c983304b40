// Stand-in for the game server's mailbox and street commands: the user's posted mail (list, claim one, claim several) and the world's litter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		//-----------------------------------------------
		// The mailbox (the state's posts: [{post_id, title, content, expire_date, order_id, reward_list: [{type, value}]}])
		//-----------------------------------------------
		// user/post: the mail not expired, as SOCIAL's gift.post_list lists it.
		JsonObject PostMail(Dictionary<string, string> q)
		{
			return new JsonObject { ["post_data"] = new JsonArray(LivePosts().Select(p => p.DeepClone()).ToArray()) };
		}

		// social/post/recive {post_id}: one mail's rewards are paid and the mail is gone.
		JsonObject PostRecv(Dictionary<string, string> q)
		{
			string id = Str(q, "post_id");
			JsonNode post = LivePosts().FirstOrDefault(p => Str(p["post_id"]) == id);
			if (post == null)
				throw Refuse(NotExistItem);
			JsonObject adds = new JsonObject();
			TakePost(post, adds);
			return new JsonObject { ["post_id"] = id, ["user"] = UserOut(adds) };
		}

		// social/post/recive/all {post_id: "a|b|..."}: each listed mail still there is paid and gone; accept_post
		// names them. None left: refused.
		JsonObject PostAllRecv(Dictionary<string, string> q)
		{
			JsonObject adds = new JsonObject();
			JsonArray accepted = new JsonArray();
			foreach (string id in Split(Str(q, "post_id")).Distinct())
			{
				JsonNode post = LivePosts().FirstOrDefault(p => Str(p["post_id"]) == id);
				if (post == null)
					continue;
				TakePost(post, adds);
				accepted.Add(id);
			}
			if (accepted.Count == 0)
				throw Refuse(NotExistItem);
			return new JsonObject { ["accept_post"] = accepted, ["user"] = UserOut(adds) };
		}

		List<JsonNode> LivePosts()
		{
			return Arr(m_Work, "posts").Where(p => p != null && ParseTime(p["expire_date"]) > m_Now).ToList();
		}

		void TakePost(JsonNode post, JsonObject adds)
		{
			if (post["reward_list"] is JsonArray rewards)
				foreach (JsonNode reward in rewards)
					Give(Str(reward?["type"]), Int(reward?["value"]), adds);
			Arr(m_Work, "posts").Remove(post);
		}

		//-----------------------------------------------
		// The world's litter
		//-----------------------------------------------
		// user/street_cleaning {ingame_evt_code}: the setting's street_cleaning reward, once per its cool time.
		JsonObject StreetCleaning(Dictionary<string, string> q)
		{
			JsonNode rule = Table("setting")?["street_cleaning"];
			if (rule == null)
				throw Refuse(NotExistItem);
			JsonObject street = Obj(m_Work, "street_cleaning");
			DateTime last = ParseTime(street["time"]);
			if (last != default(DateTime) && last.AddMinutes(Int(rule["cool_mins"])) > m_Now)
				throw Refuse(AlreadyBuy);
			street["time"] = Time(m_Now);
			JsonObject adds = new JsonObject();
			Give(Str(rule["reward"]?["type"]), Int(rule["reward"]?["value"]), adds);
			return new JsonObject { ["user"] = UserOut(adds) };
		}
	}
}
