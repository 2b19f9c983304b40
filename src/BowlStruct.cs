/// <summary>
/// A bowl at a price upgrade level (JsonParse.GetItemInfo(BowlItems, lv)). The ladle
/// (BowlItems.None) has no upgrades and gets the empty one.
/// </summary>
public class BowlStruct
{
	private BowlItems		m_ID;
	private UpgradeStruct	m_Price;

	public BowlStruct()
	{
		m_ID	= BowlItems.None;
		m_Price	= null;
	}

	public BowlStruct(BowlItems id, UpgradeStruct price)
	{
		m_ID	= id;
		m_Price	= price;
	}
}
