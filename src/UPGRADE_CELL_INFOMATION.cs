/// <summary>
/// One cell of the upgrade popup: an item and one of its upgradable attributes at the player's
/// level. The costs and values come from the upgrade table rows of the current and the next level.
/// </summary>
public class UPGRADE_CELL_INFOMATION
{
	/// <summary>
	/// The attribute a cell upgrades, with its value at the current level and at the next one.
	/// </summary>
	public class ITEM_ATTRIBUTE
	{
		public UpgradeAttribute	Attr;
		public int				Now;
		public int				Next;
	}

	private string				m_ID;
	private string				m_Name;
	private int					m_Lv;
	private int					m_MaxLv;
	private UpgradeAttribute	m_UpgradeAttr;
	private int					m_OpenStage;
	private int					m_Coin;
	private int					m_Gem;

	public ITEM_ATTRIBUTE		m_ItemAttribute = new ITEM_ATTRIBUTE();

	/// <summary>
	/// A level of 0 means the item is not open yet. The open stage is looked up in the current
	/// area's stage table.
	/// </summary>
	public UPGRADE_CELL_INFOMATION(string ID, string Name, int Lv, int MaxLv, UpgradeAttribute Attr)
	{
		m_ID = ID;
		m_Name = Name;
		m_MaxLv = MaxLv;
		m_UpgradeAttr = Attr;
		m_ItemAttribute.Attr = Attr;

		AreaItems area = GameExtern.Instance.AreaItem;
		m_OpenStage = JsonParse.Instance.GetItemOpenStage(area, m_ID);

		SetLevel(Lv);
	}

	/// <summary>
	/// Row Lv of the table holds the value at that level and the coin and gem cost of buying it,
	/// so the price shown is the one of the next level. At the top level the price is zero and
	/// the next value equals the current one.
	/// </summary>
	public void SetLevel(int Lv)
	{
		m_Lv = Lv;

		UpgradeStruct now = GetUpgrade(m_Lv);
		UpgradeStruct next = null;
		if (m_Lv < m_MaxLv)
		{
			next = GetUpgrade(m_Lv + 1);
		}

		m_ItemAttribute.Now = (now != null) ? now.Value : 0;
		m_ItemAttribute.Next = (next != null) ? next.Value : m_ItemAttribute.Now;

		m_Coin = (next != null) ? next.Coin : 0;
		m_Gem = (next != null) ? next.Gem : 0;
	}

	private UpgradeStruct GetUpgrade(int Lv)
	{
		switch (m_UpgradeAttr)
		{
			case UpgradeAttribute.Slot:				return JsonParse.Instance.GetUpgradeSlot(m_ID, Lv);
			case UpgradeAttribute.OperationTime:	return JsonParse.Instance.GetUpgradeOperationTime(m_ID, Lv);
			case UpgradeAttribute.Price:			return JsonParse.Instance.GetUpgradePrice(m_ID, Lv);
			case UpgradeAttribute.PlayTime:			return JsonParse.Instance.GetUpgradePlaytime(m_ID, Lv);
			case UpgradeAttribute.WaitTime:			return JsonParse.Instance.GetUpgradeWaittime(m_ID, Lv);
			case UpgradeAttribute.Bonus:			return JsonParse.Instance.GetUpgradeBonus(m_ID, Lv);
		}
		return null;
	}

	/// <summary>
	/// Unique per cell: the same item can have several upgradable attributes, e.g. "M_8001_Slot"
	/// and "M_8001_OperationTime".
	/// </summary>
	public string KEY
	{
		get { return m_ID + "_" + m_UpgradeAttr.ToString(); }
	}

	public string ID
	{
		get { return m_ID; }
	}

	public string Name
	{
		get { return m_Name; }
	}

	public int Lv
	{
		get { return m_Lv; }
	}

	public int MaxLv
	{
		get { return m_MaxLv; }
	}

	public UpgradeAttribute UpgradeAttr
	{
		get { return m_UpgradeAttr; }
	}

	public int OpenStage
	{
		get { return m_OpenStage; }
	}

	public int Coin
	{
		get { return m_Coin; }
	}

	public int Gem
	{
		get { return m_Gem; }
	}

	/// <summary>
	/// Texture name of the item's icon in the area's asset bundle, e.g. "icon_M_8001".
	/// </summary>
	public string ImageIcon
	{
		get { return "icon_" + m_ID; }
	}
}
