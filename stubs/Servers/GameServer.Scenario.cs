// Stand-in for the game server's story album: the stories that an area's stars open (the scenario table's episode area, story star and prev_stroy), sent with each answer, and each story's reward (its row's {type, value}), posted once.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Servers
{
	public partial class GameServer
	{
		// The client's StoryStatus values kept here (the others are not sent).
		const int StoryOpen = 2, StoryNew = 3;
		const int StoryMailDays = 30;

		// Each answer carries the user's stories ({story: {status}}). A story turns NEW once its episode's area has the
		// story's stars and its prev_stroy is read.
		void OpenStories(JsonObject output)
		{
			JsonObject scenario = Obj(m_Work, "scenario");
			JsonNode table = Table("scenario");
			if (table?["story"] is JsonObject stories)
				foreach (KeyValuePair<string, JsonNode> story in stories)
				{
					string prev = Str(story.Value?["prev_stroy"]);
					string area = Str(table["episode"]?[Str(story.Value?["episode"])]?["area"]);
					if (scenario[story.Key] == null && (prev.Length == 0 || Int(scenario[prev]?["status"]) == StoryOpen)
						&& Int(Obj(m_Work, "areas")[area]?["star"]) >= Int(story.Value?["star"]))
						scenario[story.Key] = new JsonObject { ["status"] = StoryNew };
				}
			output["scenario"] = scenario.DeepClone();
		}

		// user/scenario/reward {story}: a NEW story is read, and its reward is posted to the mailbox (isPostSend 1).
		// A story read already is refused with ALREADY_BUY, one not open with NOT_EXIST_ITEM.
		JsonObject ScenarioReward(Dictionary<string, string> q)
		{
			string id = Str(q, "story");
			if (!(Obj(m_Work, "scenario")[id] is JsonObject story))
				throw Refuse(NotExistItem);
			if (Int(story["status"]) != StoryNew)
				throw Refuse(AlreadyBuy);
			story["status"] = StoryOpen;

			JsonNode reward = Table("scenario")?["story"]?[id]?["reward"];
			if (reward == null)
				return new JsonObject { ["isPostSend"] = 0 };
			Arr(m_Work, "posts").Add(new JsonObject
			{
				["post_id"] = "story_" + id,
				["title"] = Str(Table("scenario")["story"][id]["title"]),
				["content"] = "A gift for reading the story.",
				["expire_date"] = Time(m_Now.AddDays(StoryMailDays)),
				["order_id"] = "",
				["reward_list"] = new JsonArray { reward.DeepClone() },
			});
			return new JsonObject { ["isPostSend"] = 1 };
		}
	}
}
