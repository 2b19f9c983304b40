/// <summary>
/// A costume the player holds from an event, for one body part.
/// </summary>
public class EventCostumeData
{
	public string CostumeID = string.Empty;
	public CostumeParts Parts;

	public EventCostumeData(string costumeID, CostumeParts parts)
	{
		CostumeID = costumeID;
		Parts = parts;
	}
}
