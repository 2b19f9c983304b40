// Stand-in for the game server's commands: one method per path of the client's ModelManager.MakeUrl, answering from the request and the user's state the fields that the client's receive code reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		Dictionary<string, Func<Dictionary<string, string>, JsonObject>> Commands()
		{
			return new Dictionary<string, Func<Dictionary<string, string>, JsonObject>>
			{
				{ "user/", UserInfo },
				{ "stage/area", AreaInfo },
				{ "user/quest", Quest },
				{ "item/", ItemInfo },
				{ "stage/", StageInfo },
				{ "stage/challenge", StageChallenge },
				{ "user/quest_trigger", QuestTrigger },
				{ "user/quest_update", QuestUpdate },
				{ "user/quest_reward", QuestReward },
				{ "user/dailyv2", Daily },
				{ "social/", Social },
				{ "user/daily_income", DailyIncome },
				{ "stage/normal/start", NormalStageStart },
				{ "stage/normal/clear", NormalStageClear },
				{ "stage/master/start", MasterStageStart },
				{ "stage/master/clear", MasterStageClear },
				{ "stage/challenge/reset", StageChallengeReset },
				{ "stage/buy", AreaBuy },
				{ "item/upgrade", ItemUpgrade },
				{ "item/upgrade_free", ItemUpgradeFree },
				{ "stage/scorev2", FriendScore },
				{ "shopv2/cancel", ShopCancel },
				{ "user/reward_codev3", RewardCode },
				{ "shopv2/info", ShopInfo },
				{ "shopv2/buy/energy", VitaminShop },
				{ "shopv2/buy/item_160704", ShopItem },
				{ "user/puppyv2", Puppy },
				{ "user/power_ballv3", PowerBallSpin },
				{ "user/post", PostMail },
				{ "social/post/recive", PostRecv },
				{ "social/post/recive/all", PostAllRecv },
				{ "user/street_cleaning", StreetCleaning },
				{ "ranking/", RankingInfo },
				{ "ranking/regist", RankingRegist },
				{ "ranking/rank", RankingRank },
				{ "ranking/stage/start", RankingStageStart },
				{ "ranking/stage/end", RankingStageEnd },
				{ "shopv2/buy/product", BuyRankingTicket },
				{ "ranking/reward", RankingReward },
				{ "ranking/reward/score", RankingRewardScore },
				{ "shopv2/buy/custume", CostumeBuy },
				{ "user/costume/equip", CostumeEquip },
				{ "user/tv/ads", TvAds },
				{ "user/restaurant_levelup", RestaurantLevelUp },
				{ "shopv2/buy/android", BuyAndroid },
				{ "social/gift/sendv2", GiftSend },
				{ "social/gift/recive", GiftRecv },
				{ "social/invitev2", Invite },
				{ "account/merge", AccountMerge },
				{ "user/scenario/reward", ScenarioReward },
			};
		}

		// The client's other paths: known, not answered yet (HTTP 501, which the client shows as a network trouble).
		public static readonly string[] Later =
		{
			"shopv2/buy/tester", "shopv2/buy/ios", "shopv2/buy/facebook",
			"user/watch_ads_10007", "user/facebook_apprequest",
			"shopv2/buy/custume/free",
			"social/request/timebonus",
			"user/ingame/event/reward", "user/scenario/test", "ranking/pool",
			"shopv2/compensationads", "user/vod",
		};

		public IEnumerable<string> AnsweredPaths { get { return m_Commands.Keys; } }

		const string NotEnought = "NotEnought", Complete = "Complete", NoQuest = "NoQuest";
		const int DailyCells = 28, CellNone = 0, CellToday = 1, CellEnd = 2, SoldOut = 2;

		//-----------------------------------------------
		// The start
		//-----------------------------------------------
		// user/: the user object itself, its in-game item states, a hash per table, costumes and each area's stars.
		JsonObject UserInfo(Dictionary<string, string> q)
		{
			JsonObject output = UserOut(null);
			output["hash"] = Hashes();
			output["costume"] = Copy("costume");
			output["equip"] = Copy("equip");
			output["compensationads"] = Copy("compensationads");
			JsonObject stars = new JsonObject();
			foreach (KeyValuePair<string, JsonObject> area in Bought())
				stars[area.Key] = Int(area.Value["star"]);
			output["user_star_cnt"] = stars;
			return output;
		}

		// [{"area":"Common",USER,AREAS,QUEST}, {"area":<bought area>,ITEMS,STAGES,MSTAGES} ...]: the SHA1 of what the
		// matching command answers, so it changes with the table.
		JsonArray Hashes()
		{
			JsonArray hashes = new JsonArray
			{
				new JsonObject { ["area"] = "Common", ["USER"] = Sha1(UserOut(null).ToJsonString()), ["AREAS"] = Sha1(AreaList().ToJsonString()), ["QUEST"] = Sha1(QuestLists().ToJsonString()) },
			};
			foreach (KeyValuePair<string, JsonObject> area in Bought())
				hashes.Add(new JsonObject
				{
					["area"] = area.Key,
					["ITEMS"] = Sha1(ItemList(area.Value).ToJsonString()),
					["STAGES"] = Sha1(StageList(area.Value, "stages").ToJsonString()),
					["MSTAGES"] = Sha1(StageList(area.Value, "mstages").ToJsonString()),
				});
			return hashes;
		}

		// stage/area: every area with its stars (-1: not bought).
		JsonObject AreaInfo(Dictionary<string, string> q)
		{
			return new JsonObject { ["areas"] = AreaList() };
		}

		JsonArray AreaList()
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<string, JsonNode> area in Obj(m_Work, "areas"))
				list.Add(new JsonObject { ["area"] = area.Key, ["star"] = Int(area.Value["star"]) });
			return list;
		}

		// user/quest: every guest's trigger count and every quest given.
		JsonObject Quest(Dictionary<string, string> q)
		{
			return QuestLists();
		}

		JsonObject QuestLists()
		{
			JsonArray trigger = new JsonArray();
			foreach (KeyValuePair<string, JsonNode> t in Quests("trigger"))
				trigger.Add(new JsonObject { ["id"] = t.Key, ["count"] = Int(t.Value) });
			JsonArray quest = new JsonArray();
			foreach (KeyValuePair<string, JsonNode> given in Quests("quest"))
				quest.Add(QuestEntry(given.Key));
			return new JsonObject { ["trigger"] = trigger, ["quest"] = quest };
		}

		//-----------------------------------------------
		// An area's stage circle
		//-----------------------------------------------
		// item/ {area_id}: the area's bought upgrade levels.
		JsonObject ItemInfo(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			return new JsonObject { ["area"] = id, ["item"] = ItemList(BoughtArea(id)) };
		}

		JsonArray ItemList(JsonObject area)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<string, JsonNode> item in Obj(area, "items"))
				foreach (KeyValuePair<string, JsonNode> level in item.Value.AsObject())
					list.Add(new JsonObject { ["item_id"] = item.Key, ["func_id"] = Int(level.Key), ["item_lv"] = Int(level.Value) });
			return list;
		}

		// stage/ {area_id}: the normal and master records, whether master mode is cleared, and today's challenge.
		JsonObject StageInfo(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			JsonObject area = BoughtArea(id);
			int masters = StageCount(id, "master");
			JsonObject mstages = Obj(area, "mstages");
			bool masterClear = masters > 0 && Enumerable.Range(1, masters).All(s => Int(mstages[s.ToString()]?["star"]) > 0);
			return new JsonObject
			{
				["area"] = id,
				["stage"] = StageList(area, "stages"),
				["mstages"] = StageList(area, "mstages"),
				["master_clear"] = masterClear ? 1 : 0,
				["today"] = Today,
				["master_challenge"] = Challenge(area),
			};
		}

		// stage/challenge {area_id}: today's master challenge.
		JsonObject StageChallenge(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			return new JsonObject { ["area"] = id, ["today"] = Today, ["master_challenge"] = Challenge(BoughtArea(id)) };
		}

		JsonArray StageList(JsonObject area, string key)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<string, JsonNode> s in Obj(area, key).OrderBy(s => Int(s.Key)))
				list.Add(new JsonObject { ["stage"] = Int(s.Key), ["score"] = Int(s.Value["score"]), ["star"] = Int(s.Value["star"]) });
			return list;
		}

		// {clear_stage, reset_count} of today; a new day starts a new challenge.
		JsonObject Challenge(JsonObject area)
		{
			JsonObject challenge = Obj(area, "challenge");
			if (Str(challenge["date"]) != Today)
			{
				challenge["date"] = Today;
				challenge["clear_stage"] = new JsonArray();
				challenge["reset_count"] = 0;
			}
			return new JsonObject { ["clear_stage"] = Arr(challenge, "clear_stage").DeepClone(), ["reset_count"] = Int(challenge["reset_count"]) };
		}

		//-----------------------------------------------
		// Guest quests
		//-----------------------------------------------
		// user/quest_trigger {trigger: [{id: guest, count}]}: the counts grow; a guest whose count reaches the
		// table's and who has no quest gets its next quest. Answers the changed counts and the quests given.
		JsonObject QuestTrigger(Dictionary<string, string> q)
		{
			JsonObject triggers = Quests("trigger"), quests = Quests("quest");
			JsonArray changed = new JsonArray(), given = new JsonArray();
			foreach (KeyValuePair<string, int> add in Counts(q, "trigger"))
			{
				JsonNode rule = Table("quest")?["trigger"]?[add.Key];
				if (rule == null || add.Value <= 0)
					continue;
				int count = Int(triggers[add.Key]) + add.Value;
				string next = QuestsOf(rule).Any(quests.ContainsKey) ? null : QuestsOf(rule).FirstOrDefault(id => !Done.Contains(id));
				if (next != null && count >= Int(rule["count"]))
				{
					count = 0;
					quests[next] = new JsonObject { ["count"] = 0, ["status"] = NotEnought };
					given.Add(QuestEntry(next));
				}
				triggers[add.Key] = count;
				changed.Add(new JsonObject { ["id"] = add.Key, ["count"] = count });
			}
			return new JsonObject { ["trigger"] = changed, ["quest"] = given };
		}

		// user/quest_update {quest: [{id, count}]}: progress on quests in progress; a quest completes at its max_count.
		JsonObject QuestUpdate(Dictionary<string, string> q)
		{
			JsonObject quests = Quests("quest");
			JsonArray changed = new JsonArray();
			foreach (KeyValuePair<string, int> add in Counts(q, "quest"))
			{
				if (!(quests[add.Key] is JsonObject quest) || Str(quest["status"]) != NotEnought || add.Value <= 0)
					continue;
				int max = Math.Max(1, Int(Table("quest")?["quest"]?[add.Key]?["max_count"]));
				int count = Math.Min(Int(quest["count"]) + add.Value, max);
				quest["count"] = count;
				quest["status"] = count >= max ? Complete : NotEnought;
				changed.Add(QuestEntry(add.Key));
			}
			return new JsonObject { ["trigger"] = new JsonArray(), ["quest"] = changed };
		}

		// user/quest_reward {guest_id, quest_id}: a complete quest pays its reward and is done.
		JsonObject QuestReward(Dictionary<string, string> q)
		{
			string id = Str(q, "quest_id");
			JsonObject quests = Quests("quest");
			if (!(quests[id] is JsonObject quest) || Str(quest["status"]) != Complete)
				throw Refuse(NotExistItem);
			JsonNode row = Table("quest")?["quest"]?[id];
			JsonObject adds = new JsonObject();
			Give("Coin", Int(row?["reward_coin"]), adds);
			Give("Gem", Int(row?["reward_gem"]), adds);
			Give("Ticket", Int(row?["reward_ticket"]), adds);
			quests.Remove(id);
			Arr(Obj(m_Work, "quest"), "done").Add(id);
			return new JsonObject
			{
				["user"] = UserOut(adds),
				["trigger"] = new JsonArray(),
				["quest"] = new JsonArray { new JsonObject { ["id"] = id, ["count"] = 0, ["status"] = NoQuest } },
			};
		}

		JsonObject Quests(string key) { return Obj(Obj(m_Work, "quest"), key); }

		HashSet<string> Done { get { return new HashSet<string>(Arr(Obj(m_Work, "quest"), "done").Select(Str)); } }

		JsonObject QuestEntry(string id)
		{
			JsonNode quest = Quests("quest")[id];
			return new JsonObject { ["id"] = id, ["count"] = Int(quest?["count"]), ["status"] = Str(quest?["status"]) };
		}

		static IEnumerable<string> QuestsOf(JsonNode rule)
		{
			for (int i = 1; i <= 5; i++)
				if (Str(rule["quest" + i]).Length > 0)
					yield return Str(rule["quest" + i]);
		}

		// A field holding a JSON array [{id, count}] as text.
		static List<KeyValuePair<string, int>> Counts(Dictionary<string, string> q, string key)
		{
			List<KeyValuePair<string, int>> counts = new List<KeyValuePair<string, int>>();
			JsonNode list;
			try { list = JsonNode.Parse(Str(q, key)); }
			catch (JsonException) { throw Refuse(NotExistItem); }
			if (list is JsonArray array)
				foreach (JsonNode entry in array)
					if (Str(entry?["id"]).Length > 0)
						counts.Add(new KeyValuePair<string, int>(Str(entry["id"]), Int(entry["count"])));
			return counts;
		}

		//-----------------------------------------------
		// The world
		//-----------------------------------------------
		// user/dailyv2: the first call of a day stamps the next cell of the 28-day card and gives its reward, and the comeback
		// bonus to a player back after days away.
		JsonObject Daily(Dictionary<string, string> q)
		{
			JsonObject daily = Obj(m_Work, "daily");
			JsonObject table = Table("daily_bonus") as JsonObject;
			int rows = table?.Count ?? 0;
			Func<int, JsonNode> row = cell => rows > 0 ? table[(cell % rows + 1).ToString()] : null;	// the rows "1".."n" repeat
			int count = Int(daily["count"]);
			bool stamp = Str(daily["date"]) != Today;
			JsonObject adds = new JsonObject(), comeback = null;
			if (stamp)
			{
				comeback = Comeback(Str(daily["date"]), adds);
				count = count % DailyCells + 1;
				daily["count"] = count;
				daily["date"] = Today;
				Give(Str(row(count - 1)?["type"]), Int(row(count - 1)?["value"]), adds);
			}

			JsonArray list = new JsonArray();
			for (int i = 0; i < DailyCells; i++)
			{
				int state = i < count - 1 ? CellEnd : i == count - 1 ? (stamp ? CellToday : CellEnd) : CellNone;
				list.Add(new JsonObject { ["reward"] = Str(row(i)?["type"]), ["reward_count"] = Int(row(i)?["value"]), ["is_new"] = state });
			}
			JsonObject output = new JsonObject { ["user"] = UserOut(adds), ["bonus"] = new JsonObject { ["list"] = list, ["master_area"] = MasterArea() } };
			if (comeback != null)
				output["comeback_info"] = comeback;
			return output;
		}

		// Today's master-challenge area: one of the bought areas with master stages, a new one each day.
		string MasterArea()
		{
			List<string> areas = Bought().Select(a => a.Key).Where(id => StageCount(id, "master") > 0).ToList();
			return areas.Count == 0 ? "" : areas[(int)((m_Now.Date - DateTime.UnixEpoch).TotalDays % areas.Count)];
		}

		// social/ {social_id}: the invites and gifts of today, and the operator's mail not expired.
		JsonObject Social(Dictionary<string, string> q)
		{
			JsonObject social = Obj(m_Work, "social");
			JsonArray sent = Str(social["gift_date"]) == Today ? Arr(social, "gift_sent") : new JsonArray();
			JsonArray posts = new JsonArray();
			foreach (JsonNode post in Arr(m_Work, "posts"))
				if (ParseTime(post?["expire_date"]) > m_Now)
					posts.Add(post.DeepClone());
			return new JsonObject
			{
				["invite"] = Invites(social),
				["gift"] = new JsonObject { ["today_sent"] = sent.DeepClone(), ["received"] = Arr(social, "received").DeepClone(), ["post_list"] = posts },
			};
		}

		// user/daily_income {area_id, ingame_evt_code}: once a day, the earnings of the area's sales grade (by its stars).
		JsonObject DailyIncome(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			JsonObject area = BoughtArea(id);
			int stars = Int(area["star"]), earn = 0;
			if (Table("area")?[id]?["auto_sales"] is JsonArray sales)
				foreach (JsonNode grade in sales)
					if (Int(grade?["require_star"]) <= stars)
						earn = Int(grade["earn_money"]);
			if (earn <= 0)
				throw Refuse(NotExistItem);
			if (Str(area["income_date"]) == Today)
				throw Refuse(AlreadyBuy);
			area["income_date"] = Today;
			JsonObject adds = new JsonObject();
			Give("Coin", earn, adds);
			return new JsonObject { ["user"] = UserOut(adds) };
		}

		// stage/buy {area_id, open_type}: buys an area at one of its prices (open1..4), given the stars of the area
		// before it.
		JsonObject AreaBuy(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			if (!(Obj(m_Work, "areas")[id] is JsonObject area) || Table("area")?[id] == null)
				throw Refuse(NotExistArea);
			if (Int(area["star"]) >= 0)
				throw Refuse(AlreadyBuy);
			JsonNode price = Table("area")[id]["open" + Int(q, "open_type")];
			if (price == null)
				throw Refuse(NotFoundProduct);
			string previous = PreviousArea(id);
			int stars = previous == null ? 0 : Math.Max(0, Int(Obj(m_Work, "areas")[previous]?["star"]));
			if (stars < Int(price["require_star"]))
				throw Refuse(NotTryPreStage);
			JsonObject adds = new JsonObject();
			Pay("Gem", Int(price["require_gem"]), adds);
			Pay("Coin", Int(price["require_coin"]), adds);
			area["star"] = 0;
			return new JsonObject { ["user"] = UserOut(adds), ["area"] = new JsonObject { ["area"] = id, ["star"] = 0 } };
		}

		// The theme before: A_0004 -> A_0003.
		static string PreviousArea(string id)
		{
			int n;
			if (!id.StartsWith("A_") || !int.TryParse(id.Substring(2), out n) || n <= 1)
				return null;
			return "A_" + (n - 1).ToString("0000");
		}

		//-----------------------------------------------
		// A stage
		//-----------------------------------------------
		// stage/normal/start {area_id, stage, item_id: bought items "IT_x|IT_y", spcial_id: owned items}: takes
		// the stage's energy (none in free time) and the items' coins, and records the play.
		JsonObject NormalStageStart(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			int stage = Int(q, "stage");
			JsonObject area = BoughtArea(id);
			JsonNode setting = StageTable(id, "normal")?[stage.ToString()]?["setting"];
			if (setting == null)
				throw Refuse(MismatchTryStage);
			if (stage > TryStage(id, area))
				throw Refuse(NotTryPreStage);

			return StartPlay(q, "normal", id, stage, setting, true);
		}

		// The start of a play: the bought items (those of a later stage refused where byStage), the special items
		// owned, the stage's energy (none in free time); the play is recorded for its clear.
		JsonObject StartPlay(Dictionary<string, string> q, string mode, string id, int stage, JsonNode setting, bool byStage)
		{
			int coins = 0;
			JsonArray used = new JsonArray();
			foreach (string item in Split(Str(q, "item_id")))
			{
				JsonNode row = ShopItems(id).FirstOrDefault(r => Str(r["buy_id"]) == item || Str(r["item_id"]) == item);
				if (row == null || (byStage && Int(row["stage"]) > stage))
					throw Refuse(NotExistItem);
				coins += Int(row["price"]);
				used.Add(item);
			}
			foreach (string item in Split(Str(q, "spcial_id")))
				if (Int(Obj(m_Work, "game_item")[item]?["sale"]) != SoldOut)
					throw Refuse(NotExistItem);

			JsonObject user = User;
			bool free = ParseTime(user["free_energy_time"]) > m_Now;
			int energy = free ? 0 : setting["require_energy"] == null ? 1 : Int(setting["require_energy"]);
			if (Int(user["energy"]) < energy)
				throw Refuse(NotEnoughEnergy);
			JsonObject adds = new JsonObject();
			Pay("Coin", coins, adds);
			Pay("Energy", energy, adds);
			m_Work["play"] = new JsonObject { ["mode"] = mode, ["area"] = id, ["stage"] = stage, ["item_id"] = Str(q, "item_id"), ["spcial_id"] = Str(q, "spcial_id"), ["time"] = Time(m_Now) };
			return new JsonObject { ["user"] = UserOut(adds), ["use_item"] = used };
		}

		// stage/normal/clear {area_id, stage, score, remaining, ..., add_energy}: ends the play started; the coins
		// earned are the score and the time bonus (remaining seconds x the area's time_bonus), the stars those of the
		// stage's thresholds reached; the best record and the area's stars are kept.
		JsonObject NormalStageClear(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			int stage = Int(q, "stage");
			JsonNode play = m_Work["play"];
			if (Str(play?["mode"]) != "normal" || Str(play["area"]) != id || Int(play["stage"]) != stage)
				throw Refuse(MismatchTryStage);
			JsonObject area = BoughtArea(id);
			m_Work["play"] = null;

			int total = Math.Max(0, Int(q, "score")) + Math.Max(0, Int(q, "remaining")) * Int(Table("area")?[id]?["time_bonus"]);
			int star = 0;
			if (StageTable(id, "normal")?[stage.ToString()]?["setting"]?["stars"] is JsonArray thresholds)
				star = thresholds.Count(t => Int(t) <= total);

			JsonObject record = Obj(Obj(area, "stages"), stage.ToString());
			record["score"] = Math.Max(Int(record["score"]), total);
			record["star"] = Math.Max(Int(record["star"]), star);
			area["star"] = Obj(area, "stages").Sum(s => Int(s.Value["star"]));

			JsonObject adds = new JsonObject();
			Give("Coin", total, adds);
			Give("Energy", Math.Max(0, Int(q, "add_energy")), adds);
			adds["event_gem"] = 0;
			adds["event_coin"] = 0;
			JsonObject best = new JsonObject { ["stage"] = stage, ["score"] = Int(record["score"]), ["star"] = Int(record["star"]) };
			return new JsonObject { ["user"] = UserOut(adds), ["best"] = new JsonArray { best }, ["stage"] = new JsonArray { best.DeepClone() } };
		}

		// item/upgrade {area_id, item_id, func_id}: the next level of the upgrade table, for its coins and gems.
		JsonObject ItemUpgrade(Dictionary<string, string> q)
		{
			return Upgrade(q, true);
		}

		JsonObject Upgrade(Dictionary<string, string> q, bool pay)
		{
			string id = Str(q, "area_id"), item = Str(q, "item_id");
			int func = Int(q, "func_id");
			JsonObject area = BoughtArea(id);
			string owner = Str(Table("item_index")?[item]?["area"]);
			if (owner.Length > 0 && owner != id)
				throw Refuse(NotExistItem);
			JsonObject levels = Obj(Obj(area, "items"), item);
			int level = levels[func.ToString()] != null ? Int(levels[func.ToString()]) : OpenStage(id, item) <= TryStage(id, area) ? 1 : 0;
			JsonNode next = Table("upgrade_table")?[item]?[func.ToString()]?[(level + 1).ToString()];
			if (level == 0 || next == null)
				throw Refuse(NotExistItem);

			JsonObject adds = new JsonObject();
			if (pay)
			{
				Pay("Gem", Int(next["cost2"]), adds);
				Pay("Coin", Int(next["cost1"]), adds);
			}
			levels[func.ToString()] = level + 1;
			JsonObject upgrade = new JsonObject { ["item_id"] = item, ["func_id"] = func, ["item_lv"] = level + 1 };
			return new JsonObject { ["user"] = UserOut(adds), ["area"] = id, ["item"] = new JsonArray { upgrade.DeepClone() }, ["upgrade"] = upgrade };
		}

		// The first normal stage whose opening lists hold the item (0: not listed, open from the start).
		int OpenStage(string area, string item)
		{
			if (StageTable(area, "normal") is JsonObject stages)
				foreach (KeyValuePair<string, JsonNode> stage in stages.OrderBy(s => Int(s.Key)))
					if (stage.Value?["open"] is JsonObject open && open.Any(list => list.Value is JsonArray ids && ids.Any(i => Str(i) == item)))
						return Int(stage.Key);
			return 0;
		}

		// The stage the area has reached: the one after the last with stars, at most the last one.
		int TryStage(string id, JsonObject area)
		{
			JsonObject stages = Obj(area, "stages");
			int stage = 1;
			while (Int(stages[stage.ToString()]?["star"]) > 0)
				stage++;
			int count = StageCount(id, "normal");
			return count > 0 ? Math.Min(stage, count) : stage;
		}

		JsonNode StageTable(string area, string mode) { return Table(area)?[mode]; }

		int StageCount(string area, string mode) { return (StageTable(area, mode) as JsonObject)?.Count ?? 0; }

		// The area's rows of the item shop table ({"0","1","2"}: item_id, buy_id, price, stage ...).
		IEnumerable<JsonNode> ShopItems(string area)
		{
			return Table("item_shop")?[area] is JsonObject rows ? rows.Select(r => r.Value).Where(r => r != null) : Enumerable.Empty<JsonNode>();
		}

		static IEnumerable<string> Split(string ids) { return ids.Split('|', StringSplitOptions.RemoveEmptyEntries); }

		//-----------------------------------------------
		// Others whose callers read little
		//-----------------------------------------------
		// stage/scorev2 {socialid: "a|b|..."}: the scores of the friends named who play here (the state's friends:
		// {social id: {area: [{stage, score, star}]}}).
		JsonObject FriendScore(Dictionary<string, string> q)
		{
			JsonObject friends = Obj(m_Work, "friends"), scores = new JsonObject();
			foreach (string id in Split(Str(q, "socialid")).Distinct())
				if (friends[id] != null)
					scores[id] = friends[id].DeepClone();
			return new JsonObject { ["scores"] = scores };
		}

		// shopv2/cancel {payload, code}: a store purchase given up; nothing was paid (the caller reads nothing).
		JsonObject ShopCancel(Dictionary<string, string> q)
		{
			return new JsonObject();
		}

		// user/reward_codev3 {reward_code}: a code of the state's reward_codes ({code: [{type, value}]}) pays once.
		JsonObject RewardCode(Dictionary<string, string> q)
		{
			JsonObject codes = Obj(m_Work, "reward_codes");
			string code = Str(q, "reward_code");
			if (!(codes[code] is JsonArray rewards))
				throw Refuse(GiftCodeInvalid);
			JsonObject adds = new JsonObject();
			foreach (JsonNode reward in rewards)
				Give(Str(reward?["type"]), Int(reward?["value"]), adds);
			codes.Remove(code);
			return new JsonObject { ["user"] = UserOut(adds) };
		}

		//-----------------------------------------------
		// The user
		//-----------------------------------------------
		JsonObject User { get { return Obj(m_Work, "user"); } }

		string Today { get { return m_Now.ToString("yyyy-MM-dd"); } }

		// The user object as replies carry it: its fields, its in-game items and the changes of this command (add_*).
		JsonObject UserOut(JsonObject adds)
		{
			JsonObject user = (JsonObject)User.DeepClone();
			user["game_item"] = Copy("game_item");
			if (adds != null)
				foreach (KeyValuePair<string, JsonNode> add in adds)
					user[add.Key] = add.Value?.DeepClone();
			return user;
		}

		JsonNode Copy(string key) { return Obj(m_Work, key).DeepClone(); }

		// The bought areas (stars 0 or more).
		IEnumerable<KeyValuePair<string, JsonObject>> Bought()
		{
			foreach (KeyValuePair<string, JsonNode> area in Obj(m_Work, "areas"))
				if (area.Value is JsonObject o && Int(o["star"]) >= 0)
					yield return new KeyValuePair<string, JsonObject>(area.Key, o);
		}

		JsonObject BoughtArea(string id)
		{
			if (!(Obj(m_Work, "areas")[id] is JsonObject area) || Int(area["star"]) < 0)
				throw Refuse(NotExistArea);
			return area;
		}

		// Money type (MoneyTypes name) -> the user field and its add_ field.
		static readonly Dictionary<string, string[]> s_Money = new Dictionary<string, string[]>
		{
			{ "Coin", new[] { "coin", "add_coin" } }, { "Gem", new[] { "gem", "add_gem" } }, { "Energy", new[] { "energy", "add_energy" } },
			{ "Tiara", new[] { "tiara", "add_tiara" } }, { "Ticket", new[] { "ticket", "add_ticket" } }, { "Heart", new[] { "heart_point", "add_heart_point" } },
		};

		void Give(string type, int value, JsonObject adds)
		{
			if (value == 0)
				return;
			if (type == "FreeEngrgy")	// minutes of free play
			{
				DateTime from = ParseTime(User["free_energy_time"]);
				User["free_energy_time"] = Time((from > m_Now ? from : m_Now).AddMinutes(value));
				adds["add_energy_free"] = Int(adds["add_energy_free"]) + value;
				return;
			}
			string[] fields;
			if (!s_Money.TryGetValue(type, out fields))
				return;
			User[fields[0]] = Int(User[fields[0]]) + value;
			adds[fields[1]] = Int(adds[fields[1]]) + value;
		}

		// Takes the money or refuses with NOT_ENOUGHT_<money>.
		void Pay(string type, int value, JsonObject adds)
		{
			if (value <= 0)
				return;
			string field = s_Money[type][0];
			if (Int(User[field]) < value)
				throw Refuse(type == "Coin" ? NotEnoughCoin : type == "Gem" ? NotEnoughGem : NotEnoughEnergy);
			bool wasFull = type == "Energy" && Int(User[field]) >= MaxEnergy;
			Give(type, -value, adds);
			if (wasFull && Int(User[field]) < MaxEnergy)
				User["energy_next_charge_time"] = Time(m_Now.AddSeconds(ChargeSeconds));
		}

		int MaxEnergy { get { return Table("setting")?["max_energy"] == null ? 5 : Int(Table("setting")["max_energy"]); } }
		int ChargeSeconds { get { return Math.Max(1, Table("setting")?["energy_charing_time"] == null ? 600 : Int(Table("setting")["energy_charing_time"])); } }

		// Below the maximum, one energy each charge time since energy_next_charge_time; at the maximum no timer runs.
		void ChargeEnergy()
		{
			JsonObject user = User;
			int energy = Int(user["energy"]);
			if (energy >= MaxEnergy)
			{
				user["energy_next_charge_time"] = "";
				return;
			}
			DateTime next = ParseTime(user["energy_next_charge_time"]);
			if (next == default(DateTime))
				next = m_Now.AddSeconds(ChargeSeconds);
			while (energy < MaxEnergy && next <= m_Now)
			{
				energy++;
				next = next.AddSeconds(ChargeSeconds);
			}
			user["energy"] = energy;
			user["energy_next_charge_time"] = energy >= MaxEnergy ? "" : Time(next);
		}
	}
}
