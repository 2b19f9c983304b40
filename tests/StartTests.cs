// The start as a new player plays it, through the player's own host: logo, title, terms, guest sign-in, data download, game-server login.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{

	/// <summary>
	/// Each test builds its own Host over the shared m_Out writer, so one writer collects
	/// everything the player's host prints in that test.
	/// </summary>
	public StartTests() { m_Host = new Host(m_Out); }

	/// <summary>
	/// The four taps of a guest sign-in, in the order the title needs them: both boxes are ticked
	/// before guestLogin, and YesBtn answers the guest confirmation.
	/// GuestSignInNeedsBothTermsTicked shows that guestLogin alone is refused.
	/// </summary>
	static readonly string[] GuestSignIn = { "tap TermsCheck", "tap PrivacyCheck", "tap guestLogin", "tap YesBtn" };

	[Fact]
	public void TheLogoLeadsToTheTitleWhichAsksForTheTerms()
	{
		m_Host.Start();
		// Start on its own already shows the logo scene. The title only appears once frames pass.
		Assert.Contains("scene Logo", m_Out.ToString());
		string screen = Play("frames 90");
		Assert.Contains("scene: ObnenixTitle", screen);
		foreach (string button in new[] { "TermsCheck", "PrivacyCheck", "guestLogin", "obnenixLogin" })
			Assert.Contains("button " + button, screen);
		// Reaching the title also calls the Android activity's CheckPermission, which shows up in
		// AndroidActivity.Calls.
		Assert.Contains("CheckPermission", AndroidActivity.Calls);
	}

	[Fact]
	public void GuestSignInNeedsBothTermsTicked()
	{
		m_Host.Start();
		// Both boxes are still unticked here, so the tap gives a system popup instead of a login
		// request, and GameSetting's GuestLogin stays false.
		string screen = Play("tap guestLogin");
		Assert.Contains("popup SystemPopup", screen);
		Assert.DoesNotContain("game-server.example/login", screen);
		Assert.False(GameSetting.Instance.GuestLogin);
	}

	[Fact]
	public void AGuestGetsItsDataAndLogsInToTheGameServer()
	{
		m_Host.Start();
		string log = Play(GuestSignIn);
		// The game table is fetched from the static path before the login. Then the login, the
		// user request and the stage/area request each answer 200 with result 0.
		Assert.Contains("static/40100/game.txt -> 200", log);
		Assert.Contains("login -> 200", log);
		Assert.Contains("game-server.example/user/ -> 200 result 0", log);
		Assert.Contains("game-server.example/stage/area -> 200 result 0", log);
		Assert.True(GameSetting.Instance.GuestLogin);
		Assert.True(JsonParse.Instance.IsDone);
		// 1000 is the starting user's coin count held in the model. The world shows the same count
		// as "1,000".
		Assert.Equal(1000, ModelManager.Instance.GetUserData().Coin);
		Assert.Contains("label TouchLabel", log);
	}

	[Fact]
	public void TouchingTheScreenStartsTheIntroForANewPlayer()
	{
		m_Host.Start();
		Play(GuestSignIn);
		string screen = Play("tap TouchLabel");
		Assert.Contains("scene FirstIntro", screen);
		// Only the first character of the intro's first line is compared. It is read from the
		// parsed intro table, so the check follows whatever text that table holds.
		Assert.Contains("label Ment: " + JsonParse.Instance.GetIntroScene("scene1")[0].Text.Substring(0, 1), screen);
		Assert.Contains("button SkipBtn", screen);
	}

	[Fact]
	public void SkippingTheIntroShowsTheWorldWithTheServersMoney()
	{
		m_Host.Start();
		Play(GuestSignIn);
		string screen = Play("tap TouchLabel", "tap SkipBtn");
		Assert.Contains("scene FirstWorld", screen);
		Assert.Contains("button Coin: 1,000", screen);
		Assert.Contains("button Gem: 20", screen);
		Assert.Contains("button OptionBtn", screen);
		Assert.Contains("collider Shop_A_0003", screen);
	}

	[Fact]
	public void AStageOfTheFirstAreaStartsForItsEnergy()
	{
		m_Host.Start();
		Play(GuestSignIn);
		// Shop_A_0003 opens the first area's stage menu. After 100 frames, its stage 1 can be
		// tapped and gives the start popup.
		string ring = Play("tap TouchLabel", "tap SkipBtn", "tap Shop_A_0003", "frames 100", "tap Stage_1");
		Assert.Contains("scene CircleStage", ring);
		Assert.Contains("game-server.example/stage/ -> 200 result 0", ring);
		Assert.Contains("popup StartPopup", ring);
		string game = Play("tap StartBtn", "frames 100");
		Assert.Contains("stage/normal/start -> 200 result 0", game);
		Assert.Contains("scene Game", game);
		// After the start request the model holds an energy of 4.
		Assert.Equal(4, ModelManager.Instance.GetUserData().Energy);
	}

	[Fact]
	public void ADishServedBeforeTheTimeRunsOutIsPaidAndTheStageEndsWithItsResult()
	{
		m_Host.Start();
		Play(GuestSignIn);
		Play("tap TouchLabel", "tap SkipBtn", "tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 100");
		// The first stage runs its tutorial, and each "tap Ment" moves it on between the actions:
		// take the plates, drag the steak onto its plate, serve Customer_0. Once served, the
		// customer's collider is gone and Cash_0 is there instead.
		string served = Play("tap Ment", "tap Ment", "tap UI_B_3001", "tap Ment", "drag UI_S_3001 B_3001", "tap Ment", "drag B_3001 Customer_0", "tap Ment");
		Assert.Contains("collider Cash_0", served);
		Assert.DoesNotContain("collider Customer_0", served);
		// Tapping the cash and letting 2000 frames pass runs out the clock. The clear request
		// follows, and the result popup shows receipts of 30.
		string result = Play("tap Cash_0", "frames 2000");
		Assert.Contains("stage/normal/clear -> 200 result 0", result);
		Assert.Contains("popup ResultPopup", result);
		Assert.Contains("label ReceiptsScore: 30", result);
		string menu = Play("tap OKBtn");
		Assert.Contains("scene CircleStage", menu);
		// Back in the stage menu, the coins read 1,058 against the 1,000 held at the start.
		Assert.Contains("button Coin: 1,058", menu);
	}

	[Fact]
	public void ASecondStartFetchesOnlyTheTableWhoseHashNoLongerMatches()
	{
		m_Host.Start();
		Play(GuestSignIn);
		// Writing "AAAA" over the saved guest table changes its content while MySource_area.txt
		// stays as downloaded. The second start fetches only the changed file again.
		File.WriteAllText(Extern.GetBsonDataFilePath("MySource_guest.txt"), "AAAA");

		var again = new Host(m_Out);
		// The second Host, on the same data folder, plays the player starting again. Clearing
		// m_Out first keeps the first run's log out of these checks.
		m_Out.GetStringBuilder().Clear();
		again.Start();
		again.Command("frames 120");
		string log = m_Out.ToString();
		Assert.Contains("static/40100/game.txt -> 200", log);
		Assert.Contains("MySource_guest.txt -> 200", log);
		Assert.DoesNotContain("MySource_area.txt", log);
		// The terms were agreed on the first start, so the title no longer offers them, and no
		// stage/area request is made again.
		Assert.DoesNotContain("button TermsCheck", log);
		Assert.Contains("game-server.example/user/ -> 200 result 0", log);
		Assert.DoesNotContain("stage/area", log);
		string world = Play("tap TouchLabel");
		// A player who has already been through the intro goes straight from the touch label to
		// FirstWorld.
		Assert.DoesNotContain("FirstIntro", world);
		Assert.Contains("scene FirstWorld", world);
	}

	[Fact]
	public void ADataFileThatIsNoLongerBase64IsFetchedAgain()
	{
		m_Host.Start();
		Play(GuestSignIn);
		// "abc" is not a valid Base64 string. On the next start the setting file is fetched again,
		// and the start still reaches the touch label.
		File.WriteAllText(Extern.GetBsonDataFilePath("MySource_setting.txt"), "abc");
		m_Host = new Host(m_Out);
		m_Host.Start();
		string again = Play("frames 300");
		Assert.Contains("static/40100/MySource_setting.txt -> 200", again);
		Assert.Contains("label TouchLabel", again);
	}

	[Fact]
	public void ALostSessionIsTheGamesOwnInvalidSessionMessage()
	{
		m_Host.Start();
		Play(GuestSignIn);
		Servers.Hosts.Register();
		// The quest request is built by hand with the client's session key and pushed straight
		// onto the VirtualServer. The server answers it with 401, and the game shows its own
		// INVAILID_SESSION message.
		var request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.m_nCmd = Cmds.QUEST;
		VirtualServer.Instance.PushPacket(request);
		string screen = Play("frames 30");
		Assert.Contains("user/quest -> 401", screen);
		Assert.Contains("label MsgLabel: " + Extern.GetMsg("INVAILID_SESSION"), screen);
	}

	[Fact]
	public void WithoutTheCdnAndNoSavedTablesTheTitleAsksForTheInternet()
	{
		Servers.CdnServer cdn = Servers.Hosts.Cdn;
		// The CDN host is replaced by a handler that returns null for every path containing
		// /static/ and passes anything else to the original CDN server. With no tables saved from
		// an earlier start, JsonParse never finishes and no login is sent.
		WebHosts.Register(Servers.CdnServer.Host, request => request.Path.Contains("/static/") ? null : cdn.Handle(request));
		m_Host.Start();
		string screen = Play(GuestSignIn.Append("frames 300").ToArray());
		// The expected text comes from GetMsgFromLocal, not from GetMsg as in the session test.
		Assert.Contains("label MsgLabel: " + Extern.GetMsgFromLocal("REQUIRE_INTERNET"), screen);
		Assert.False(JsonParse.Instance.IsDone);
		Assert.DoesNotContain("game-server.example/login", screen);
	}
}
