// Stand-in for the operator's ranking event ("World Chef") settings, which the notice server hands to the client and the game server checks against: a season always running, computed from the date.
using System;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Servers
{
	public static class RankingSeason
	{
		// Seasons follow each other every BlockDays days; each runs from a day before its block to FinishDays after the
		// block's first day, so at any time the current one started at least a day ago and ends at least two days on.
		public const int BlockDays = 4, FinishDays = 6, RewardDays = 1;
		// The event's areas (the lobby turns three restaurants); the first is the playable theme.
		public static readonly string[] OpenAreas = { "A_0003", "A_0004", "A_0005" };
		public const int Stages = 5;

		public static DateTime BlockStart(DateTime now)
		{
			DateTime day = now.Date;
			int days = (int)(day - DateTime.UnixEpoch).TotalDays;
			return DateTime.UnixEpoch.AddDays(days - days % BlockDays);
		}

		public static string Code(DateTime now) { return "RANK_" + BlockStart(now).ToString("yyyyMMdd", CultureInfo.InvariantCulture); }
		public static DateTime Start(DateTime now) { return BlockStart(now).AddDays(-1); }
		public static DateTime Finish(DateTime now) { return BlockStart(now).AddDays(FinishDays); }
		public static DateTime RewardTime(DateTime now) { return Finish(now).AddDays(RewardDays); }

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

		// The notice's "RankingEvent" object, as RankingEvent.SetEventInfo reads it.
		public static JsonObject Event(DateTime now)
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
				["event_code"] = Code(now),
				["start_time"] = Time(Start(now)),
				["finish_time"] = Time(Finish(now)),
				["reward_time"] = Time(RewardTime(now)),
				["open_area"] = areas,
				["stage"] = stage,
				["area_clear_reward"] = clearReward,
				["rank_reward"] = new JsonArray(Tier(1, "Gem", 30), Tier(10, "Gem", 10)),
				["other_reward"] = Tier(0, "Coin", 300),
				["score_reward"] = scoreReward,
				["score_other_reward"] = scoreOther,
			};
		}

		static JsonObject Reward(string type, int value) { return new JsonObject { ["type"] = type, ["value"] = value }; }

		static JsonObject Tier(int rank, string type, int value) { return new JsonObject { ["rank"] = rank, ["reward"] = new JsonArray(Reward(type, value)) }; }

		public static string Time(DateTime time) { return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
	}
}
