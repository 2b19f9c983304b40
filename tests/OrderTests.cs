// Serving in a stage: a customer takes only the goods of its order that it waits for next.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OrderTests : GameTest
{

	public OrderTests()
	{
		m_Host = new Host(m_Out);
		m_Host.Start();
		Play(ToTheWorld);
	}

	static GoodsItems Waits()
	{
		return GameObject.Find("Customer_0").GetComponent<Customer>().NextGoods;
	}

	static readonly string[] ServeSteak = { "tap UI_B_3001", "drag UI_S_3001 B_3001", "drag B_3001 Customer_0" };

	[Fact]
	public void TheRightDishIsPaidAndAWrongOneGoesBackUnpaid()
	{
		// Stage 1 orders steak: a plate of steak is taken and paid.
		Play("tap Shop_A_0003", "frames 100", "tap Stage_1", "tap StartBtn", "frames 200");
		Assert.Equal(GoodsItems.G_3001, Waits());
		string steak = Play("tap Ment", "tap Ment", "tap UI_B_3001", "tap Ment", "drag UI_S_3001 B_3001", "tap Ment", "drag B_3001 Customer_0", "tap Ment");
		Assert.Contains("collider Cash_0", steak);
		Assert.DoesNotContain("collider B_3001", steak);
		Play(ServeSteak.Append("tap Cash_0").Concat(ServeSteak).Append("tap Cash_0").Append("frames 2000").ToArray());
		Play("tap OKBtn", "frames 100", "tap CloseBtn", "frames 60", "tap CloseBtn", "tap YesBtn", "frames 60");
		Play("tap Ment", "tap KitchenBtn", "tap Ment", "tap UpgradeBtn_T_3001", "tap Ment", "tap CloseBtn", "frames 60");

		// Stage 2 orders steak and salad: the plate of steak alone goes back to the counter, unpaid.
		Play("tap Stage_2", "tap StartBtn", "frames 200");
		Assert.Equal(GoodsItems.G_3002, Waits());
		string wrong = Play(ServeSteak);
		Assert.Contains("collider B_3001", wrong);
		Assert.Contains("collider Customer_0", wrong);
		Assert.DoesNotContain("Cash_0", wrong);
		Assert.Equal(GoodsItems.G_3002, Waits());

		// With the salad added it is the dish ordered: taken and paid.
		string right = Play("drag UI_S_3002 B_3001", "drag B_3001 Customer_0", "tap Cash_0");
		Assert.DoesNotContain("collider B_3001", right);
		Assert.DoesNotContain("label Coin: 0\n", right);
	}
}
