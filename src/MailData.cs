/// <summary>
/// A story message in the mailbox's message tab: a local mail (LocalMailID) sent by a guest
/// after a stage clear, with the sender's icon, its title and text, and whether it was read.
/// </summary>
public class MailData
{
	public LocalMailID ID;
	public string Title = string.Empty;
	public string Content = string.Empty;
	public string Icon = string.Empty;
	public bool IsChecked = false;

	public MailData(LocalMailID id, bool isChecked)
	{
		ID = id;
		IsChecked = isChecked;

		LocalMailStruct mail = JsonParse.Instance.GetLocalMail(id);
		if(mail != null)
		{
			Title = mail.Title;
			Content = mail.Content;
			Icon = mail.Icon;
		}
	}
}
