/// <summary>
/// The Korean restaurant (A_0010). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class KoreanShop : ThemeShop
{
	public void InitKoreanShop()
	{
		InitShop();
	}
}
