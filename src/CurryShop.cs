/// <summary>
/// The curry shop (A_0007). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class CurryShop : ThemeShop
{
	public void InitCurryShop()
	{
		InitShop();
	}
}
