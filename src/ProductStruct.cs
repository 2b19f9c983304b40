using Kernys.Bson;

/// <summary>
/// One product image of MySource_bowl_image: a filled bowl picture. Row: {"id", "bowl" (read by
/// JsonParse)}.
/// </summary>
public class ProductStruct
{
	private ProductItems	m_ID;
	private BowlItems		m_Bowl;

	public ProductStruct(BSONObject node)
	{
		m_ID	= StaticRow.Enum<ProductItems>(node, "id", ProductItems.NONE);
		m_Bowl	= StaticRow.Enum<BowlItems>(node, "bowl", BowlItems.None);
	}
}
