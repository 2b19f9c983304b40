using Kernys.Bson;

/// <summary>
/// One costume on show in the costume shop (MySource_costume_display, per part, keyed by
/// position). Row: {"product"}: the costume id sold there.
/// </summary>
public class CostumeDisplayV2
{
	private string m_Product;

	public CostumeDisplayV2(BSONObject node)
	{
		m_Product = StaticRow.Str(node, "product");
	}

	public	string	Product	{
		get			{ return m_Product;	}
	}
}
