// Signing in with the sign-in stand-in's account, its friends (gifts sent and received, an invite), and the options' logout and Facebook link, through the player's own host.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test signs in from the title itself; the host is rebuilt over the same data folder to
/// check what a later start remembers.
/// </summary>
public class FriendsAndSignInTests : GameTest
{

	public FriendsAndSignInTests()
	{
		// The host is started but nothing is played, so each test picks its own sign-in path.
		m_Host = new Host(m_Out);
		m_Host.Start();
	}

	// The player starts again with the same data folder.
	string Restart(params string[] commands)
	{
		// The writer is cleared before the new host starts, and m_Out.ToString() is read before
		// Play clears it again, so the start's own output is kept in the result.
		m_Out.GetStringBuilder().Clear();
		m_Host = new Host(m_Out);
		m_Host.Start();
		return m_Out.ToString() + Play(commands);
	}

	/// <summary>
	/// Stops on the title after the login request; SignedInToTheWorld continues from there, and
	/// tests join the two when they need the world.
	/// </summary>
	static readonly string[] ObnenixSignIn = { "tap TermsCheck", "tap PrivacyCheck", "tap obnenixLogin", "frames 100" };
	static readonly string[] SignedInToTheWorld = { "tap TouchLabel", "tap SkipBtn", "frames 100", "tap CloseBtn" };
	/// <summary>
	/// The guest path in one go, with YesBtn confirming the guest login.
	/// </summary>
	static readonly string[] GuestSignIn = { "tap TermsCheck", "tap PrivacyCheck", "tap guestLogin", "tap YesBtn", "tap TouchLabel", "tap SkipBtn", "frames 100", "tap CloseBtn" };

	[Fact]
	public void TheObnenixLoginOpensTheWorldAndASecondStartFindsTheSession()
	{
		string signedIn = Play(ObnenixSignIn);
		Assert.Contains("v1/api/talk/profile -> 200", signedIn);
		Assert.Contains("friend_filter=registered -> 200", signedIn);
		Assert.True(ObnenixSDKManager.Instance.Login);
		// The same platform ID keys the link that
		// AFacebookAccountHeldByAnotherUserClearsTheLocalData writes into the server state.
		Assert.Equal("9100001", GameSetting.Instance.PlatformID);
		Assert.Contains("scene FirstWorld", Play(SignedInToTheWorld));
		Assert.Equal("Mina", ObnenixSDKManager.Instance.GetObnenixMyInfo().UserName);

		// The session is found without a login tap: there is no login button, and the profile is
		// fetched again at start.
		string again = Restart("frames 100");
		Assert.DoesNotContain("button obnenixLogin", again);
		Assert.Contains("v1/api/talk/profile -> 200", again);
		Assert.Contains("label TouchLabel", again);
		Assert.True(ObnenixSDKManager.Instance.Login);
	}

