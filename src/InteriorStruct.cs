/// <summary>
/// An interior at an upgrade level. Interiors have no level data of their own
/// (JsonParse.GetItemInfo(InteriorItems, lv) gives null); their upgrades are read from the
/// play-time, wait-time and bonus tables instead.
/// </summary>
public class InteriorStruct
{
}
