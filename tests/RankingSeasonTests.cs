// The ranking event among other players: a king replaced, a medal mission step reached, a season's end and its rewards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Servers;
using UnityEngine;
using Xunit;

public class RankingSeasonTests : GameTest
{

	// A steak plate, with the side that the goods which Customer_0 waits for holds.
	static readonly Dictionary<GoodsItems, string> Sides = new Dictionary<GoodsItems, string>
	{
		{ GoodsItems.G_3001, "frames 1" }, { GoodsItems.G_3002, "drag UI_S_3002 B_3001" }, { GoodsItems.G_3014, "drag UI_S_3003 B_3001" },
	};

	public RankingSeasonTests()
	{
		m_Host = new Host(m_Out);
	}

	// The new player's start to the world, from a server state where the player is registered in the running season
	// as "Chef" with the record given and its tickets (the other players are the starting user's).
	void StartRegistered(JsonObject record)
	{
		JsonObject state = Hosts.Game.State;
		record["nickname"] = "Chef";
		record["photo"] = 3;
		state["ranking"] = new JsonObject { [RankingSeason.Code()] = record };
		state["user"]["ranking_ticket"] = 5;
		Directory.CreateDirectory(Hosts.Game.StateFolder);
		File.WriteAllText(Hosts.Game.StateFile, state.ToJsonString());
		m_Host.Start();
		Play(ToTheWorld);
	}

	// The guests who wait served the dish each waits for next (their money is taken at the end) until the stage ends (the
	// referee stops it once guests leave unserved); gives what the player printed meanwhile.
	string PlayStage()
	{
		string printed = "";
		for (int i = 0; i < 300 && !GameManager.Instance.m_bGameOver; i++)
		{
			Customer customer = UnityEngine.Object.FindObjectsOfType<Customer>().FirstOrDefault(c => c.IsWaiting);
			printed += customer == null ? Play("frames 10") : Play("tap UI_B_3001", "drag UI_S_3001 B_3001", Sides[customer.NextGoods], "drag B_3001 " + customer.name);
		}
		return printed + Play("frames 2000");
	}

	static JsonObject Stages(params int[] scores)
	{
		JsonObject stages = new JsonObject();
		for (int i = 0; i < scores.Length; i++)
			stages[(i + 1).ToString()] = scores[i];
		return new JsonObject { ["A_0003"] = new JsonObject { ["stage"] = stages } };
	}

	[Fact]
	public void ARunAboveTheKingsBestReplacesTheOldKing()
	{
		StartRegistered(new JsonObject { ["area"] = Stages(60, 60, 60, 60) });
		Play("tap RankingBoard(Clone)", "frames 100", "tap RankingStageSlot_4", "tap btn_start", "frames 200");
		Assert.Contains("ranking/stage/end -> 200 result 0", PlayStage());
		string king = Play("tap btn_ok", "frames 100");
		Assert.Contains("popup RankingChangeKingPopup(Clone)", king);
		Assert.Contains("label Label_info: " + Extern.GetMsg("RANKING_ETCPOPUP_MENT1"), king);
		Assert.Contains("label Label_Stage_Num: Mina", king);
		Assert.Contains("label Label_Stage_Num: Chef", king);
		Assert.Equal("Chef", RankingEvent.Instance.GetRankingWinnerHistory(AreaItems.A_0003).m_strNickName);
	}

	[Fact]
	public void ARunAboveTheKingsBestWithoutAMedalOnTheFifthStageLeavesTheKing()
	{
		StartRegistered(new JsonObject { ["area"] = Stages(80, 80, 80, 80) });
		Play("tap RankingBoard(Clone)", "frames 100", "tap RankingStageSlot_4", "tap btn_start", "frames 200");
		Assert.Contains("ranking/stage/end -> 200 result 0", Play("frames 2000"));
		string lobby = Play("tap btn_ok", "frames 100");
		Assert.Contains("scene RankingLobby", lobby);
		Assert.Contains("label Label_Stage_Num: Mina", lobby);
		Assert.Equal("Mina", RankingEvent.Instance.GetRankingWinnerHistory(AreaItems.A_0003).m_strNickName);
	}

	[Fact]
	public void AStageThatReachesAMedalMissionStepPaysItAndOpensTheMedalMission()
	{
		StartRegistered(new JsonObject());
		Play("tap RankingBoard(Clone)", "frames 100", "tap RankingStageSlot_0", "tap btn_start", "frames 200");
		PlayStage();
		string mission = Play("tap btn_ok", "frames 100");
		Assert.Contains("popup RankingMedalMissionPopup(Clone)", mission);
		Assert.Contains("label Label_NewStep: " + string.Format(Extern.GetMsg("RANKING_MEDAL_MISSION_MENT3"), 1), mission);
		Assert.Equal(1200, ModelManager.Instance.GetUserData().Coin);
		Assert.Contains("scene RankingLobby", Play("tap btn_exit", "frames 200"));
	}

	[Fact]
	public void AnEndedSeasonsRankAndScoreRewardsAreClaimedOnce()
	{
		DateTime end = RankingSeason.Finish().AddHours(1);
		Hosts.Game.Clock = Hosts.Notice.Clock = () => end;
		StartRegistered(new JsonObject { ["area"] = Stages(60, 60, 60, 60, 100), ["best"] = new JsonObject { ["A_0003"] = 340 }, ["medal"] = new JsonObject { ["A_0003_1"] = 5 } });
		Play("tap CloseBtn", "frames 60", "tap RankingBoard(Clone)", "frames 100", "tap RankAngRewardBtn", "frames 60");
		string rank = Play("tap btn_get_reward", "frames 200");
		Assert.Contains("ranking/reward -> 200 result 0", rank);
		Assert.Contains("button Gem: 30", rank);
		Play("tap UI Root/RankingTopInfoBasePopup(Clone)/Panel_Tab_Socre_0/btn_Tab", "frames 60");
		string score = Play("tap btn_get_reward", "frames 200");
		Assert.Contains("ranking/reward/score -> 200 result 0", score);
		Assert.Contains("button Gem: 40", score);

		string again = Play("tap btn_exit", "frames 60", "tap RankAngRewardBtn", "frames 60", "tap UI Root/RankingTopInfoBasePopup(Clone)/Panel_Tab_Socre_0/btn_Tab", "frames 60");
		Assert.DoesNotContain("button btn_get_reward", again);
		var request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.m_nCmd = Cmds.RANKING_GET_REWARD;
		VirtualServer.Instance.PushPacket(request);
		Assert.Contains("ranking/reward -> 200 result " + (int)Errors.RANKING_REWARD_COMPETED, Play("frames 60"));
		Assert.Equal(40, ModelManager.Instance.GetUserData().Gem);
	}
}
