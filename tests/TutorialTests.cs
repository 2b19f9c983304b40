// A new player's tutorials: the first stage's steps, then the stage menu's, which opens the kitchen for a free upgrade.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{

	public TutorialTests()
	{
		m_Host = new Host(m_Out);
		m_Host.Start();
		Play(ToTheWorld);
	}

	static readonly string[] ServeSteak = { "tap UI_B_3001", "drag UI_S_3001 B_3001", "drag B_3001 Customer_0", "tap Cash_0" };

	[Fact]
	public void TheFirstStagesStepsMoveOnByTheirTapsAndTheKitchensTutorialUpgradeIsFree()
	{
		// The first stage waits on its tutorial: the clock holds while each step shows in turn.
		string start = Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 200");
		Assert.Contains("label Ment: Welcome to your restaurant!", start);
		Assert.Contains("label Ment: First tap the plates", Play("tap Ment"));

		// An action step moves on only by the object it points at.
		string other = Play("tap Ment", "tap UI_S_3001");
		Assert.DoesNotContain("label Ment", other);
		Assert.Contains("label Ment: Now drag a steak", Play("tap UI_B_3001"));
		Assert.Contains("label Ment: Drag the dish", Play("tap Ment", "drag UI_S_3001 B_3001"));
		string served = Play("tap Ment", "drag B_3001 Customer_0");
		Assert.Contains("label Ment: Well done!", served);
		Assert.Contains("collider Cash_0", served);
		Assert.Contains("label PlayTime: 01:00", served);

		// Once it ends the stage goes on.
		string after = Play("tap Ment", "tap Cash_0", "frames 60");
		Assert.DoesNotContain("label Ment", after);
		Assert.DoesNotContain("label PlayTime: 01:00", after);
		Play(ServeSteak.Concat(ServeSteak).Append("frames 2000").Append("tap OKBtn").ToArray());

		// With stage 1 starred, the stage menu's tutorial leads to the kitchen, whose tutorial upgrade is free.
		string menu = Play("frames 100", "tap CloseBtn", "frames 60", "tap CloseBtn", "tap YesBtn", "frames 60");
		Assert.Contains("label Ment: Your kitchen can do more.", menu);
		string kitchen = Play("tap Ment", "tap KitchenBtn");
		Assert.Contains("popup UpgradePopup", kitchen);
		Assert.Contains("label Ment: A bigger grill", kitchen);
		int coins = ModelManager.Instance.GetUserData().Coin;
		string upgraded = Play("tap Ment", "tap UpgradeBtn_T_3001");
		Assert.Contains("item/upgrade_free -> 200 result 0", upgraded);
		Assert.Contains("label Ment: The grill is bigger now.", upgraded);
		Assert.Equal(coins, ModelManager.Instance.GetUserData().Coin);
		Assert.Equal(2, ModelManager.Instance.GetItemData().GetSlotLv("T_3001"));
		JsonNode server = JsonNode.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "server", "user.json")));
		Assert.Equal(2, (int)server["areas"]["A_0003"]["items"]["T_3001"]["1"]);
		Assert.DoesNotContain("button UpgradeBtn_T_3001", Play("tap Ment", "tap CloseBtn", "frames 60"));
	}
}
