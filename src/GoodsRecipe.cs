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

	/// <summary>
	/// The goods that the bowl makes with these stuffs in it: the one whose stuffs are just these,
	/// else GoodsItems.NONE.
	/// </summary>
	public GoodsItems GetGoods(List<StuffItems> stuffs)
	{
		foreach (GoodsStruct goods in m_Goods)
		{
			if (goods.Stuff.Count == stuffs.Count && goods.Stuff.TrueForAll(stuffs.Contains))
			{
				return goods.ID;
			}
		}
		return GoodsItems.NONE;
	}
}
