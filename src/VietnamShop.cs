/// <summary>
/// The Vietnamese restaurant (A_0015). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class VietnamShop : ThemeShop
{
	public void InitVietnamShop()
	{
		InitShop();
	}
}
