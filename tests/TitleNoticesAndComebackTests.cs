// The title's notices and terms, the exit confirmation and the comeback bonus, as the player plays them.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class TitleNoticesAndComebackTests : GameTest
{

	public TitleNoticesAndComebackTests() { m_Host = new Host(m_Out); }

	// A new start of the player with the same data folder.
	string Restart(params string[] commands)
	{
		// The output is cleared first so only this start is seen. The return joins what Start
		// printed with the commands' output, so a check can look at both.
		m_Out.GetStringBuilder().Clear();
		m_Host = new Host(m_Out);
		m_Host.Start();
		string started = m_Out.ToString();
		return started + Play(commands);
	}

	static JsonObject Notice(string id, string viewType, bool today)
	{
		// The title is the id itself, so TitleLabel shows the id. Link and image are empty
		// strings.
		return new JsonObject { ["id"] = id, ["view_type"] = viewType, ["today"] = today, ["title"] = id, ["message"] = "About " + id, ["link"] = "", ["image"] = "" };
	}

	[Fact]
	public void NoticesShowOneAfterAnotherAndThoseClosedForTodayOrForGoodAreSkippedAtTheNextStart()
	{
		string file = Servers.Hosts.Notice.NoticesFile;
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		// Three notices in this order: Today is closed with TodayBtn, Once (view_type ONCE) and
		// Always are each closed with CloseBtn. At the next start, only Always is shown again.
		File.WriteAllText(file, new JsonArray(Notice("Today", "ALWAYS", true), Notice("Once", "ONCE", false), Notice("Always", "ALWAYS", false)).ToJsonString());
		m_Host.Start();
		Assert.Contains("label TitleLabel: Today", Play("frames 60"));
		Assert.Contains("label TitleLabel: Once", Play("tap TodayBtn"));
		Assert.Contains("label TitleLabel: Always", Play("tap CloseBtn"));
		Assert.Contains("button guestLogin", Play("tap CloseBtn"));

		string again = Restart("frames 60");
		// Counts the lines that equal "popup GameNoticePopup" in the restarted output, and exactly
		// one must be there.
		Assert.Single(again.Split('\n'), line => line == "popup GameNoticePopup");
		Assert.Contains("label TitleLabel: Always", again);
		Assert.Contains("button guestLogin", Play("tap CloseBtn"));
	}

	[Fact]
	public void NoOnTheGuestConfirmationLeavesTheTermsToBeAskedAgain()
	{
		m_Host.Start();
		// NoBtn declines the guest confirmation after both boxes were ticked. After a restart,
		// CheckTerms is still false and no login was sent.
		Play("tap TermsCheck", "tap PrivacyCheck", "tap guestLogin", "tap NoBtn");
		string again = Restart("frames 60");
		Assert.Contains("button guestLogin", again);
		Assert.DoesNotContain("/login", again);
		Assert.False(GameSetting.Instance.CheckTerms);
		// Still a new player: the boxes are unticked, so a bare guestLogin is refused, and the start plays the first intro.
		string bare = Play("tap guestLogin");
		Assert.Contains("popup SystemPopup", bare);
		Assert.DoesNotContain("/login", bare);
		// YesBtn closes the system popup. The full sign-in then leads into the first intro.
		Assert.Contains("scene FirstIntro", Play("tap YesBtn", "tap TermsCheck", "tap PrivacyCheck", "tap guestLogin", "tap YesBtn", "tap TouchLabel"));
	}

	[Fact]
	public void TheBackKeyInTheWorldAsksToQuitNoClosesAndYesEndsThePlayer()
	{
		m_Host.Start();
		Play(ToTheWorld);
		// "back" is the back key. In the world it opens the exit popup, NoBtn closes it, and
		// YesBtn sets Application.QuitRequested.
		string asked = Play("back");
		Assert.Contains("popup ExitPopup", asked);
		Assert.Contains("label MsgLabel: Quit the game?", asked);
		Assert.DoesNotContain("Quit the game?", Play("tap NoBtn"));
		Play("back", "tap YesBtn");
		Assert.True(Application.QuitRequested);
	}

	// The server's user as it comes back after days away.
	void LastAttendance(int daysAgo)
	{
		string state = Servers.Hosts.Game.StateFile;
		JsonNode user = JsonNode.Parse(File.ReadAllText(state));
		// Moves the server user's daily date back by daysAgo from the server's Now, written as
		// yyyy-MM-dd. For example, 7 from the server's today gives the date a week before.
		user["daily"]["date"] = Servers.Hosts.Now().AddDays(-daysAgo).ToString("yyyy-MM-dd");
		File.WriteAllText(state, user.ToJsonString());
	}

	[Fact]
	public void APlayerBackAfterAWeekGetsTheComebackBonusAndOneBackNextDayDoesNot()
	{
		m_Host.Start();
		Play(ToTheWorld);
		LastAttendance(1);
		string nextDay = Restart("tap TouchLabel", "frames 100", "tap CloseBtn");
		Assert.Contains("user/dailyv2 -> 200 result 0", nextDay);
		Assert.DoesNotContain("ComeBackRewardPopup", nextDay);
		// The gem count is read after the next-day start, so the comeback's +10 is measured on its
		// own.
		int gems = ModelManager.Instance.GetUserData().Gem;

		LastAttendance(7);
		string back = Restart("tap TouchLabel", "frames 100", "tap CloseBtn");
		Assert.Contains("popup ComeBackRewardPopup", back);
		Assert.Contains("label MsgLabel: Welcome back! Here is a gift.", back);
		Assert.Equal(gems + 10, ModelManager.Instance.GetUserData().Gem);
		Assert.DoesNotContain("Welcome back!", Play("tap OkBtn"));
	}
}
