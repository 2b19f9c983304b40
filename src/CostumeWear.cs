/// <summary>
/// The costume worn on one part of Norma's body: the part and the costume id (CUS_xxxx).
/// </summary>
public class CostumeWear
{
	public CostumeParts Parts;
	public string ID = string.Empty;

	public CostumeWear(CostumeParts parts, string id)
	{
		Parts = parts;
		ID = id ?? string.Empty;
	}
}
