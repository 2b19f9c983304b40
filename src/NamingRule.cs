using Kernys.Bson;

/// <summary>
/// How a machine names the image of what it makes (machine_table "image", one row per machine).
/// Row: {"format"}: a string.Format pattern where {0} is the stuff id, {1} the stuff level and
/// {2} the machine's operation level, e.g. "{0}_{1}". Without a format the name is "<id>_<lv>".
/// </summary>
public class NamingRule
{
	private string m_Format;

	public NamingRule(BSONObject node)
	{
		m_Format = StaticRow.Str(node, "format", "{0}_{1}");
	}

	public string GetImage(StuffItems id, int lv, int operation_lv)
	{
		return string.Format(m_Format, id, lv, operation_lv);
	}
}
