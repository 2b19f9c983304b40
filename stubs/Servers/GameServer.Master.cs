// Stand-in for the game server's master mode: playing a master stage (stage/master/start, stage/master/clear) once every normal stage of the area has a star, and buying a new round of the day's master challenge (stage/challenge/reset).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// A master stage's gift box (its setting's event_type), given with its first star: the money and how much.
		static readonly Dictionary<string, (string type, int value, string field)> s_MasterGiftBoxes = new Dictionary<string, (string, int, string)>
		{
			{ "GB_0001", ("Gem", 1, "event_gem") }, { "GB_0002", ("Coin", 100, "event_coin") }, { "GB_0005", ("Tiara", 1, "event_tiara") },
		};

		//-----------------------------------------------
		// A master stage
		//-----------------------------------------------
		// stage/master/start {area_id, stage, item_id, spcial_id}: master mode is open once every normal stage of the
		// area has a star. Until each master stage has a star only the first without one is played; after that, each
		// master stage once in the day's challenge (until a reset). Takes the stage's energy and the items' coins.
		JsonObject MasterStageStart(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			int stage = Int(q, "stage");
			JsonObject area = BoughtArea(id);
			JsonNode setting = StageTable(id, "master")?[stage.ToString()]?["setting"];
			if (setting == null)
				throw Refuse(MismatchTryStage);
			if (!MasterOpen(id, area))
				throw Refuse(NotTryPreStage);
			if (MasterClear(id, area))
			{
				Challenge(area);
				if (Arr(Obj(area, "challenge"), "clear_stage").Any(s => Int(s) == stage))
					throw Refuse(MismatchTryStage);
			}
			else if (stage != MasterTryStage(id, area))
				throw Refuse(NotTryPreStage);

			return StartPlay(q, "master", id, stage, setting, false);
		}

		// stage/master/clear {area_id, stage, score, remaining, ..., add_energy}: ends the master play started. As a
		// normal stage: the coins are the score and the time bonus, the stars those of the stage's thresholds reached,
		// the best record kept. Besides: a tiara a star, the stage's gift box with its first star, and the stage
		// counts as played in today's challenge.
		JsonObject MasterStageClear(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			int stage = Int(q, "stage");
			JsonNode play = m_Work["play"];
			if (Str(play?["mode"]) != "master" || Str(play["area"]) != id || Int(play["stage"]) != stage)
				throw Refuse(MismatchTryStage);
			JsonObject area = BoughtArea(id);
			m_Work["play"] = null;

			JsonNode setting = StageTable(id, "master")?[stage.ToString()]?["setting"];
			int total = Math.Max(0, Int(q, "score")) + Math.Max(0, Int(q, "remaining")) * Int(Table("area")?[id]?["time_bonus"]);
			int star = setting?["stars"] is JsonArray thresholds ? thresholds.Count(t => Int(t) <= total) : 0;

			JsonObject record = Obj(Obj(area, "mstages"), stage.ToString());
			bool firstStar = star > 0 && Int(record["star"]) == 0;
			record["score"] = Math.Max(Int(record["score"]), total);
			record["star"] = Math.Max(Int(record["star"]), star);

			Challenge(area);
			JsonArray played = Arr(Obj(area, "challenge"), "clear_stage");
			if (!played.Any(s => Int(s) == stage))
				played.Add(stage);

			JsonObject adds = new JsonObject();
			Give("Coin", total, adds);
			Give("Energy", Math.Max(0, Int(q, "add_energy")), adds);
			Give("Tiara", star, adds);
			adds["event_gem"] = 0;
			adds["event_coin"] = 0;
			adds["event_tiara"] = 0;
			(string type, int value, string field) box;
			if (firstStar && s_MasterGiftBoxes.TryGetValue(Str(setting?["event_type"]), out box))
			{
				Give(box.type, box.value, adds);
				adds[box.field] = box.value;
			}
			adds["add_gem"] = Int(adds["add_gem"]);
			adds["add_coin"] = Int(adds["add_coin"]);
			adds["add_tiara"] = Int(adds["add_tiara"]);
			JsonObject best = new JsonObject { ["stage"] = stage, ["score"] = Int(record["score"]), ["star"] = Int(record["star"]) };
			return new JsonObject { ["user"] = UserOut(adds), ["best"] = new JsonArray { best }, ["stage"] = new JsonArray { best.DeepClone() } };
		}

		// stage/challenge/reset {area_id}: once master mode is cleared, opens again the master stages played in today's
		// challenge, for the gems of the area's reset_price at today's reset count (past the list, its last price).
		JsonObject StageChallengeReset(Dictionary<string, string> q)
		{
			string id = Str(q, "area_id");
			JsonObject area = BoughtArea(id);
			if (!MasterClear(id, area))
				throw Refuse(NotTryPreStage);
			Challenge(area);
			JsonObject challenge = Obj(area, "challenge");
			if (Arr(challenge, "clear_stage").Count == 0)
				throw Refuse(AlreadyBuy);

			int count = Int(challenge["reset_count"]);
			JsonArray prices = Table("area")?[id]?["reset_price"] as JsonArray;
			int price = prices == null || prices.Count == 0 ? 0 : Int(prices[Math.Min(count, prices.Count - 1)]);
			JsonObject adds = new JsonObject();
			Pay("Gem", price, adds);
			challenge["clear_stage"] = new JsonArray();
			challenge["reset_count"] = count + 1;
			return new JsonObject { ["user"] = UserOut(adds), ["area"] = id, ["today"] = Today, ["master_challenge"] = Challenge(area) };
		}

		// Every normal stage of the area has a star.
		bool MasterOpen(string id, JsonObject area)
		{
			int normals = StageCount(id, "normal");
			JsonObject stages = Obj(area, "stages");
			return normals > 0 && Enumerable.Range(1, normals).All(s => Int(stages[s.ToString()]?["star"]) > 0);
		}

		// Every master stage of the area has a star.
		bool MasterClear(string id, JsonObject area)
		{
			int masters = StageCount(id, "master");
			JsonObject mstages = Obj(area, "mstages");
			return masters > 0 && Enumerable.Range(1, masters).All(s => Int(mstages[s.ToString()]?["star"]) > 0);
		}

		// The first master stage without a star.
		int MasterTryStage(string id, JsonObject area)
		{
			JsonObject mstages = Obj(area, "mstages");
			int stage = 1;
			while (Int(mstages[stage.ToString()]?["star"]) > 0)
				stage++;
			return stage;
		}
	}
}
