using SimpleJSON;

/// <summary>
/// Per-guest tally of one stage: customers served, customers who left unserved, and the coins
/// earned. GameManager sends it, one entry per guest plus the total under None.
/// </summary>
public class StageResultData
{
	private GuestItems m_ID;
	private int m_nService = 0;
	private int m_nNoService = 0;
	private int m_nCony = 0;

	public StageResultData(GuestItems id)
	{
		m_ID = id;
	}

	public void SetData(bool service, int cony)
	{
		if(service)
			m_nService++;
		else
			m_nNoService++;

		m_nCony += cony;
	}

	public JSONNode GetData()
	{
		JSONClass json = new JSONClass();
		json.Add("service", m_nService.ToString());
		json.Add("no_service", m_nNoService.ToString());
		json.Add("cony", m_nCony.ToString());
		return json;
	}
}
