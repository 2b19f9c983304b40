/// <summary>
/// The Chinese restaurant (A_0006). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class ChineseShop : ThemeShop
{
	public void InitChineseShop()
	{
		InitShop();
	}
}
