/// <summary>
/// Sale states sent as numbers; InGameItemShop maps any other value to None.
/// </summary>
public enum ItemShopSalesTypes
{
	NONE,
	SALE,
	SOLD_OUT
}
