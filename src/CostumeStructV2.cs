using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One costume of MySource_costume. Name and description come from the language table by its
/// id. Row: {"id", "parts" (a CostumeParts name), "function_id" (3, 4, 5: the stat it raises),
/// "value", "bonus_area": [area names], "bonus_value": [extra value in each of those areas] or
/// one number for all}. BonusArea always holds at least one entry (NONE when it has none).
/// </summary>
public class CostumeStructV2
{
	private string				m_ID;
	private string				m_Name;
	private string				m_Description1;
	private CostumeParts		m_Parts;
	private int					m_FunctionId;
	private int					m_Value;
	private List<AreaItems>		m_BonusArea		= new List<AreaItems>();
	private List<int>			m_BonusValue	= new List<int>();

	public CostumeStructV2(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ID			= StaticRow.Str(node, "id");
		m_Name			= StaticRow.Text(text, m_ID, "name", m_ID);
		m_Description1	= StaticRow.Text(text, m_ID, "description1", string.Empty);
		m_Parts			= StaticRow.Enum<CostumeParts>(node, "parts", default(CostumeParts));
		m_FunctionId	= StaticRow.Int(node, "function_id");
		m_Value			= StaticRow.Int(node, "value");

		List<int> values = StaticRow.Ints(node, "bonus_value");
		foreach (string area in StaticRow.Strings(node, "bonus_area"))
		{
			m_BonusArea.Add(StaticRow.Enum<AreaItems>(area, AreaItems.NONE));
			int idx = m_BonusValue.Count;
			m_BonusValue.Add(values.Count == 0 ? 0 : values[idx < values.Count ? idx : values.Count - 1]);
		}
		if (m_BonusArea.Count == 0)
		{
			m_BonusArea.Add(AreaItems.NONE);
			m_BonusValue.Add(0);
		}
	}

	public	string			ID				{
		get					{ return m_ID;				}
	}

	public	string			Name			{
		get					{ return m_Name;			}
	}

	public	string			Description1	{
		get					{ return m_Description1;	}
	}

	public	CostumeParts	Parts			{
		get					{ return m_Parts;			}
	}

	public	int				FunctionId		{
		get					{ return m_FunctionId;		}
	}

	public	int				Value			{
		get					{ return m_Value;			}
	}

	public	List<AreaItems>	BonusArea		{
		get					{ return m_BonusArea;		}
	}

	// The extra value the costume gives in the area, 0 outside its bonus areas.
	public int BonusValue(AreaItems area)
	{
		int idx = m_BonusArea.IndexOf(area);
		if (idx < 0)
			return 0;
		return m_BonusValue[idx];
	}
}
