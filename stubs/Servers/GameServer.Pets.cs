// Stand-in for the game server's world pets and lucky ball: feeding the dog Willy and the cat Looloo (user/puppyv2) and spinning the lucky ball (user/power_ballv3), with the heart gauge whose full 1000 opens a gem box.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		public const int NotEnoughTicket = 4, WatchTvLimit = 12, TryNext = 16;

		// The heart gauge: at 1000 points it empties and gives a box of gems.
		const int HeartBox = 1000, BoxGems = 5;

		// The lucky ball's numbers (the ticket's Number_1..Number_20), four chosen and four drawn; a free spin a day;
		// a miss gives hearts; a prize goes to the mailbox for 30 days.
		const int BallNumbers = 20, BallsDrawn = 4, FreeSpinHours = 24, MissHearts = 100, PrizeMailDays = 30;

		// The PUPPY types (DogPopup: 0 normal bone, 1 gold bone, 3 ad feed; LoolooPopup's PetPlayTypes: 2 fish, 4 ad
		// feed): the coins and the ad cool-down key of settings' compensation_ads.
		static readonly Dictionary<int, (int coins, string ads)> s_Feeds = new Dictionary<int, (int, string)>
		{
			{ 0, (1000, null) }, { 1, (5000, null) }, { 3, (0, "willy") }, { 2, (10000, null) }, { 4, (0, "looloo") },
		};

		// The outcomes of a feed, by percent out of 100 (the rest: hearts): gem, ticket, tiara, hearts.
		static readonly Dictionary<int, int[][]> s_FeedRewards = new Dictionary<int, int[][]>
		{
			// {percent, count} for Gem, Ticket, Tiara, then {_, hearts}
			{ 0, new[] { new[] { 10, 1 }, new[] { 15, 1 }, new[] { 5, 1 }, new[] { 0, 100 } } },
			{ 1, new[] { new[] { 30, 3 }, new[] { 25, 2 }, new[] { 10, 1 }, new[] { 0, 300 } } },
			{ 2, new[] { new[] { 35, 5 }, new[] { 25, 3 }, new[] { 10, 2 }, new[] { 0, 500 } } },
		};

		JsonObject Pets { get { return Obj(m_Work, "pets"); } }

		//-----------------------------------------------
		// Willy and Looloo
		//-----------------------------------------------
		// user/puppyv2 {type, ingame_evt_code}: the feed's coins (an ad feed is free once per cool-down), then one outcome,
		// drawn from the count of feeds so far: gems, tickets, a tiara or hearts; hearts reaching 1000 open a gem box.
		JsonObject Puppy(Dictionary<string, string> q)
		{
			int type = Int(q, "type");
			(int coins, string ads) feed;
			if (!s_Feeds.TryGetValue(type, out feed))
				throw Refuse(NotExistItem);

			JsonObject pets = Pets;
			JsonObject adds = new JsonObject();
			if (feed.ads != null)
			{
				JsonNode rule = Table("setting")?["compensation_ads"]?[feed.ads];
				string key = feed.ads + "_ads_time";
				if (ParseTime(pets[key]) > m_Now)
					throw Refuse(WatchTvLimit);
				pets[key] = Time(m_Now.AddMinutes(rule?["cool_mins"] == null ? 60 : Int(rule["cool_mins"])));
			}
			Pay("Coin", feed.coins, adds);

			bool cat = type == 2 || type == 4;
			string counter = cat ? "looloo_count" : "dog_count";
			int count = Int(pets[counter]) + 1;
			pets[counter] = count;

			int[][] odds = s_FeedRewards[type == 4 ? 2 : type == 3 ? 0 : type];
			int roll = Roll("puppy|" + type + "|" + count, 100);
			string[] kinds = { "Gem", "Ticket", "Tiara" };
			string won = "Heart";
			int value = odds[3][1];
			for (int i = 0, edge = 0; i < kinds.Length; i++)
			{
				edge += odds[i][0];
				if (roll < edge)
				{
					won = kinds[i];
					value = odds[i][1];
					break;
				}
			}
			if (won == "Heart")
				GiveHearts(value, adds);
			else
				Give(won, value, adds);

			return new JsonObject { ["user"] = UserOut(adds) };
		}

		// Hearts to the gauge; each full 1000 empties it and gives a box of gems (user.gem, and box_gem for the box's
		// animation; no add_gem, so the reward shown stays the hearts).
		void GiveHearts(int hearts, JsonObject adds)
		{
			Give("Heart", hearts, adds);
			JsonObject user = User;
			while (Int(user["heart_point"]) >= HeartBox)
			{
				user["heart_point"] = Int(user["heart_point"]) - HeartBox;
				user["gem"] = Int(user["gem"]) + BoxGems;
				adds["box_gem"] = Int(adds["box_gem"]) + BoxGems;
			}
		}

		//-----------------------------------------------
		// The lucky ball
		//-----------------------------------------------
		// user/power_ballv3 {kind: 0 free / 1 coins / 2 ticket, numbers: "[a,b,c,d]", ingame_evt_code}: pays the spin
		// (the free one once a day), draws four numbers from the count of spins so far, and counts the matches; a match
		// prize (power_ball table MATCH_n) is mailed, a miss gives hearts.
		JsonObject PowerBallSpin(Dictionary<string, string> q)
		{
			int kind = Int(q, "kind");
			List<int> chosen = Numbers(Str(q, "numbers"));
			if (chosen == null)
				throw Refuse(NotExistItem);

			JsonObject user = User;
			JsonObject adds = new JsonObject();
			JsonNode prices = Table("power_ball");
			switch (kind)
			{
				case 0:
					if (ParseTime(user["power_ball_spin_time"]) > m_Now)
						throw Refuse(TryNext);
					user["power_ball_spin_time"] = Time(m_Now.AddHours(FreeSpinHours));
					break;
				case 1:
					Pay("Coin", Int(prices?["SPIN_COIN"]?["value"]), adds);
					break;
				case 2:
					int tickets = Int(prices?["SPIN_TICKET"]?["value"]);
					if (Int(user["ticket"]) < tickets)
						throw Refuse(NotEnoughTicket);
					Give("Ticket", -tickets, adds);
					break;
				default:
					throw Refuse(NotExistItem);
			}

			JsonObject pets = Pets;
			int count = Int(pets["spin_count"]) + 1;
			pets["spin_count"] = count;

			// Four different numbers, drawn in turn from those left.
			List<int> left = Enumerable.Range(1, BallNumbers).ToList();
			JsonArray result = new JsonArray();
			int match = 0;
			for (int i = 0; i < BallsDrawn; i++)
			{
				int ball = left[Roll("luckyball|" + count + "|" + i, left.Count)];
				left.Remove(ball);
				result.Add(ball);
				if (chosen.Contains(ball))
					match++;
			}

			if (match == 0)
				GiveHearts(MissHearts, adds);
			else
			{
				JsonNode prize = prices?["MATCH_" + match];
				Arr(m_Work, "posts").Add(new JsonObject
				{
					["post_id"] = "luckyball_" + count,
					["title"] = "Lucky Ball",
					["content"] = match + " of 4",
					["expire_date"] = Time(m_Now.AddDays(PrizeMailDays)),
					["order_id"] = "",
					["reward_list"] = new JsonArray { new JsonObject { ["type"] = Str(prize?["type"]), ["value"] = Int(prize?["value"]) } },
				});
			}

			return new JsonObject
			{
				["user"] = UserOut(adds),
				["spin"] = new JsonObject { ["kind"] = kind, ["match"] = match, ["result"] = result },
			};
		}

		// The ticket's numbers: a JSON array of four different numbers of 1..BallNumbers, else null.
		static List<int> Numbers(string text)
		{
			JsonArray array;
			try { array = JsonNode.Parse(text) as JsonArray; }
			catch (JsonException) { return null; }
			if (array == null)
				return null;
			List<int> numbers = array.Select(n => Int(n)).ToList();
			if (numbers.Count != BallsDrawn || numbers.Distinct().Count() != BallsDrawn || numbers.Any(n => n < 1 || n > BallNumbers))
				return null;
			return numbers;
		}

		// A number of 0..range-1 from the text's SHA1: the same state and request draw the same again.
		static int Roll(string text, int range)
		{
			return (int)(Convert.ToUInt32(Sha1(text).Substring(0, 8), 16) % (uint)range);
		}
	}
}
