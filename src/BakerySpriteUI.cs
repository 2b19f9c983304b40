/*
 * Shows one ingredient button whose sprite is picked by item, price level and an "on"/"off" state;
 * clicking asks the bakery shop to create the item and turns the button "on". A callback on the
 * created object turns it back "off" when it reports "fail".
 */
using UnityEngine;

public class BakerySpriteUI : MonoBehaviour
{
	StuffItems curStuff;
	tk2dSprite m_Spr;

	public void InitBakerySpriteUI(StuffItems stuff)
	{
		curStuff = stuff;
		name = "BakerySpriteUI";
		m_Spr = gameObject.GetComponentInChildren<tk2dSprite>();
		ChangeImage("off");
		MyAssetBundle.ChangeShader(gameObject);
	}
    void ChangeImage(string str)
    {
		int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());
		// For price level 2 and state "on", the name is "UI_<item>_2_on".
		string tempStr = string.Format("UI_{0}_{1}_{2}", curStuff.ToString(), priceLv, str);
		m_Spr.SetSprite(tempStr);
	}
	public void ClickBakerySpriteUI()
	{
		GameObject obj = ThemeManager.Instance.m_BakeryShop.CreateStuffFromBakerySpriteUI(curStuff);
		MyCallBack mc = obj.AddComponent<MyCallBack>();
		mc.SetCallBack(ReturnBakerySpriteUI);

		ChangeImage("on");
	}

	void ReturnBakerySpriteUI(string str)
	{
		if (str.Equals("fail"))
		{
			ChangeImage("off");
		}
	}
}
