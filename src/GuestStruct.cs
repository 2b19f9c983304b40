using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One guest (customer) of MySource_guest. Name and descriptions come from the language table by
/// the guest id; the language "ment" block adds the lines the guest says. Row: {"id",
/// "is_scenario"} (a scenario-only guest is left out of the visitor book). A guest missing from
/// the file is built from its id alone.
/// </summary>
public class GuestStruct
{
	private GuestItems		m_ID;
	private string			m_Name;
	private string			m_Description1;
	private string			m_Description2;
	private bool			m_IsScenario;
	private List<string>	m_Ment = new List<string>();

	public GuestStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		string id		= StaticRow.Str(node, "id");
		m_ID			= StaticRow.Enum<GuestItems>(id, GuestItems.None);
		m_IsScenario	= StaticRow.Bool(node, "is_scenario");
		SetText(id, text);
	}

	public GuestStruct(GuestItems id, Dictionary<string, Dictionary<string, string>> text)
	{
		m_ID			= id;
		m_IsScenario	= false;
		SetText(id.ToString(), text);
	}

	private void SetText(string id, Dictionary<string, Dictionary<string, string>> text)
	{
		m_Name			= StaticRow.Text(text, id, "name", id);
		m_Description1	= StaticRow.Text(text, id, "description1", string.Empty);
		m_Description2	= StaticRow.Text(text, id, "description2", string.Empty);
	}

	/// <summary>
	/// Adds the lines of one "ment" row: {"id", "ment": a line or an array of lines}.
	/// </summary>
	public void AppendMent(BSONObject node)
	{
		m_Ment.AddRange(StaticRow.Strings(node, "ment"));
	}

	public	GuestItems	ID				{
		get				{ return m_ID;				}
	}

	public	string		Name			{
		get				{ return m_Name;			}
	}

	public	string		Description1	{
		get				{ return m_Description1;	}
	}

	public	string		Description2	{
		get				{ return m_Description2;	}
	}

	public	bool		IsScenario		{
		get				{ return m_IsScenario;		}
	}
}
