// The album's tabs, as the player plays them: a guest's story read to its end and its reward, the photos that the stories open, every visitor's name and text.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AlbumTests : GameTest
{

	public AlbumTests()
	{
		m_Host = new Host(m_Out);
		m_Host.Start();
		Play(ToTheWorld);
	}

	// The server's user with the A_0003 stage records and the stories read given, then a new start that reaches the world.
	void Restart(JsonObject stages, params string[] read)
	{
		string file = Path.Combine(Application.persistentDataPath, "server", "user.json");
		JsonNode user = JsonNode.Parse(File.ReadAllText(file));
		user["areas"]["A_0003"]["stages"] = stages;
		user["areas"]["A_0003"]["star"] = stages.Sum(s => (int)s.Value["star"]);
		JsonObject scenario = new JsonObject();
		foreach (string story in read) scenario[story] = new JsonObject { ["status"] = (int)StoryStatus.OPEN };
		user["scenario"] = scenario;
		File.WriteAllText(file, user.ToJsonString());
		m_Host = new Host(m_Out);
		m_Host.Start();
		Play("tap TouchLabel", "frames 100", "tap CloseBtn");
	}

	static JsonObject Record(int star) { return new JsonObject { ["score"] = 300, ["star"] = star }; }

	// A story from its title card through its lines to its end.
	static readonly string[] ReadStory = { "frames 200", "tap btnTouch", "frames 150", "tap btn_next", "frames 30", "tap btn_next", "frames 200" };


	[Fact]
	public void AStoryPlaysItsLinesAndPaysItsRewardOnce()
	{
		Restart(new JsonObject { ["1"] = Record(1) });
		string album = Play("tap AlbumBtn", "frames 200");
		Assert.Contains("button cell_C_0001", album);
		Assert.Contains("button cell_C_0002", album);
		Assert.Contains("button episode_0: Ben's Lunch Break", album);
		Assert.Contains("button episode_story_ST_0001: A Hungry Builder", album);

		string card = Play("tap episode_story_ST_0001", "frames 200");
		Assert.Contains("label LabelStoryTitle: A Hungry Builder", card);
		string line = Play("tap btnTouch", "frames 150");
		Assert.Contains("label Label_name: Ben", line);
		Assert.Contains("label Label_text: Phew, what a morning on the site.\nOne steak, please!", line);
		Assert.Contains("label Label_text: ...Wow. This is the best steak in town.", Play("tap btn_next", "frames 30"));
		string end = Play("tap btn_next", "frames 100");
		Assert.Contains("user/scenario/reward -> 200 result 0", end);
		Assert.Contains("label Label: The story's reward is in your mailbox.", end);

		string replay = Play("frames 100", "tap episode_story_ST_0001", "frames 200", "tap btnTouch", "frames 150", "tap btn_next", "frames 30");
		Assert.Contains("label Label_text: ...Wow. This is the best steak in town.", replay);
		replay += Play("tap btn_next", "frames 200");
		Assert.DoesNotContain("user/scenario/reward", replay);
		Assert.True(ScenarioEventCutPlayer.GetClass() == null);

		// A client that still holds the story as new claims it again: refused, and the cut closes.
		ModelManager.Instance.GetScenarioData().Update("ST_0001", (int)StoryStatus.NEW);
		string again = Play(new[] { "tap episode_story_ST_0001" }.Concat(ReadStory).ToArray());
		Assert.Contains("user/scenario/reward -> 200 result " + (int)Errors.ALREADY_BUY, again);
		Assert.True(ScenarioEventCutPlayer.GetClass() == null);
		string mail = Play("tap CloseBtn", "frames 60", "tap MailBtn", "frames 60");
		Assert.Single(mail.Split('\n'), l => l == "label HeadlineLabel: A Hungry Builder");
	}

	[Fact]
	public void PhotosOpenByTheStoriesThatTheAreasStarsOpen()
	{
		Restart(new JsonObject { ["2"] = Record(3), ["3"] = Record(2) }, "ST_0001", "ST_0002");
		Play("tap AlbumBtn", "frames 200", "tap PhotoTap", "frames 60");
		Assert.Contains("label LabelTitle: The Whole Crew", Play("tap Photo_0", "frames 100"));
		Assert.DoesNotContain("LabelTitle", Play("tap btn_exit", "frames 60", "tap Photo_1", "frames 100"));

		// One more star opens the next story, which shows its photo once read.
		Play(new[] { "tap CloseBtn", "tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 100" }
			.Concat(Tutorial("Customer_0")).Append("tap Cash_0").Concat(ServeOne).Concat(ServeOne).ToArray());
		string cleared = Play("frames 2000", "tap OKBtn", "frames 60");
		Assert.Contains("stage/normal/clear -> 200 result 0", cleared);
		Assert.Contains("label Label: A new story of Ben is in the album!", cleared);

		string read = Play(new[] { "tap VisitorBtn", "frames 60", "tap EpisodeTap", "frames 200", "tap episode_story_ST_0003" }.Concat(ReadStory).ToArray());
		Assert.Contains("user/scenario/reward -> 200 result 0", read);
		Assert.Contains("label LabelTitle: A House to Celebrate", read);
		Play("tap btn_exit", "frames 60", "tap PhotoTap", "frames 60");
		Assert.Contains("label LabelTitle: A House to Celebrate", Play("tap Photo_1", "frames 100"));
	}

	[Fact]
	public void EveryVisitorHasANameAndAText()
	{
		Play("tap AlbumBtn", "tap VisitorTap", "frames 60");
		for (int i = 1; i <= 8; i++)
		{
			string visitor = Play("tap cell_C_000" + i);
			Assert.DoesNotContain("label Name: C_000", visitor);
			Assert.DoesNotContain("label Explain: \n", visitor);
			Assert.DoesNotContain("label VisitorMent: \n", visitor);
		}
		Assert.Contains("label Name: Ruth", Play());
	}

	[Fact]
	public void TwoVisitorsPickedAtOnceShowOneEpisodeList()
	{
		Play("tap AlbumBtn", "frames 200");
		// Two visitor cells tapped in the same frame, before the first one's episode list is built.
		foreach (string cell in new[] { "cell_C_0002", "cell_C_0001" })
			Engine.ActiveObjects().Last(g => g.name == cell).GetComponent<UIButton>().SendMessage("OnClick");
		string album = Play("frames 200");
		Assert.Single(Regex.Matches(album, "button episode_0\\b"));
		Assert.Single(Regex.Matches(album, "button episode_story_ST_0001\\b"));
	}
}
