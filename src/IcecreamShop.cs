/// <summary>
/// The ice cream shop (A_0011). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class IcecreamShop : ThemeShop
{
	public void InitIcecreamShop()
	{
		InitShop();
	}
}
