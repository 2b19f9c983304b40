/// <summary>
/// Ids of local mails, parsed by name from tables and the saved mailbox.
/// </summary>
public enum LocalMailID
{
}