	[Fact]
	public void TheFriendsWhoPlayRankOnAStage()
	{
		Play(ObnenixSignIn.Concat(SignedInToTheWorld).ToArray());
		string stage = Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "frames 60");
		Assert.Contains("popup StartPopup", stage);
		Assert.Contains("label name: Sora\nlabel score: 450", stage);
		Assert.Contains("label name: Jun\nlabel score: 320", stage);
		Assert.DoesNotContain("label name: Hana", stage);
	}

	[Fact]
	public void AGiftGoesToTwoFriendsOnceADay()
	{
		Play(ObnenixSignIn.Concat(SignedInToTheWorld).ToArray());
		string list = Play("tap FriendsBtn", "frames 60", "tap SendBtn", "frames 60");
		foreach (string friend in new[] { "Jun", "Sora", "Hana" })
			Assert.Contains("label Name: " + friend, list);
		string sent = Play("tap cell_9100002", "tap cell_9100003", "tap OkBtn", "frames 60");
		Assert.Contains("social/gift/sendv2 -> 200 result 0", sent);
		// Two ticks use two of the three sends.
		Assert.Contains("label SendLimitCount: 2/3", sent);

		// The friend given a gift today can no longer be ticked, today or after a restart.
		string again = Play("tap cell_9100002", "tap OkBtn");
		Assert.DoesNotContain("sendv2", again);
		Assert.Contains("button OkBtn (disabled)", again);
		// No sign-in taps are needed here, since the session survives the restart.
		string restarted = Restart("tap TouchLabel", "frames 100", "tap CloseBtn", "tap FriendsBtn", "frames 60", "tap SendBtn", "frames 60", "tap cell_9100002", "tap OkBtn");
		Assert.DoesNotContain("sendv2", restarted);
		Assert.Contains("label SendLimitCount: 2/3", restarted);
		// A friend not yet given a gift can still be sent one, using the third send.
		Assert.Contains("social/gift/sendv2 -> 200 result 0", Play("tap cell_9100004", "tap OkBtn", "frames 60"));
	}

	[Fact]
	public void TheGiftsReceivedAreTakenAsTickets()
	{
		// The gifts waiting come with the world's social packet of a returning player, and open the popup on them.
		Play(ObnenixSignIn.Concat(SignedInToTheWorld).ToArray());
		string list = Restart("tap TouchLabel", "frames 100", "tap CloseBtn", "tap FriendsBtn", "frames 60");
		Assert.Contains("label name: Jun", list);
		Assert.Contains("label name: Sora", list);
		// The ticket count is read before the take, so the gain is checked as a difference of
		// three.
		int tickets = ModelManager.Instance.GetUserData().Ticket;
		string taken = Play("tap OkBtn", "frames 60");
		Assert.Contains("social/gift/recive -> 200 result 0", taken);
		Assert.Equal(tickets + 3, ModelManager.Instance.GetUserData().Ticket);
		Assert.DoesNotContain("label name:", taken);
		Assert.Contains("button OkBtn (disabled)", taken);
	}

	[Fact]
	public void AnInviteGoesToAFriendWhoTakesMessagesOnly()
	{
		Play(ObnenixSignIn.Concat(SignedInToTheWorld).ToArray());
		string list = Play("tap FriendsBtn", "frames 60", "tap InviteBtn", "frames 60");
		Assert.Contains("friend_filter=invitable -> 200", list);
		Assert.Contains("button cell_u-9100005: Tomo", list);
		string invited = Play("tap cell_u-9100005", "tap YesBtn", "frames 60");
		Assert.Contains("v2/api/talk/message/send -> 200", invited);
		Assert.Contains("social/invitev2 -> 200 result 0", invited);
		Assert.Contains("button cell_u-9100005 (disabled): Tomo", invited);
		// Only one invite is counted; the tap on a second cell sends no message.
		Assert.Equal(1, ObnenixSDKManager.Instance.m_invitedUserCnt);
		Assert.DoesNotContain("message/send", Play("tap cell_u-9100006", "frames 60"));
	}

	[Fact]
	public void TheLogoutEndsTheSessionAndGoesBackToTheTitle()
	{
		Play(ObnenixSignIn.Concat(SignedInToTheWorld).ToArray());
		string loggedOut = Play("tap OptionBtn", "tap ObnenixLogoutBtn", "tap YesBtn", "frames 100");
		Assert.Contains("scene ObnenixTitle", loggedOut);
		Assert.False(ObnenixSDKManager.Instance.Login);
		// The title offers the login again, at once and at a later start, and it opens the account's world without the intro.
		Assert.Contains("button obnenixLogin", loggedOut);
		// A later start after the logout makes no profile request.
		string title = Restart("frames 100");
		Assert.DoesNotContain("v1/api/talk/profile", title);
		Assert.Contains("button obnenixLogin", title);
		string world = Play("tap obnenixLogin", "frames 100", "tap TouchLabel");
		Assert.True(ObnenixSDKManager.Instance.Login);
		Assert.Contains("scene FirstWorld", world);
		Assert.DoesNotContain("FirstIntro", world);
	}

	[Fact]
	public void TheUnlinkEndsTheSessionAndGoesBackToTheTitle()
	{
		Play(ObnenixSignIn.Concat(SignedInToTheWorld).ToArray());
		string left = Play("tap OptionBtn", "tap ObnenixLeaveBtn", "tap YesBtn", "frames 100");
		// The unlink is a server call; after it a restart no longer fetches the profile, as after
		// a logout.
		Assert.Contains("account/unlink -> 200", left);
		Assert.Contains("scene ObnenixTitle", left);
		Assert.DoesNotContain("v1/api/talk/profile", Restart("frames 100"));
	}

	[Fact]
	public void TheGoogleButtonSignsOutAndInAgain()
	{
		// A signed-in player's start signs in to Google Play too.
		Play(ObnenixSignIn.Concat(SignedInToTheWorld).ToArray());
		Assert.True(GooglePlayManager.Instance.IsLogin());
		Play("tap OptionBtn", "tap GoogleBtn");
		// GoogleBtn toggles the sign-in: the first tap signs out, the second signs in again.
		Assert.False(GooglePlayManager.Instance.IsLogin());
		Play("tap GoogleBtn");
		Assert.True(GooglePlayManager.Instance.IsLogin());
	}

	[Fact]
	public void AGuestsFacebookLinkMergesTheAccount()
	{
		Play(GuestSignIn);
		string linked = Play("tap OptionBtn", "tap FacebookBtn", "tap YesBtn", "frames 60");
		Assert.Contains("account/merge -> 200 result 0", linked);
		// The expected text is read through Extern.GetMsg, so the assertion follows the message
		// table rather than a fixed string.
		Assert.Contains("label MsgLabel: " + Extern.GetMsg("FB_ANOTHER_ACCOUNT"), linked);
		// The account now holds this user: the local data is kept.
		Assert.DoesNotContain("stage/area", Play("tap YesBtn", "frames 200"));
	}

	[Fact]
	public void AFacebookAccountHeldByAnotherUserClearsTheLocalData()
	{
		Play(GuestSignIn);
		// The server's saved state is edited on disk so that the key 9100001 is linked to another
		// user before the merge is asked for.
		JsonObject state = Servers.Hosts.Game.State;
		state["links"] = new JsonObject { ["9100001"] = "another-user" };
		File.WriteAllText(Servers.Hosts.Game.StateFile, state.ToJsonString());
		Assert.Contains("account/merge -> 200 result 0", Play("tap OptionBtn", "tap FacebookBtn", "tap YesBtn", "frames 60"));
		// The confirm is now followed by a stage/area request, which the merge into this user does
		// not send.
		Assert.Contains("stage/area -> 200 result 0", Play("tap YesBtn", "frames 200"));
	}
}
