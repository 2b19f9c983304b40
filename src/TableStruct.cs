/// <summary>
/// A work table at a slot upgrade level (JsonParse.GetItemInfo(TableItems, lv)).
/// </summary>
public class TableStruct
{
	private TableItems		m_ID;
	private UpgradeStruct	m_Slot;

	public TableStruct(TableItems id, UpgradeStruct slot)
	{
		m_ID	= id;
		m_Slot	= slot;
	}
}
