/// <summary>
/// Three sale states, None, Sale and SoldOut, valued 0 to 2.
/// </summary>
public enum SaleState
{
	None,
	Sale,
	SoldOut
}
