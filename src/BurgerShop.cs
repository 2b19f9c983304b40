/// <summary>
/// The burger shop (A_0012). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class BurgerShop : ThemeShop
{
	public void InitBurgerShop()
	{
		InitShop();
	}
}
