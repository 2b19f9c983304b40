// The daily TV ads watched to the end, and real-money purchases that the store stand-in pays only at a test's own call: paid at once, paid later (pending), unpaid.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Servers;
using UnityEngine;
using Xunit;

public class AdsAndPurchaseTests : GameTest
{

	public AdsAndPurchaseTests()
	{
		m_Host = new Host(m_Out);
		m_Host.Start();
		Play(ToTheWorld);
	}

	static readonly string[] BuyTenGems = { "tap Gem", "tap Goods_0", "tap YesBtn", "frames 60" };
	// Out of the shop, to a stage menu and back; the world's arrival checks the store once the attendance card closes.
	static readonly string[] BackToTheWorld = { "tap CloseBtn", "tap Shop_A_0003", "frames 100", "tap ExitBtn", "frames 100", "tap CloseBtn", "frames 60" };

	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	static int InventoryChecks { get { return AndroidActivity.Calls.Count(c => c == "PurchaseInventory"); } }

	[Fact]
	public void EachTvAdGivesItsSlotsRewardUntilTheDaysAdsAreUsedUp()
	{
		UserData user = ModelManager.Instance.GetUserData();
		string first = Play("tap AdsBtn", "tap Btn_0", "frames 60");
		Assert.Contains("user/tv/ads -> 200 result 0", first);
		Assert.Equal((1, 6, 0), (user.GetTvCount, user.Energy, user.Tiara));
		Assert.Contains("user/tv/ads -> 200 result 0", Play("tap AdsBtn", "tap Btn_1", "frames 60"));
		Assert.Equal((2, 6, 1), (user.GetTvCount, user.Energy, user.Tiara));

		Play("tap AdsBtn", "tap Btn_2", "frames 60", "tap AdsBtn", "tap Btn_3", "frames 60", "tap AdsBtn", "tap Btn_4", "frames 60");
		string usedUp = Play("tap AdsBtn", "tap Btn_4", "frames 60");
		Assert.Equal(5, user.GetTvCount);
		Assert.DoesNotContain("tv/ads", usedUp);
		for (int i = 0; i < 5; i++)
			Assert.Contains("button Btn_" + i + " (disabled)", usedUp);
	}

	[Fact]
	public void APaidGemPurchaseGivesItsGemsOnce()
	{
		AndroidActivity.PayNext(false);
		string paid = Play(BuyTenGems);
		Assert.Contains("shopv2/info -> 200 result 0", paid);
		Assert.Contains("shopv2/buy/android -> 200 result 0", paid);
		Assert.DoesNotContain("shopv2/cancel", paid);
		Assert.Contains("button Gem: 30", paid);

		int checks = InventoryChecks;
		string again = Play(BackToTheWorld);
		Assert.Equal(checks + 1, InventoryChecks);
		Assert.DoesNotContain("shopv2/buy/android", again);
		Assert.Equal(30, ModelManager.Instance.GetUserData().Gem);

		// The same order sent again is refused, and gives nothing.
		var order = Hosts.Game.State["orders"].AsObject().Single(o => (string)o.Value["status"] == "paid");
		var request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString("", "signature");
		request.JsonInsertString(new JsonObject { ["orderId"] = "GPA.again", ["productId"] = (string)order.Value["product_id"], ["developerPayload"] = order.Key }.ToJsonString(), "purchase");
		request.m_nCmd = Cmds.SHOP_ANDROID;
		VirtualServer.Instance.PushPacket(request);
		Assert.Contains("shopv2/buy/android -> 200 result " + (int)Errors.ALREADY_BUY, Play("frames 60"));
		Assert.Equal(30, ModelManager.Instance.GetUserData().Gem);
	}

	[Fact]
	public void APendingPurchaseIsGivenAtTheNextWorldEntry()
	{
		AndroidActivity.PayNext(true);
		string pending = Play(BuyTenGems);
		Assert.Contains("shopv2/cancel -> 200 result 0", pending);
		Assert.Equal(20, ModelManager.Instance.GetUserData().Gem);

		int checks = InventoryChecks;
		string restored = Play(BackToTheWorld);
		Assert.Equal(1, Count(restored, "shopv2/buy/android -> 200 result 0"));
		Assert.Contains("button Gem: 30", restored);
		// The world asks again after the restored one, and the store has nothing more.
		Assert.Equal(checks + 2, InventoryChecks);
	}

	[Fact]
	public void AnUnpaidPurchaseGivesNothingThenOrAtTheNextWorldEntry()
	{
		string unpaid = Play(BuyTenGems);
		Assert.Contains("shopv2/cancel -> 200 result 0", unpaid);
		int checks = InventoryChecks;
		string again = Play(BackToTheWorld);
		Assert.Equal(checks + 1, InventoryChecks);
		Assert.DoesNotContain("shopv2/buy/android", unpaid + again);
		Assert.Equal(20, ModelManager.Instance.GetUserData().Gem);
	}
}
