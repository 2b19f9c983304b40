/// <summary>
/// Three ad kinds with the default values 0, 1 and 2, in declared order.
/// </summary>
public enum ADS_KIND
{
	TV,
	NEON_SIGN,
	PROMOTION
}
