// Stand-in for the game server's ranking event ("World Chef") commands: the player's state in the season that RankingSeason runs (registration, the five stages of each event area, scores, medals, medal missions, the rewards of the season's end) and the boards of the player among the other players of the state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// The client's Errors for the event.
		const int NotEnoughParticipation = 5, RankingClose = 20, RankingFinished = 21, RankingNotOpenArea = 22, RankingNotRegist = 23,
			RankingRegistered = 24, RankingNotTryingMode = 25,
			RankingNotRewardTime = 26, RankingRewardCompleted = 27;

		// The boards' rewards are handed out from this long after the season's finish.
		const int RewardDelayMinutes = 30;

		// Tickets given with the registration (a stage takes one).
		const int RegistTickets = 5;
		const string RankingItemArea = "NONE";

		// The current season's code, or a refusal: another code than the current one, or no season running
		// (before its start, after its reward time) is RANKING_CLOSE.
		string Season(Dictionary<string, string> q)
		{
			string code = RankingSeason.Code();
			if (Str(q, "event_code") != code || m_Now < RankingSeason.Start() || m_Now >= RankingSeason.RewardTime())
				throw Refuse(RankingClose);
			return code;
		}

		// The same while the season is played (not in its reward time): after the finish, RANKING_FINSHED.
		string PlayingSeason(Dictionary<string, string> q)
		{
			string code = Season(q);
			if (m_Now >= RankingSeason.Finish())
				throw Refuse(RankingFinished);
			return code;
		}

		// The player's record in a season: {nickname, photo, reward, area: {area: {stage: {n: score}, reward}}, best: {area: total},
		// medal: {area_stage: medals}, medal_reward_step: [step], king: {area: [{nickname, photo}]}}.
		JsonObject Entry(string code) { return Obj(Obj(m_Work, "ranking"), code); }

		bool Registered(JsonObject entry) { return Str(entry["nickname"]).Length > 0; }

		JsonObject RankingArea(JsonObject entry, string area) { return Obj(Obj(entry, "area"), area); }

		// ranking/ {event_code}: the player's state: the normal stages cleared in each event area (an area is the
		// event's once all are), the registration and the stages played.
		JsonObject RankingInfo(Dictionary<string, string> q)
		{
			JsonObject entry = Entry(Season(q));
			JsonObject cleared = new JsonObject();
			foreach (string area in RankingSeason.OpenAreas)
				cleared[area] = ClearedStages(area);
			return new JsonObject
			{
				["user"] = UserOut(null),
				["normal_stage"] = cleared,
				["ranking_stage"] = RankingStageOut(entry),
				["winner_history"] = WinnerHistory(entry),
				["medal_reward_step"] = Arr(entry, "medal_reward_step").DeepClone(),
			};
		}

		// The last normal stage of a row of starred stages from the first (0: none, or the area not bought).
		int ClearedStages(string area)
		{
			if (!(Obj(m_Work, "areas")[area] is JsonObject o) || Int(o["star"]) < 0)
				return 0;
			JsonObject stages = Obj(o, "stages");
			int stage = 0;
			while (Int(stages[(stage + 1).ToString()]?["star"]) > 0)
				stage++;
			return stage;
		}

		// {nickname, photo, reward, area: {area: {stage: [{stage, score}], reward}}} as RankingEvent.SetUserInfoRankingStage reads it.
		JsonObject RankingStageOut(JsonObject entry)
		{
			JsonObject areas = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> area in Obj(entry, "area"))
			{
				JsonArray stages = new JsonArray();
				foreach (KeyValuePair<string, JsonNode> s in Obj(area.Value.AsObject(), "stage").OrderBy(s => Int(s.Key)))
					stages.Add(new JsonObject { ["stage"] = Int(s.Key), ["score"] = Int(s.Value) });
				areas[area.Key] = new JsonObject { ["stage"] = stages, ["reward"] = Int(area.Value["reward"]) };
			}
			return new JsonObject
			{
				["nickname"] = Str(entry["nickname"]),
				["photo"] = Int(entry["photo"]),
				["reward"] = Int(entry["reward"]),
				["area"] = areas,
			};
		}

		// ranking/regist {event_code, nickname, photo}: signs the player up for the season (once), with its tickets.
		JsonObject RankingRegist(Dictionary<string, string> q)
		{
			JsonObject entry = Entry(PlayingSeason(q));
			if (Registered(entry))
				throw Refuse(RankingRegistered);
			string nickname = Str(q, "nickname");
			if (nickname.Length == 0)
				nickname = Str(User["user_id"]);
			entry["nickname"] = nickname.Length > 0 ? nickname : "Chef";
			entry["photo"] = Int(q, "photo");
			entry["reward"] = 0;
			JsonObject adds = new JsonObject();
			GiveRankingTickets(RegistTickets, adds);
			return new JsonObject { ["user"] = UserOut(adds), ["ranking_stage"] = RankingStageOut(entry) };
		}

		void GiveRankingTickets(int value, JsonObject adds)
		{
			User["ranking_ticket"] = Int(User["ranking_ticket"]) + value;
			adds["add_ranking_ticket"] = Int(adds["add_ranking_ticket"]) + value;
		}

		// The stage the player plays next in an area: the one after the last played, 1 after a full run.
		static int NextRankingStage(JsonObject area)
		{
			JsonObject stages = Obj(area, "stage");
			int last = stages.Count == 0 ? 0 : stages.Max(s => Int(s.Key));
			return last >= RankingSeason.Stages ? 1 : last + 1;
		}

		// ranking/stage/start {event_code, area_id, stage, item_id: bought items "IT_x|IT_y", spcial_id: owned items}:
		// takes a ticket and the items' coins (the ranking item's tiaras), and records the play.
		JsonObject RankingStageStart(Dictionary<string, string> q)
		{
			string code = PlayingSeason(q);
			JsonObject entry = Entry(code);
			if (!Registered(entry))
				throw Refuse(RankingNotRegist);
			string id = Str(q, "area_id");
			if (Array.IndexOf(RankingSeason.OpenAreas, id) < 0 || !(Obj(m_Work, "areas")[id] is JsonObject bought) || Int(bought["star"]) < 0)
				throw Refuse(RankingNotOpenArea);
			int stage = Int(q, "stage");
			if (stage != NextRankingStage(RankingArea(entry, id)))
				throw Refuse(MismatchTryStage);
			if (Int(User["ranking_ticket"]) < 1)
				throw Refuse(NotEnoughParticipation);

			int coins = 0, tiaras = 0;
			JsonArray used = new JsonArray();
			foreach (string item in Split(Str(q, "item_id")))
			{
				JsonNode row = ShopItems(RankingItemArea).FirstOrDefault(r => Str(r["buy_id"]) == item || Str(r["item_id"]) == item);
				if (row != null)
					tiaras += Int(row["price"]);
				else if ((row = ShopItems(id).FirstOrDefault(r => Str(r["buy_id"]) == item || Str(r["item_id"]) == item)) != null)
					coins += Int(row["price"]);
				else
					throw Refuse(NotExistItem);
				used.Add(Str(row["item_id"]));
			}
			foreach (string item in Split(Str(q, "spcial_id")))
			{
				if (Int(Obj(m_Work, "game_item")[item]?["sale"]) != SoldOut)
					throw Refuse(NotExistItem);
				used.Add(item);
			}
			if (Int(User["tiara"]) < tiaras)
				throw Refuse(NotExistItem);

			if (stage == 1)
				RankingArea(entry, id)["stage"] = new JsonObject();
			JsonObject adds = new JsonObject();
			Pay("Coin", coins, adds);
			Give("Tiara", -tiaras, adds);
			GiveRankingTickets(-1, adds);
			adds["add_coin"] = Int(adds["add_coin"]);
			adds["add_tiara"] = Int(adds["add_tiara"]);
			m_Work["play"] = new JsonObject { ["mode"] = "ranking", ["event_code"] = code, ["area"] = id, ["stage"] = stage, ["item_id"] = Str(q, "item_id"), ["spcial_id"] = Str(q, "spcial_id"), ["time"] = Time(m_Now) };
			return new JsonObject { ["user"] = UserOut(adds), ["use_item"] = used };
		}

		// ranking/stage/end {event_code, area_id, stage, score, remaining, item_id, spcial_id, add_energy}: ends the play
		// started; the stage's score is the score and the time bonus, its medals the goal scores reached. The fifth
		// stage ends a run: its total is the area's best if higher, the area's clear reward is paid and the next run
		// starts from stage 1.
		JsonObject RankingStageEnd(Dictionary<string, string> q)
		{
			string code = Season(q);
			JsonObject entry = Entry(code);
			if (!Registered(entry))
				throw Refuse(RankingNotRegist);
			string id = Str(q, "area_id");
			int stage = Int(q, "stage");
			JsonNode play = m_Work["play"];
			if (Str(play?["mode"]) != "ranking")
				throw Refuse(RankingNotTryingMode);
			if (Str(play["event_code"]) != code || Str(play["area"]) != id || Int(play["stage"]) != stage)
				throw Refuse(MismatchTryStage);
			m_Work["play"] = null;

			int total = Math.Max(0, Int(q, "score")) + Math.Max(0, Int(q, "remaining")) * Int(Table("area")?[id]?["time_bonus"]);
			JsonNode goals = RankingSeason.StageRule(stage)["goal_score"];
			int medals = goals.AsArray().Count(g => Int(g) <= total);

			JsonObject area = RankingArea(entry, id);
			JsonObject stages = Obj(area, "stage");
			stages[stage.ToString()] = total;
			Obj(entry, "medal")[id + "_" + stage] = Math.Max(Int(Obj(entry, "medal")[id + "_" + stage]), medals);

			JsonObject adds = new JsonObject();
			Give("Energy", Math.Max(0, Int(q, "add_energy")), adds);
			JsonArray reached = MedalMissions(entry, adds);
			if (stage >= RankingSeason.Stages)
			{
				int run = stages.Sum(s => Int(s.Value));
				JsonObject best = Obj(entry, "best");
				best[id] = Math.Max(Int(best[id]), run);
				foreach (JsonObject reward in RankingSeason.Event()["area_clear_reward"]?[id]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
					Give(Str(reward["type"]), Int(reward["value"]), adds);
				// A run above every other player's best whose fifth stage won a medal crowns the player (newest first), unless
				// already king.
				JsonArray kings = Kings(entry, id);
				bool king = kings.Count > 0 && Str(kings[0]?["nickname"]) == Str(entry["nickname"]) && Int(kings[0]?["photo"]) == Int(entry["photo"]);
				if (!king && medals > 0 && run > Others().Max(o => (int?)Int(o["best"]?[id])).GetValueOrDefault())
					kings.Insert(0, new JsonObject { ["nickname"] = Str(entry["nickname"]), ["photo"] = Int(entry["photo"]) });
			}

			JsonObject output = RankOut(entry);
			output["user"] = UserOut(adds);
			output["winner_history"] = WinnerHistory(entry);
			output["ranking_stage"] = RankingStageOut(entry);
			output["best_score"] = Obj(entry, "best").DeepClone();
			output["medal_reward_step"] = Arr(entry, "medal_reward_step").DeepClone();
			output["medal_step"] = reached;
			output["score"] = new JsonObject { ["score"] = total, ["star"] = medals };
			return output;
		}

		// ranking/rank {event_code}: the medal board and each area's score board, of the other players and the player
		// once registered.
		JsonObject RankingRank(Dictionary<string, string> q)
		{
			return RankOut(Entry(Season(q)));
		}

		// {top, rank, scoretop, scorerank}: the medal board and the score board of each area where someone has a best, the
		// player on them once registered (rank and scorerank: the player's lines).
		JsonObject RankOut(JsonObject entry)
		{
			JsonObject output = new JsonObject();
			JsonObject me = Registered(entry) ? new JsonObject { ["nickname"] = Str(entry["nickname"]), ["photo"] = Int(entry["photo"]) } : null;
			output["top"] = Board(Others(), me, "medal", me == null ? 0 : Obj(entry, "medal").Sum(m => Int(m.Value)), output, "rank");
			JsonObject scoretop = new JsonObject(), scorerank = new JsonObject();
			foreach (string area in RankingSeason.OpenAreas)
			{
				JsonNode best = Obj(entry, "best")[area];
				JsonNode[] others = Others().Where(o => o["best"]?[area] != null).ToArray();
				if (others.Length > 0 || (me != null && best != null))
					scoretop[area] = Board(others.Select(o => new JsonObject { ["nickname"] = Str(o["nickname"]), ["photo"] = Int(o["photo"]), ["score"] = Int(o["best"][area]) }),
						best == null ? null : me, "score", Int(best), scorerank, area);
			}
			output["scoretop"] = scoretop;
			output["scorerank"] = scorerank;
			return output;
		}

		// The lines of a board, highest value first (the player after others of the same value), ranked from 1; the
		// player's line (when on it) also goes to mine[key].
		static JsonArray Board(IEnumerable<JsonNode> others, JsonObject me, string value, int mine, JsonObject mineOut, string key)
		{
			List<JsonObject> lines = others.Select(o => new JsonObject { ["nickname"] = Str(o["nickname"]), ["photo"] = Int(o["photo"]), [value] = Int(o[value]) }).ToList();
			JsonObject myLine = null;
			if (me != null)
			{
				myLine = (JsonObject)me.DeepClone();
				myLine[value] = mine;
				lines.Add(myLine);
			}
			lines = lines.OrderByDescending(l => Int(l[value])).ThenBy(l => l == myLine ? 1 : 0).ToList();
			for (int i = 0; i < lines.Count; i++)
				lines[i]["rank"] = i + 1;
			if (myLine != null)
				mineOut[key] = myLine.DeepClone();
			return new JsonArray(lines.ToArray<JsonNode>());
		}

		// The other players of the event in the state: [{nickname, photo, medal, best: {area: total}}].
		IEnumerable<JsonNode> Others() { return Arr(m_Work, "ranking_players").Where(o => o is JsonObject); }

		// An area's kings, newest first; until the player is crowned, the other player with the best total.
		JsonArray Kings(JsonObject entry, string area)
		{
			JsonObject kings = Obj(entry, "king");
			if (!(kings[area] is JsonArray list))
			{
				kings[area] = list = new JsonArray();
				JsonNode king = Others().Where(o => o["best"]?[area] != null).OrderByDescending(o => Int(o["best"][area])).FirstOrDefault();
				if (king != null)
					list.Add(new JsonObject { ["nickname"] = Str(king["nickname"]), ["photo"] = Int(king["photo"]) });
			}
			return list;
		}

		JsonObject WinnerHistory(JsonObject entry)
		{
			JsonObject history = new JsonObject();
			foreach (string area in RankingSeason.OpenAreas)
				history[area] = Kings(entry, area).DeepClone();
			return history;
		}

		// The medal missions of the event reached with the medals won and not yet rewarded: paid, kept as rewarded, and
		// given back as the steps this stage reached.
		JsonArray MedalMissions(JsonObject entry, JsonObject adds)
		{
			int medals = Obj(entry, "medal").Sum(m => Int(m.Value));
			JsonArray rewarded = Arr(entry, "medal_reward_step"), reached = new JsonArray();
			foreach (JsonObject mission in RankingSeason.Event()["medal_mission"].AsArray().OfType<JsonObject>())
			{
				int step = Int(mission["step"]);
				if (Int(mission["medal"]) > medals || rewarded.Any(r => Int(r) == step))
					continue;
				foreach (JsonObject reward in mission["reward"].AsArray().OfType<JsonObject>())
					Give(Str(reward["type"]), Int(reward["value"]), adds);
				rewarded.Add(step);
				reached.Add(step);
			}
			return reached;
		}

		// shopv2/buy/product {product_id, version}: a pack of ranking tickets (shop_display "ranking_ticket"), paid with game money.
		JsonObject BuyRankingTicket(Dictionary<string, string> q)
		{
			JsonNode row = null;
			if (Table("shop_display")?["ranking_ticket"] is JsonObject rows)
				row = rows.Select(r => r.Value).FirstOrDefault(r => Str(r?["product_id"]) == Str(q, "product_id") && Str(r["version"]) == Str(q, "version"));
			if (row == null || Int(row["ticket"]) <= 0)
				throw Refuse(NotFoundProduct);
			JsonObject adds = new JsonObject();
			Pay(Str(row["price"]?["type"]), Int(row["price"]?["value"]), adds);
			GiveRankingTickets(Int(row["ticket"]), adds);
			return new JsonObject { ["user"] = UserOut(adds) };
		}

		// The season of a reward claim: registered, and from half an hour after the finish to the reward time.
		JsonObject RewardEntry(Dictionary<string, string> q)
		{
			JsonObject entry = Entry(Season(q));
			if (!Registered(entry))
				throw Refuse(RankingNotRegist);
			if (m_Now < RankingSeason.Finish().AddMinutes(RewardDelayMinutes))
				throw Refuse(RankingNotRewardTime);
			return entry;
		}

		// The rewards of a board's rank: the first tier whose rank holds it, else the others' reward.
		void GiveTierReward(JsonNode tiers, JsonNode other, int rank, JsonObject adds)
		{
			JsonNode tier = tiers?.AsArray().FirstOrDefault(t => rank > 0 && rank <= Int(t?["rank"])) ?? other;
			foreach (JsonObject reward in tier?["reward"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
				Give(Str(reward["type"]), Int(reward["value"]), adds);
		}

		// ranking/reward {event_code}: the medal board's reward for the player's rank, once.
		JsonObject RankingReward(Dictionary<string, string> q)
		{
			JsonObject entry = RewardEntry(q);
			if (Int(entry["reward"]) != 0)
				throw Refuse(RankingRewardCompleted);
			JsonObject ev = RankingSeason.Event(), adds = new JsonObject();
			GiveTierReward(ev["rank_reward"], ev["other_reward"], Int(RankOut(entry)["rank"]?["rank"]), adds);
			entry["reward"] = 1;
			return new JsonObject { ["user"] = UserOut(adds), ["ranking_stage"] = RankingStageOut(entry) };
		}

		// ranking/reward/score {event_code, area_id}: an area's score board reward for the player's rank, once.
		JsonObject RankingRewardScore(Dictionary<string, string> q)
		{
			JsonObject entry = RewardEntry(q);
			string id = Str(q, "area_id");
			if (Array.IndexOf(RankingSeason.OpenAreas, id) < 0)
				throw Refuse(NotExistArea);
			JsonObject area = RankingArea(entry, id);
			if (Int(area["reward"]) != 0)
				throw Refuse(RankingRewardCompleted);
			JsonObject ev = RankingSeason.Event(), adds = new JsonObject();
			int rank = Int(RankOut(entry)["scorerank"][id]?["rank"]);
			GiveTierReward(ev["score_reward"]?[id], ev["score_other_reward"]?[id], rank, adds);
			area["reward"] = 1;
			return new JsonObject { ["user"] = UserOut(adds), ["ranking_stage"] = RankingStageOut(entry) };
		}
	}
}
