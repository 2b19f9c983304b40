using System.Collections.Generic;

/// <summary>
/// The stuffs and bowls of the running stage with the levels they are used at (GameManager.m_Info).
/// FindNormalStage tells which normal stage's opened items the kitchen works with: the stage itself
/// in normal mode; in master and ranking mode every item is open, as JsonParse.IsEnableItem has it.
/// An item that this stage has not opened yet is at level 0 (its locked image); an opened one at its
/// price upgrade level (ItemModel).
/// </summary>
public class InfoManager
{
	private StageStruct							m_Stage = null;
	private Dictionary<StuffItems, StuffInfo>	m_StuffInfo = new Dictionary<StuffItems, StuffInfo>();
	private Dictionary<BowlItems, BowlInfo>		m_BowlInfo = new Dictionary<BowlItems, BowlInfo>();

	public InfoManager()
	{
	}

	/// <summary>
	/// Keeps the stage whose opened items count; infos asked before are made again.
	/// </summary>
	public void FindNormalStage(StageStruct stage)
	{
		m_Stage = stage;
		m_StuffInfo.Clear();
		m_BowlInfo.Clear();
	}

	public StuffInfo GetInfo(StuffItems item)
	{
		if (!m_StuffInfo.ContainsKey(item))
		{
			int lv = 0;
			if (IsOpen(item))
			{
				lv = ModelManager.Instance.GetItemData().GetPriceLv(item.ToString());
			}
			m_StuffInfo[item] = new StuffInfo(item, lv);
		}
		return m_StuffInfo[item];
	}

	public BowlInfo GetInfo(BowlItems item)
	{
		if (!m_BowlInfo.ContainsKey(item))
		{
			int lv = 0;
			if (IsOpen(item))
			{
				lv = ModelManager.Instance.GetItemData().GetPriceLv(item.ToString());
			}
			m_BowlInfo[item] = new BowlInfo(item, lv);
		}
		return m_BowlInfo[item];
	}

	private bool IsOpen(StuffItems item)
	{
		if (m_Stage == null || !GameExtern.Instance.IsNormalMode)
		{
			return true;
		}
		return m_Stage.OpenedStuff.Contains(item);
	}

	private bool IsOpen(BowlItems item)
	{
		if (m_Stage == null || !GameExtern.Instance.IsNormalMode)
		{
			return true;
		}
		return m_Stage.OpenedBowl.Contains(item);
	}
}
