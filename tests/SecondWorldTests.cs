// The second world's restaurants, reached by the limousine from a user who holds the first world's last area and those before the bakery (stubs/Servers/user_second_world.json): each area bought and a stage played on its own machines; the bakery's level-up through the server.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SecondWorldTests : GameTest
{

	public SecondWorldTests()
	{
		// SERVERUSER is set only while the Host is constructed and cleared before Start;
		// environment variables are process-wide, so leaving it set would reach later tests.
		Environment.SetEnvironmentVariable("SERVERUSER", Path.Combine(Resources.FindUp(Path.Combine("stubs", "Servers")), "user_second_world.json"));
		m_Host = new Host(m_Out);
		Environment.SetEnvironmentVariable("SERVERUSER", null);
		m_Host.Start();
		// After the new player's start, the limousine takes the world map to the second world.
		Play(ToTheWorld.Concat(new[] { "frames 100", "tap Limousine(Clone)", "frames 300" }).ToArray());
	}

	// Buys the area at its coin price from the world map; its stage menu opens.
	string Buy(string area)
	{
		return Play("tap Shop_" + area, "tap OpenBtn_1", "tap YesBtn", "frames 300");
	}

	// Back to the world from a stage menu; the first return shows the day's attendance card.
	void BackToWorld(bool first)
	{
		Play("tap ExitBtn", "frames 300");
		// Callers pass true only on the first return after a purchase; later returns find no card
		// to close.
		if (first) Play("tap CloseBtn", "frames 60");
	}

	[Fact]
	public void AnAreaSoldBeforeTheBakeryPlaysOnTheCommonKitchen()
	{
		// A_0015 is already held in the user file, so no purchase comes first; one plate gives a
		// receipts score of 30.
		Play("tap Shop_A_0015", "frames 100", "tap Stage_1", "tap StartBtn", "frames 200", "tap UI_B_15001", "drag UI_S_15002 B_15001", "drag B_15001 Customer_0");
		string result = Play("frames 2000");
		Assert.Contains("popup ResultPopup", result);
		Assert.Contains("label ReceiptsScore: 30", result);
	}

	[Fact]
	public void TheBakeryBakesACakePoursTeaAndLevelsUpThroughTheServer()
	{
		Assert.Contains("scene: SecondWorld", Play());
		Assert.Contains("stage/buy -> 200 result 0", Buy("A_0016"));
		Play("tap Stage_1", "tap StartBtn", "frames 200", "drag BakerySpriteUI M_16001", "frames 150");
		// The cake is ready after the 150-frame bake and is taken from M_16001.
		Assert.Contains("collider Cash_0", Play("drag M_16001 Customer_0"));
		Play("tap Cash_0", "drag BakerySpriteUI M_16001", "frames 150", "drag M_16001 Customer_1");
		// Customer_1 pays only after both the cake and the second item, B_16021, so Cash_1 appears
		// on the second drag.
		Assert.Contains("collider Cash_1", Play("drag B_16021 Customer_1"));
		string result = Play("frames 2000");
		Assert.Contains("popup ResultPopup", result);
		Assert.Contains("label ReceiptsScore: 75", result);
		string level = Play("tap OKBtn", "frames 300", "tap OkBtn", "frames 300");
		Assert.Contains("user/restaurant_levelup -> 200 result 0", level);
		Assert.Contains("Bakery is now grade 2!", level);
		string closed = Play("tap CloseBtn", "tap CloseBtn", "tap YesBtn", "tap Stage_1");
		// The grade message is shown once: reopening the stage goes straight to its start popup.
		Assert.DoesNotContain("Bakery is now grade", closed);
		Assert.Contains("popup StartPopup", closed);
	}

	[Fact]
	public void ACakeLeftInTheOvenBurnsUnlessTheOvenGuardIsUsed()
	{
		Buy("A_0016");
		// ItemBtn_0 is picked on the start popup before StartBtn; after the same 400 frames,
		// S_16003 shows only in the run without it.
		string guarded = Play("tap Stage_1", "tap ItemBtn_0", "tap StartBtn", "frames 200", "drag BakerySpriteUI M_16001", "frames 400");
		Assert.Contains("stage/normal/start -> 200 result 0", guarded);
		Assert.DoesNotContain("S_16003", guarded);
		Assert.Contains("collider Cash_0", Play("drag M_16001 Customer_0"));
		// Leaving through the pause menu, the next start takes no item, so the same wait now shows
		// S_16003.
		Play("tap PauseBtn", "tap ExitBtn", "frames 300");
		Assert.Contains("collider S_16003", Play("tap Stage_1", "tap StartBtn", "frames 200", "drag BakerySpriteUI M_16001", "frames 400"));
	}

	[Fact]
	public void ThePizzeriaBakesAPizzaInTheFirePotOnceALogBurnsAndServesADrinkAndFriedShrimp()
	{
		Buy("A_0016");
		BackToWorld(true);
		Assert.Contains("stage/buy -> 200 result 0", Buy("A_0017"));
		// The log goes into WoodFire and burns 60 frames before the pizza enters the fire pot; the
		// shrimp and the drink are started first and are ready by the end.
		string ready = Play("tap Stage_1", "tap StartBtn", "frames 200", "tap M_17012", "tap ShrimpFried", "tap UI_B_17001", "drag UI_S_17002 B_17001", "drag UI_S_17058 WoodFire", "frames 60", "drag B_17001 FirePotSlot_0", "frames 200");
		Assert.Contains("collider B_17003", ready);
		Assert.Contains("collider B_17002", ready);
		// Customer_1 takes B_17003, Customer_0 takes both the pizza and B_17002, and each leaves
		// cash.
		string served = Play("drag B_17003 Customer_1", "drag B_17001 Customer_0", "drag B_17002 Customer_0");
		Assert.Contains("collider Cash_1", served);
		Assert.Contains("collider Cash_0", served);
		string result = Play("frames 2000");
		Assert.Contains("popup ResultPopup", result);
		Assert.Contains("label ReceiptsScore: 65", result);
	}

	[Fact]
	public void TheFirePotTakesAPizzaOnlyWhileTheFireBurnsAndAnUnbakedPizzaIsNoDish()
	{
		Buy("A_0016");
		BackToWorld(true);
		Buy("A_0017");
		string unlit = Play("tap Stage_1", "tap StartBtn", "frames 200", "tap UI_B_17001", "drag UI_S_17002 B_17001", "drag B_17001 FirePotSlot_0", "frames 200", "drag B_17001 Customer_0");
		// Without a fire the unbaked pizza stays as B_17001 and the customer does not take it.
		Assert.Contains("collider B_17001", unlit);
		Assert.DoesNotContain("Cash_0", unlit);
		string baked = Play("drag UI_S_17058 WoodFire", "frames 60", "drag B_17001 FirePotSlot_0", "frames 200", "drag B_17001 Customer_0");
		Assert.DoesNotContain("collider B_17001", baked);
	}

	[Fact]
	public void ThePancakeHouseServesAPancakeFromTheMixerAndAnAffogato()
	{
		Buy("A_0016");
		BackToWorld(true);
		Buy("A_0017");
		BackToWorld(false);
		Assert.Contains("stage/buy -> 200 result 0", Buy("A_0018"));
		// The plate is filled at the mixer and served, then M_18021 is tapped and S_18022 is ready
		// after 200 frames.
		Play("tap Stage_1", "tap StartBtn", "frames 200", "tap UI_B_18001", "drag PanCakeMixer B_18001", "drag B_18001 Customer_0", "tap M_18021", "frames 200");
		Assert.Contains("collider Cash_0", Play("drag S_18022 Customer_0"));
		string result = Play("tap Cash_0", "frames 2000");
		Assert.Contains("popup ResultPopup", result);
		Assert.Contains("label ReceiptsScore: 50", result);
	}
}
