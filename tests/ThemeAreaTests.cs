// The first world's theme kitchens after the grill, each reached with a server user that already holds the areas before it: the sushi rail, the taco pans and their booster, the beer taps.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ThemeAreaTests : GameTest
{
	// A new player's start, with a server user whose areas before `area` have three stars each and `area` bought.
	void StartWith(int area)
	{
		m_Host = new Host(m_Out);
		var user = JsonNode.Parse(File.ReadAllText(Servers.Hosts.Game.StartingUser));
		// Writes area entries from A_0003 up to `area`, with the number padded to four digits. For
		// example, StartWith(8) gives A_0003 to A_0007 a star count of 3 and a stage 1 scored 200
		// with 3 stars, and gives A_0008 star 0 with no stages. Each entry starts with empty
		// mstages and items.
		for (int n = 3; n <= area; n++)
		{
			var stages = new JsonObject();
			if (n < area) stages["1"] = new JsonObject { ["score"] = 200, ["star"] = 3 };
			user["areas"]["A_" + n.ToString("0000")] = new JsonObject { ["star"] = n < area ? 3 : 0, ["stages"] = stages, ["mstages"] = new JsonObject(), ["items"] = new JsonObject() };
		}
		// The state file is written before Start, so the sign-in reads this user.
		Directory.CreateDirectory(Servers.Hosts.Game.StateFolder);
		File.WriteAllText(Servers.Hosts.Game.StateFile, user.ToJsonString());
		m_Host.Start();
		// After ToTheWorld, 100 frames pass and a popup in the world is closed before the test's
		// own steps.
		Play(ToTheWorld.Concat(new[] { "frames 100", "tap CloseBtn" }).ToArray());
	}

	[Fact]
	public void TheSushiBarServesFromItsRailInANormalAndARankingStage()
	{
		StartWith(4);
		Play("tap Shop_A_0004", "frames 100", "tap Stage_1", "tap StartBtn", "frames 300", "tap UI_B_4001");
		// The plate's position is taken as it is put down. After 30 frames its x must be larger,
		// which shows the rail moving it right.
		Vector3 put = GameObject.Find("B_4001").transform.position;
		Play("frames 30");
		Assert.True(GameObject.Find("B_4001").transform.position.x > put.x);
		string served = Play("drag UI_S_4001 B_4001", "drag B_4001 Customer_0", "frames 2000");
		Assert.Contains("stage/normal/clear -> 200 result 0", served);
		Assert.Contains("label ReceiptsScore: 30", served);

		// From the result, the test goes back through the world to the ranking lobby and registers
		// with profile slot 3. It then reopens the sushi shop, whose stage menu now has a ranking
		// stage slot.
		Play("tap OKBtn", "frames 200", "tap OkBtn", "tap ExitBtn", "frames 100", "tap RankingBoard(Clone)", "frames 100", "tap btn_profile_Slot_3", "tap btn_ok", "frames 100", "tap Shop_A_0004", "frames 100");
		Assert.Contains("popup RankingStartPopup(Clone)", Play("tap RankingStageSlot_0"));
		Assert.Contains("ranking/stage/start -> 200 result 0", Play("tap btn_start", "frames 200"));
	}

	/// <summary>
	/// A taco dragged onto pan 0 and left there for 400 frames before it is served to Customer_0
	/// and its cash tapped.
	/// </summary>
	static readonly string[] BurnATaco = { "tap StartBtn", "frames 150", "drag UI_S_8001 M_8001_0", "frames 400", "drag M_8001_0 Customer_0", "tap Cash_0" };

	[Fact]
	public void ATacoLeftOnThePanBurnsUnlessTheCoolPanBoosterIsOn()
	{
		StartWith(8);
		string burnt = Play(new[] { "tap Shop_A_0008", "frames 100", "tap Stage_1" }.Concat(BurnATaco).ToArray());
		// Without the booster, the coin label stays at 0 and pan 0 reports no collision
		// afterwards.
		Assert.Contains("label Coin: 0", burnt);
		Assert.False(TacoPanManager.Instance.m_TacoPanList.Single(p => p.m_SlotID == 0).IsCollision());
		Play("tap PauseBtn", "frames 100", "tap ExitBtn", "frames 200");
		// ItemBtn_0 picks the booster before the start. The same steps then pay 30, and IT_0022 is
		// in GameExtern's used item list.
		string kept = Play(new[] { "tap Stage_1", "tap ItemBtn_0" }.Concat(BurnATaco).ToArray());
		Assert.Contains("label Coin: 30", kept);
		Assert.Contains(InGameItems.IT_0022, GameExtern.Instance.m_UseItemList);
		Assert.Contains("stage/normal/clear -> 200 result 0", Play("frames 2000"));
	}

	[Fact]
	public void TheRamenShopsTapPoursABeerAgainOnceOneIsServed()
	{
		StartWith(9);
		Play("tap Shop_A_0009", "frames 100", "tap Stage_1", "tap StartBtn", "frames 400");
		// After 400 frames, B_9010 already holds a beer. Two beers are served from the same tap,
		// one each to Customer_0 and Customer_1, which gives receipts of 50.
		string served = Play("drag B_9010 Customer_0", "frames 200", "drag B_9010 Customer_1", "frames 2000");
		Assert.Contains("stage/normal/clear -> 200 result 0", served);
		Assert.Contains("label ReceiptsScore: 50", served);
	}
}
