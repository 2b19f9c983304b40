/*
 * Builds one tutorial step from a SimpleJSON node or a BSON object and exposes its fields
 * read-only. A type code of 0 marks a step with character position, face and text; any other code
 * marks a step with focus and target names, which stay empty strings when the node lacks them.
 * ToString writes only the group that was filled back out as a JSON string.
 */
using System;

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

		// This tests the raw code 0, while ToString tests TutorialTypes.GAME; the two agree only
		// if GAME has the value 0.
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
			// Only a node whose type name is JSONData supplies a value; any other node type leaves
			// the name empty.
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
			// BSON keys are checked before they are read here; charpos, face and text in the other
			// branch are read without that check.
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
		// Only the fields set by the constructor for this type are written, so the other group is
		// left out.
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
