/// <summary>
/// The grill (A_0003). Its kitchen is the common one (ThemeShop): a source for each opened stuff, a
/// stand for each opened bowl, the trash and the customers.
/// ThemeManager.CheckImageShot shows its hint image once the tutorial is over.
/// </summary>
public class GrillShop : ThemeShop
{
	public void InitGrillShop()
	{
		InitShop();
	}

	/// <summary>
	/// The hint image of a stage played for the first time (after its tutorial).
	/// </summary>
	public void ShowImageShot()
	{
		ShowImageHint();
	}
}
