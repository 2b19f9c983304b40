/// <summary>
/// Holds one row of the upgrade table built from a BSON object: the id and function id are kept as
/// given, while level, value and both costs are kept as MemEnc.SetInt bytes that each property
/// reads back through MemEnc.GetInt on every call.
/// </summary>
public class UpgradeStruct
{
	private	string				m_ID;
	private UpgradeAttribute	function_id;
	private byte[]				m_Lv;
	private byte[]				m_Value;
	private byte[]				m_cost1;
	private byte[]				m_cost2;

	public UpgradeStruct(Kernys.Bson.BSONObject node)
	{
		m_ID			= node["id"].stringValue;
		// The cast is unchecked, so a function_id with no named member keeps its bare number.
		function_id		= (UpgradeAttribute)node["function_id"].int32Value;
		m_Lv			= MemEnc.SetInt(node["lv"].int32Value);
		m_Value			= MemEnc.SetInt(node["value"].int32Value);
		m_cost1			= MemEnc.SetInt(node["cost1"].int32Value);
		m_cost2			= MemEnc.SetInt(node["cost2"].int32Value);
    }

	public	string				ID			{
		get				{ return m_ID;			}
	}

	public	UpgradeAttribute	UpgradeAttr	{
		get				{ return function_id;	}
	}

	public	int					Lv			{
		get				{ return MemEnc.GetInt(m_Lv);	}
	}

	public	int					Value		{
		get				{ return MemEnc.GetInt(m_Value);}
	}

	/// <summary>
	/// Coin is cost1 and Gem is cost2.
	/// </summary>
	public	int					Coin		{
		get				{ return MemEnc.GetInt(m_cost1);}
	}

	public	int					Gem		{
		get				{ return MemEnc.GetInt(m_cost2);}
	}

	public override string ToString ()
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		jsonClass.Add("m_ID",			m_ID			.ToString());
		jsonClass.Add("function_id",	function_id		.ToString());
		jsonClass.Add("m_Lv",			m_Lv			.ToString());
		jsonClass.Add("m_Value",		m_Value			.ToString());
		jsonClass.Add("m_cost1",		m_cost1			.ToString());
		jsonClass.Add("m_cost2",		m_cost2			.ToString());

		return	jsonClass.ToString();
    }
}
