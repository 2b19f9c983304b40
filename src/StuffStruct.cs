/// <summary>
/// A stuff at a price upgrade level (JsonParse.GetItemInfo(StuffItems, lv)).
/// </summary>
public class StuffStruct
{
	private StuffItems		m_ID;
	private UpgradeStruct	m_Price;

	public StuffStruct(StuffItems id, UpgradeStruct price)
	{
		m_ID	= id;
		m_Price	= price;
	}
}
