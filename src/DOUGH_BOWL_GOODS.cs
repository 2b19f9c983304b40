/// <summary>
/// Dough bowl goods values: NONE, or PIZZA.
/// </summary>
public enum DOUGH_BOWL_GOODS
{
	NONE,
	PIZZA
}
