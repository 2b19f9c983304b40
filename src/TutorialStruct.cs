using System;

/// <summary>
/// One tutorial step, built from either a JSON or a BSON node. Type 0 fills charpos, face and text.
/// Any other type fills focus and target, and leaves the rest at their defaults.
/// </summary>
public class TutorialStruct
{
	private TutorialTypes	type;
	private TutorialCharPos	charpos;
	private NORMA_MOTION	face;
	private string			text;		// テキスト

	private string focus;				// 対象名(indicatorの名前)
	private string target;				// 対象座標オブジェクト名

	public TutorialStruct(SimpleJSON.JSONNode node)
    {
		type		= (TutorialTypes)  node["type"].AsInt;

		if(node["type"].AsInt==0)
		{
			charpos		= (TutorialCharPos)node["charpos"].AsInt;
			face		= (NORMA_MOTION)   node["face"].AsInt;
            text        = node["text"].Value;
        }
		else
		{
			focus  = string.Empty;
			target = string.Empty;
			// A missing key in SimpleJSON gives a lazy placeholder rather than a JSONData. So the
			// type-name check keeps focus and target empty when the key is absent.
			if(node["focus"].GetType().Name == "JSONData"){
				focus  = node["focus"].Value;
			}
			if(node["target"].GetType().Name == "JSONData"){
				target = node["target"].Value;
			}
		}
    }

	public TutorialStruct(Kernys.Bson.BSONObject node)
    {
		type		= (TutorialTypes)  node["type"].int32Value;

		if(node["type"].int32Value==0)
		{
			charpos		= (TutorialCharPos)node["charpos"].int32Value;
			face		= (NORMA_MOTION)   node["face"].int32Value;
			text		= node["text"].stringValue;
        }
		else
		{
			focus  = string.Empty;
			target = string.Empty;
			// BSON lookups on an absent key are guarded with ContainsKey, so focus and target stay
			// empty instead.
			if(node.ContainsKey("focus")){
				focus  = node["focus"].stringValue;
			}
			if(node.ContainsKey("target")){
				target = node["target"].stringValue;
			}
		}
    }

	public		TutorialTypes	Type	{
		get				{ return type;	}
	}

	public		TutorialCharPos	Charpos	{
		get				{ return charpos;	}
	}

	public		NORMA_MOTION	Face	{
		get
		{
			return face;
		}
	}

	public		string	Text	{
		get				{ return text;	}
	}

	public		string	Focus	{
		get				{ return focus;	}
	}

	public		string	Target	{
		get				{ return target;	}
	}

	public override string ToString ()
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		jsonClass.Add("Type",	Type	.ToString());
		// This assumes TutorialTypes.GAME is the value 0 that the constructors test for. Otherwise
		// the fields written here would not match the ones that were filled.
		if(Type==TutorialTypes.GAME)
		{
			jsonClass.Add("Charpos",Charpos	.ToString());
			jsonClass.Add("Face",	Face	.ToString());
			jsonClass.Add("Text",	Text	.ToString());
        }
		else
		{
			jsonClass.Add("Focus",	Focus	.ToString());
			jsonClass.Add("Target",	Target	.ToString());
        }

		return	jsonClass.ToString();
    }
}

/// <summary>
/// Upgrade row whose numeric fields are held as MemEnc byte arrays and decoded on every read. The
/// raw ints are never kept in a field.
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
		// These fields are byte arrays, so ToString yields the array type name, not the decoded
		// number.
		jsonClass.Add("m_Lv",			m_Lv			.ToString());
		jsonClass.Add("m_Value",		m_Value			.ToString());
		jsonClass.Add("m_cost1",		m_cost1			.ToString());
		jsonClass.Add("m_cost2",		m_cost2			.ToString());

		return	jsonClass.ToString();
    }
}
