/// <summary>
/// The coffee shop (A_0001). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class CoffeeShop : ThemeShop
{
	public void InitCoffeeShop()
	{
		InitShop();
	}
}
