/// <summary>
/// The Spanish restaurant (A_0013). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// </summary>
public class SpanishShop : ThemeShop
{
	public void InitSpanishShop()
	{
		InitShop();
	}
}
