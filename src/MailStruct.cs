using System;
using Kernys.Bson;

/// <summary>
/// One notice mail (MySource_notice_depoly), shown between its start and expiry dates. Row:
/// {"id", "creat_date", "start_date", "expire_date"}; dates as Unix seconds or as UTC text.
/// </summary>
public class MailStruct
{
	private string		m_ID;
	private DateTime	m_CreatDate;
	private DateTime	m_StartDate;
	private DateTime	m_ExpireDate;

	public MailStruct(BSONObject node)
	{
		m_ID			= StaticRow.Str(node, "id");
		m_StartDate		= StaticRow.Date(node, "start_date", DateTime.MinValue);
		m_CreatDate		= StaticRow.Date(node, "creat_date", m_StartDate);
		m_ExpireDate	= StaticRow.Date(node, "expire_date", DateTime.MaxValue);
	}

	public	string		ID			{
		get				{ return m_ID;			}
	}

	public	DateTime	CreatDate	{
		get				{ return m_CreatDate;	}
	}

	public	DateTime	StartDate	{
		get				{ return m_StartDate;	}
	}

	public	DateTime	ExpireDate	{
		get				{ return m_ExpireDate;	}
	}
}
