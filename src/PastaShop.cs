/// <summary>
/// The pasta restaurant (A_0002). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class PastaShop : ThemeShop
{
	public void InitPastaShop()
	{
		InitShop();
	}
}
