// Stand-in for the operator's ranking event ("World Chef") settings, which the notice server hands to the client and the game server checks against: the season of the wall clock's day, which the servers' clock (Hosts.Now, moved by CLOCKDAYS) runs on to its end.
using System;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Servers
{
	public static class RankingSeason
	{
		// A season starts a day before the wall clock's day and is played until FinishDays after it; its rewards are
		// claimed until RewardDays after the finish. The servers' clock reaches them: CLOCKDAYS=FinishDays + 1 is in the
		// reward time, CLOCKDAYS=FinishDays + RewardDays + 1 after it.
		public const int FinishDays = 6, RewardDays = 2;
		// The event's areas (the lobby turns three restaurants); the first is the playable theme.
		public static readonly string[] OpenAreas = { "A_0003", "A_0004", "A_0005" };
		public const int Stages = 5;

		static DateTime Day { get { return DateTime.UtcNow.Date; } }

		public static string Code() { return "RANK_" + Day.ToString("yyyyMMdd", CultureInfo.InvariantCulture); }
		public static DateTime Start() { return Day.AddDays(-1); }
		public static DateTime Finish() { return Day.AddDays(FinishDays); }
		public static DateTime RewardTime() { return Finish().AddDays(RewardDays); }

		// The plainest rules: one miss accepted, five goal scores, the stage time of the theme's first stage.
		public static JsonObject StageRule(int stage)
		{
			int goal = 20 * stage;
			return new JsonObject
			{
				["accept_miss"] = 1,
				["goal_score"] = new JsonArray(goal, goal * 2, goal * 3, goal * 4, goal * 5),
				["play_time"] = 60,
				["referee_name"] = "Referee",
			};
		}

		// The notice's "RankingEvent" object, as RankingEvent.SetEventInfo reads it, with the medal missions that the game
		// server pays (a step is reached at its count of medals).
		public static JsonObject Event()
		{
			JsonObject stage = new JsonObject();
			for (int s = 1; s <= Stages; s++)
				stage[s.ToString()] = StageRule(s);
			JsonArray areas = new JsonArray();
			JsonObject clearReward = new JsonObject(), scoreReward = new JsonObject(), scoreOther = new JsonObject();
			foreach (string area in OpenAreas)
			{
				areas.Add(area);
				clearReward[area] = new JsonArray(Reward("Coin", 500));
				scoreReward[area] = new JsonArray(Tier(1, "Gem", 10), Tier(10, "Gem", 5));
				scoreOther[area] = Tier(0, "Coin", 100);
			}
			return new JsonObject
			{
				["event_code"] = Code(),
				["start_time"] = Time(Start()),
				["finish_time"] = Time(Finish()),
				["reward_time"] = Time(RewardTime()),
				["open_area"] = areas,
				["stage"] = stage,
				["area_clear_reward"] = clearReward,
				["rank_reward"] = new JsonArray(Tier(1, "Gem", 30), Tier(10, "Gem", 10)),
				["other_reward"] = Tier(0, "Coin", 300),
				["score_reward"] = scoreReward,
				["score_other_reward"] = scoreOther,
				["medal_mission"] = new JsonArray(Mission(1, 3, "Coin", 200), Mission(2, 10, "Gem", 3), Mission(3, 25, "Gem", 5)),
			};
		}

		static JsonObject Reward(string type, int value) { return new JsonObject { ["type"] = type, ["value"] = value }; }

		static JsonObject Mission(int step, int medal, string type, int value) { return new JsonObject { ["step"] = step, ["medal"] = medal, ["reward"] = new JsonArray(Reward(type, value)) }; }

		static JsonObject Tier(int rank, string type, int value) { return new JsonObject { ["rank"] = rank, ["reward"] = new JsonArray(Reward(type, value)) }; }

		public static string Time(DateTime time) { return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
	}
}
