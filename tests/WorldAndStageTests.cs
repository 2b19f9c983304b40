// The jobs after the start, as the player plays them: the world's income and a new area, the stage menu's upgrades, level and recipes, pausing a stage.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldAndStageTests : GameTest
{
	readonly StringWriter m_Out = new StringWriter();
	readonly Host m_Host;

	public WorldAndStageTests()
	{
		m_Host = new Host(m_Out);
		m_Host.Start();
		Play("tap TermsCheck", "tap PrivacyCheck", "tap guestLogin", "tap YesBtn", "tap TouchLabel", "tap SkipBtn");
	}

	// Runs the commands, then "screen"; gives all that the player printed meanwhile.
	string Play(params string[] commands)
	{
		m_Out.GetStringBuilder().Clear();
		foreach (string c in commands.Append("screen")) m_Host.Command(c);
		return m_Out.ToString();
	}

	static readonly string[] ServeOne = { "tap UI_B_3001", "drag UI_S_3001 B_3001", "drag B_3001 Customer_0", "tap Cash_0" };

	[Fact]
	public void ARestaurantWithAStarPaysItsIncomeOnceADay()
	{
		Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 100");
		Play(ServeOne.Concat(ServeOne).Concat(ServeOne).Append("frames 2000").ToArray());
		Play("tap OKBtn", "tap ExitBtn", "tap CloseBtn");
		int coins = ModelManager.Instance.GetUserData().Coin;
		Assert.Contains("daily_income -> 200 result 0", Play("tap InComeIcon"));
		Assert.True(ModelManager.Instance.GetUserData().Coin > coins);
		string again = Play("tap Shop_A_0003", "frames 100", "tap ExitBtn", "tap InComeIcon");
		Assert.Contains("daily_income -> 200 result " + (int)Errors.ALREADY_BUY, again);
		Assert.Contains("label MsgLabel: ALREADY_BUY", again);
	}

	[Fact]
	public void ANewAreaIsBoughtWithCoinsAndOpensItsStageMenu()
	{
		string popup = Play("tap Shop_A_0004");
		Assert.Contains("popup OpenThemaPopup", popup);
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
		Assert.Equal(2, upgraded.Split("item/upgrade -> 200 result 0").Length - 1);
		Assert.Contains("button Coin: 500", upgraded);
		string again = Play("tap CloseBtn", "frames 60", "tap KitchenBtn", "frames 100");
		Assert.Contains("button UpgradeBtn_S_3001: 500", again);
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
		string clock = paused.Split('\n').First(l => l.StartsWith("label PlayTime"));
		Assert.Contains(clock, Play("frames 300"));
		Assert.Contains("scene CircleStage", Play("tap ExitBtn", "frames 200"));
	}
}
