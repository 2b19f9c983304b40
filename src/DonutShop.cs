/// <summary>
/// The donut shop (A_0005). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class DonutShop : ThemeShop
{
	public void InitDonutShop()
	{
		InitShop();
	}
}
