/// <summary>
/// The seafood restaurant (A_0014). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// GameManager.PlayGame shows its hint image when the stage has no star yet.
/// </summary>
public class SeaFoodShop : ThemeShop
{
	public void InitSeaFoodShop()
	{
		InitShop();
	}

	/// <summary>
	/// The hint image of a stage played for the first time (GameManager.PlayGame).
	/// </summary>
	public void ShowImageShot()
	{
		ShowImageHint();
	}
}
