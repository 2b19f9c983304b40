using System.Collections.Generic;

/// <summary>
/// What a bowl can hold (JsonParse.GetRecipe): the goods made in it and its product images.
/// </summary>
public class GoodsRecipe
{
	private BowlInfo			m_Bowl;
	private List<GoodsStruct>	m_Goods;
	private List<ProductStruct>	m_Products;

	public GoodsRecipe(BowlInfo bowl, List<GoodsStruct> goods, List<ProductStruct> products)
	{
		m_Bowl		= bowl;
		m_Goods		= goods;
		m_Products	= products;
	}
}
