// The jobs after the start, as the player plays them: the world's income and a new area, the stage menu's upgrades, level and recipes, pausing a stage.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldAndStageTests : GameTest
{

	public WorldAndStageTests()
	{
		m_Host = new Host(m_Out);
		m_Host.Start();
		// Every test here starts from the world, reached through a guest sign-in.
		Play(ToTheWorld);
	}

	[Fact]
	public void ARestaurantWithAStarPaysItsIncomeOnceADay()
	{
		Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 100");
		// Clears the first stage: the tutorial serves Customer_0, its cash is taken, two more
		// dishes are served, and 2000 frames run out the clock.
		Play(Tutorial("Customer_0").Append("tap Cash_0").Concat(ServeOne).Concat(ServeOne).Append("frames 2000").ToArray());
		Play("tap OKBtn", "tap ExitBtn", "tap CloseBtn");
		int coins = ModelManager.Instance.GetUserData().Coin;
		Assert.Contains("daily_income -> 200 result 0", Play("tap InComeIcon"));
		Assert.True(ModelManager.Instance.GetUserData().Coin > coins);
		string again = Play("tap Shop_A_0003", "frames 100", "tap ExitBtn", "tap InComeIcon");
		// A second tap on the same day gets ALREADY_BUY's code as its result, and the message
		// label shows that name.
		Assert.Contains("daily_income -> 200 result " + (int)Errors.ALREADY_BUY, again);
		Assert.Contains("label MsgLabel: ALREADY_BUY", again);
	}

	[Fact]
	public void ANewAreaIsBoughtWithCoinsAndOpensItsStageMenu()
	{
		string popup = Play("tap Shop_A_0004");
		Assert.Contains("popup OpenThemaPopup", popup);
		// OpenBtn_1 and YesBtn buy area A_0004 with coins. The stage menu then opens with 500
		// coins left.
		string bought = Play("tap OpenBtn_1", "tap YesBtn", "frames 300");
		Assert.Contains("stage/buy -> 200 result 0", bought);
		Assert.Contains("scene CircleStage", bought);
		Assert.Contains("button Coin: 500", bought);
		Assert.Contains("collider Shop_A_0004(Clone)", bought);
	}

	[Fact]
	public void AnUpgradeIsPaidAndKeptAndOneTooDearIsRefused()
	{
		Play("tap Shop_A_0003", "frames 100", "tap KitchenBtn", "frames 100");
		string upgraded = Play("tap UpgradeBtn_S_3001", "frames 100", "tap UpgradeBtn_T_3001", "frames 100");
		// Splitting on the response line and subtracting one counts how often it occurs. For
		// example, a log holding it twice splits into three parts, which gives 2 paid upgrades.
		Assert.Equal(2, upgraded.Split("item/upgrade -> 200 result 0").Length - 1);
		Assert.Contains("button Coin: 500", upgraded);
		string again = Play("tap CloseBtn", "frames 60", "tap KitchenBtn", "frames 100");
		Assert.Contains("button UpgradeBtn_S_3001: 500", again);
		// T_3001's next upgrade is refused in the client: no upgrade request goes out, and a
		// system popup shows instead.
		string refused = Play("tap UpgradeBtn_T_3001");
		Assert.DoesNotContain("item/upgrade", refused);
		Assert.Contains("popup SystemPopup", refused);
	}

	[Fact]
	public void TheStageMenuShowsTheRestaurantsLevelAndItsRecipes()
	{
		Play("tap Shop_A_0003", "frames 100");
		Assert.Contains("popup LevelUpPopup", Play("tap InfoBtn", "frames 100"));
		string recipes = Play("tap CloseBtn", "frames 60", "tap RecipeBtn", "frames 100");
		Assert.Contains("popup RecipesPopup", recipes);
		Assert.Contains("Steak", recipes);
	}

	[Fact]
	public void APausedStageHoldsItsClockAndItsExitGoesBackToTheStageMenu()
	{
		Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 200");
		string paused = Play("tap PauseBtn", "frames 300");
		Assert.Contains("popup PausePopup", paused);
		// Takes the PlayTime line shown while paused. The same line must still be there after 300
		// more frames, which shows the clock holding.
		string clock = paused.Split('\n').First(l => l.StartsWith("label PlayTime"));
		Assert.Contains(clock, Play("frames 300"));
		Assert.Contains("scene CircleStage", Play("tap ExitBtn", "frames 200"));
	}

	[Fact]
	public void TheAttendanceCardStampsTodayOnTheNextVisitToTheWorld()
	{
		string card = Play("tap Shop_A_0003", "frames 100", "tap ExitBtn", "frames 100");
		Assert.Contains("user/dailyv2 -> 200 result 0", card);
		Assert.Contains("popup DailyRewardPopup", card);
		Assert.Contains("button Coin: 1,100", card);
	}

	[Fact]
	public void TheLuckyBallsFreeSpinIsDrawnOnceADay()
	{
		// The lucky ball's paper takes four picked numbers before FreeBtn spins. The label then
		// lists them separated by spaces.
		string spun = Play("tap LuckBall(Clone)", "frames 60", "tap PaperBtn", "tap Number_5", "tap Number_6", "tap Number_16", "tap Number_20", "frames 30", "tap FreeBtn", "frames 200");
		Assert.Contains("user/power_ballv3 -> 200 result 0", spun);
		Assert.Contains("label NumberLabel: 5 6 16 20", spun);
		string again = Play("tap FreeBtn");
		// A second free spin that day sends no power_ballv3 request and gives a system popup.
		Assert.DoesNotContain("power_ballv3", again);
		Assert.Contains("popup SystemPopup", again);
	}

	[Fact]
	public void FeedingTheDogCostsCoinsAndTheCatsFoodIsTooDearForANewPlayer()
	{
		string fed = Play("tap Dog", "tap NormalBoneBtn", "frames 300");
		Assert.Contains("user/puppyv2 -> 200 result 0", fed);
		Assert.Contains("button Coin: 0", fed);
		string cat = Play("tap YesBtn", "tap ExitBtn", "frames 60", "tap Looloo_Prefab(Clone)", "tap FishBtn");
		Assert.Contains("popup LoolooPopup", cat);
		// The cat's food is refused before any request: no puppyv2 request goes out, and a system
		// popup shows.
		Assert.DoesNotContain("puppyv2", cat);
		Assert.Contains("popup SystemPopup", cat);
	}

	[Fact]
	public void AFailedStageGivesAGuestsQuestWhichPaysOnceDone()
	{
		Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn");
		// The tutorial's dish ends at Trash(Clone) rather than at a customer. The clock then runs
		// out and the stage fails, which triggers a guest's quest popup.
		string failed = Play(Tutorial("Trash(Clone)").Concat(new[] { "frames 2100", "tap OKBtn", "frames 200" }).ToArray());
		Assert.Contains("user/quest_trigger -> 200 result 0", failed);
		Assert.Contains("popup QuestPopup", failed);
		Play("tap OkBtn", "frames 60", "tap Stage_1", "tap StartBtn");
		Play(Tutorial("Trash(Clone)").Concat(new[] { "frames 2100", "tap OKBtn", "frames 200" }).ToArray());
		// After a second failed run, the quest's guest C_1006 in the world is tapped. The quest
		// reward is paid, and the coins read 1,400.
		string done = Play("tap ExitBtn", "frames 200", "tap CloseBtn", "frames 60", "tap C_1006_Prefab(Clone)", "frames 60", "tap OkBtn", "frames 100");
		Assert.Contains("user/quest_reward -> 200 result 0", done);
		Assert.Contains("button Coin: 1,400", done);
	}

	// The server's user as a test sets it up, then a new start of the player that reaches the world.
	Host Restart(System.Action<System.Text.Json.Nodes.JsonNode> change)
	{
		// Edits the server's user.json under persistentDataPath through `change` and writes it
		// back. It then starts a new Host on m_Out and drives that host into the world through
		// Command, returning it for the test's next steps.
		string state = Path.Combine(Application.persistentDataPath, "server", "user.json");
		var user = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(state));
		change(user);
		File.WriteAllText(state, user.ToJsonString());
		var again = new Host(m_Out);
		again.Start();
		foreach (string c in new[] { "tap TouchLabel", "frames 100", "tap CloseBtn" }) again.Command(c);
		return again;
	}

	static string Play(Host host, StringWriter output, params string[] commands)
	{
		// Clears the output, then sends each command followed by "screen" to the given host. For
		// example, Play(again, m_Out, "tap X") sends "tap X" and then "screen", and returns only
		// what those two printed.
		output.GetStringBuilder().Clear();
		foreach (string c in commands.Append("screen")) host.Command(c);
		return output.ToString();
	}

	[Fact]
	public void TheLimousineTakesAPlayerWithTheLastAreaToTheSecondWorld()
	{
		Assert.Contains("The limousine is not ready yet.", Play("tap Limousine(Clone)", "frames 100"));
		// With A_0012's star set to 0 on the server, the limousine leads through SecondIntro to
		// SecondWorld.
		Host again = Restart(user => user["areas"]["A_0012"]["star"] = 0);
		string trip = Play(again, m_Out, "tap Limousine(Clone)", "frames 100", "tap SkipBtn");
		Assert.Contains("scene SecondIntro", trip);
		Assert.Contains("scene: SecondWorld", trip);
	}

	[Fact]
	public void MasterModeOpensWithEveryNormalStageStarredAndPlaysAMasterStage()
	{
		Assert.Contains("popup MasterModeNotice", Play("tap Shop_A_0003", "frames 100", "tap ModeBtn", "frames 60"));
		Host again = Restart(user =>
		{
			var stages = new System.Text.Json.Nodes.JsonObject();
			// Gives stages 1 to 3 of A_0003 three stars each with a score of 700, and sets the
			// area's star count to 9, which is 3 stages × 3 stars.
			for (int i = 1; i <= 3; i++) stages[i.ToString()] = new System.Text.Json.Nodes.JsonObject { ["score"] = 700, ["star"] = 3 };
			user["areas"]["A_0003"]["stages"] = stages;
			user["areas"]["A_0003"]["star"] = 9;
		});
		string master = Play(again, m_Out, "tap Shop_A_0003", "frames 100", "tap ModeBtn", "frames 60", "tap Stage_1", "frames 30", "tap StartBtn", "frames 100");
		Assert.Contains("stage/master/start -> 200 result 0", master);
		Assert.Contains("scene Game", master);
		// 3000 frames run out the master stage's clock. Its clear request answers result 0, and
		// OKBtn leads back to the stage menu.
		string cleared = Play(again, m_Out, "frames 3000", "tap OKBtn", "frames 200");
		Assert.Contains("stage/master/clear -> 200 result 0", cleared);
		Assert.Contains("scene CircleStage", cleared);
	}

	[Fact]
	public void StreetLitterPaysOncePerCoolTime()
	{
		string cleaned = Play("tap WorldWaste");
		Assert.Contains("user/street_cleaning -> 200 result 0", cleaned);
		Assert.Contains("button Coin: 1,050", cleaned);
		string again = Play("tap Shop_A_0003", "frames 100", "tap ExitBtn", "frames 100", "tap CloseBtn", "tap WorldWaste");
		Assert.Contains("user/street_cleaning -> 200 result " + (int)Errors.ALREADY_BUY, again);
	}

	[Fact]
	public void ATouchedNeonSignGoesBackToItsIdleMotion()
	{
		// Takes the first NeonSign whose name starts with NeonSign_1. After a tap and 60 frames,
		// track 0 of its skeleton must be playing neon_1_wait.
		NeonSign sign = Object.FindObjectsOfType<NeonSign>().First(s => s.name.StartsWith("NeonSign_1"));
		var ani = sign.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		Play("tap " + sign.name, "frames 60");
		Assert.Equal("neon_1_wait", ani.state.GetCurrent(0).Animation.Name);
	}

	[Fact]
	public void AFlingPastTheMapsEdgeSpringsBack()
	{
		// The camera near the right edge, as a drag leaves it; the arrow's fling carries it past.
		ScrollCameraManager.Instance.SetDirectPos(2570, 2800);
		// From the position set directly at x 2570, the right arrow's fling goes past the edge.
		// After 60 frames, x must be 2600.
		Play("tap RightArrow", "frames 60");
		Assert.Equal(2600f, ScrollCameraManager.Instance.transform.position.x);
	}

	[Fact]
	public void ASecondMessageBoxReplacesTheFirstAndOneOkClosesIt()
	{
		GameExtern.OkBox("first");
		GameExtern.OkBox("second");
		// Two OK boxes are opened back to back. One YesBtn leaves neither a message label nor a
		// YesBtn, so the second box replaced the first.
		string closed = Play("tap YesBtn");
		Assert.DoesNotContain("label MsgLabel", closed);
		Assert.DoesNotContain("button YesBtn", closed);
	}

	[Fact]
	public void AMailsGiftIsClaimedOnce()
	{
		string box = Play("tap MailBtn");
		Assert.Contains("popup MailPopup", box);
		Assert.Contains("label HeadlineLabel: Welcome!", box);
		string claimed = Play("tap RecvBtn", "frames 60");
		Assert.Contains("social/post/recive -> 200 result 0", claimed);
		// The gem count goes from the 20 the start shows to 25.
		Assert.Contains("button Gem: 25", claimed);
		Assert.DoesNotContain("HeadlineLabel", Play("tap CloseBtn", "frames 60", "tap MailBtn"));
	}

	[Fact]
	public void TheOptionsSaveTheSoundSwitches()
	{
		Assert.Contains("popup OptionPopup", Play("tap OptionBtn"));
		Play("tap BgmBtn", "tap SoundEffectBtn");
		Assert.Equal(0, GameSetting.Instance.Music);
		Assert.Equal(0, GameSetting.Instance.Sound);
		// Both switches are off: GameSetting holds 0 for music and sound, and setting.dat stores
		// "music" as the string "0".
		Assert.Contains("\"music\":\"0\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "setting.dat")));
	}

	[Fact]
	public void ARealMoneyPurchaseComesBackUnpaidAndIsCancelled()
	{
		string shop = Play("tap Gem", "tap Goods_0", "tap YesBtn", "frames 60");
		Assert.Contains("shopv2/info -> 200 result 0", shop);
		// The purchase call reaches the Android activity. It comes back unpaid, so shopv2/cancel
		// follows and gems stay at 20.
		Assert.Contains("Purchase", AndroidActivity.Calls);
		Assert.Contains("shopv2/cancel -> 200 result 0", shop);
		Assert.Equal(20, ModelManager.Instance.GetUserData().Gem);
	}

	[Fact]
	public void GemsBuyFreePlayAndASpecialItemWhichIsThenSoldOut()
	{
		// A stage is started and left through pause before the energy shop is opened.
		Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 200", "tap PauseBtn", "frames 100", "tap ExitBtn", "frames 200");
		string energy = Play("tap Energy", "tap Goods_0", "tap YesBtn", "frames 60");
		Assert.Contains("shopv2/buy/energy -> 200 result 0", energy);
		Assert.Contains("button Gem: 15", energy);
		string special = Play("tap CloseBtn", "tap SpecialBtn", "tap BuyBtn_0", "tap YesBtn", "frames 60");
		Assert.Contains("shopv2/buy/item_160704 -> 200 result 0", special);
		Assert.Contains("button BuyBtn_0 (disabled)", special);
		// Gems go 20 → 15 after the energy and 15 → 5 after the special item, whose BuyBtn_0 is
		// then shown disabled.
		Assert.Contains("button Gem: 5", special);
	}

	[Fact]
	public void TheAlbumListsTheVisitors()
	{
		string album = Play("tap AlbumBtn", "tap VisitorTap");
		Assert.Contains("popup ScenarioPopup", album);
		Assert.Contains("cell_C_0001", album);
		Assert.Contains("label Name: Ben", album);
	}

	[Fact]
	public void ACostumeIsBoughtWithCoinsAndWorn()
	{
		Assert.Contains("popup BeautyShopPopup", Play("tap BeautySalon"));
		string bought = Play("tap BuyBtn", "tap YesBtn", "frames 60");
		Assert.Contains("shopv2/buy/custume -> 200 result 0", bought);
		// The costume takes coins from 1,000 to 500. Wearing it puts CUS_1001 in the DRESS part.
		Assert.Contains("button Coin: 500", bought);
		Assert.Contains("user/costume/equip -> 200 result 0", Play("tap WearBtn", "frames 60"));
		Assert.Equal("CUS_1001", ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID);
	}

	[Fact]
	public void AGuestIsAskedToLogInForFriends()
	{
		string friends = Play("tap FriendsBtn");
		Assert.Contains("popup SystemPopup", friends);
		Assert.Contains("label MsgLabel: " + Extern.GetMsg("LET_IS_LOGIN_OBNENIX"), friends);
	}

	[Fact]
	public void ARegisteredPlayerStartsARankingStageForATicket()
	{
		string lobby = Play("tap RankingBoard(Clone)", "frames 100");
		Assert.Contains("scene RankingLobby", lobby);
		Assert.Contains("popup RankingSelectProfilePopup(Clone)", lobby);
		// Registration in the ranking lobby needs a profile picked first, here slot 3 with btn_ok.
		Assert.Contains("ranking/regist -> 200 result 0", Play("tap btn_profile_Slot_3", "tap btn_ok", "frames 100"));
		string stage = Play("tap RankingStageSlot_0", "tap btn_start", "frames 200");
		Assert.Contains("ranking/stage/start -> 200 result 0", stage);
		Assert.Contains("scene Game", stage);
	}

	[Fact]
	public void ARankingStageEndsWithItsResultAndTicketsAreBoughtWithGems()
	{
		Play("tap RankingBoard(Clone)", "frames 100", "tap btn_profile_Slot_3", "tap btn_ok", "frames 100", "tap RankingStageSlot_0", "tap btn_start", "frames 200");
		// Flattens eight copies of ServeOne into one command list, then lets 2000 frames end the
		// ranking stage.
		string ended = Play(Enumerable.Repeat(ServeOne, 8).SelectMany(c => c).Append("frames 2000").ToArray());
		Assert.Contains("ranking/stage/end -> 200 result 0", ended);
		Assert.Contains("popup RankingResultPopup(Clone)", ended);
		Assert.Contains("scene RankingLobby", Play("tap btn_ok", "frames 200", "tap btn_exit", "frames 200"));
		Assert.Contains("popup RankingBuyTicketPopup(Clone)", Play("tap RankingTicketBtn"));
		string bought = Play("tap btnBuy", "tap YesBtn", "frames 60");
		Assert.Contains("shopv2/buy/product -> 200 result 0", bought);
		// The ticket takes gems from 20 to 17.
		Assert.Contains("button Gem: 17", bought);
	}

	[Fact]
	public void TheFirstStarOffersTheCheerUpSaleWhichComesBackUnpaid()
	{
		Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 100");
		Play(Tutorial("Customer_0").Append("tap Cash_0").Concat(ServeOne).Concat(ServeOne).Append("frames 2000").ToArray());
		// After the first star, closing the result and the popups that follow brings up the
		// cheer-up sale. Its BuyBtn comes back unpaid and is cancelled, which leaves gems at 20.
		string offer = Play("tap OKBtn", "frames 200", "tap CloseBtn", "frames 60");
		Assert.Contains("popup CheerUpShopPopup", offer);
		string unpaid = Play("tap BuyBtn", "frames 60");
		Assert.Contains("shopv2/info -> 200 result 0", unpaid);
		Assert.Contains("shopv2/cancel -> 200 result 0", unpaid);
		Assert.Equal(20, ModelManager.Instance.GetUserData().Gem);
	}
}
