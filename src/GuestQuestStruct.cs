using System.Collections.Generic;
using Kernys.Bson;

/// <summary>
/// One guest quest of MySource_quest "quest": how many times its task must be done and what it
/// pays. The quest text (description1) and the guest's thank-you line (description2) come from
/// the language table by the quest id. Row: {"id", "max_count", "reward_coin", "reward_gem",
/// "reward_ticket"}. Count is the player's progress, set by GuestQuestManager; Status follows it
/// until set otherwise.
/// </summary>
public class GuestQuestStruct
{
	private GuestQuestItems		m_ID;
	private string				m_Description;
	private string				m_Ment;
	private int					m_MaxCount;
	private int					m_RewardCoin;
	private int					m_RewardGem;
	private int					m_RewardTicket;
	private int					m_Count;
	private GuestQuestStatus	m_Status;

	public GuestQuestStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		string id		= StaticRow.Str(node, "id");
		m_ID			= StaticRow.Enum<GuestQuestItems>(id, default(GuestQuestItems));
		m_Description	= StaticRow.Text(text, id, "description1", string.Empty);
		m_Ment			= StaticRow.Text(text, id, "description2", string.Empty);
		m_MaxCount		= StaticRow.Int(node, "max_count");
		m_RewardCoin	= StaticRow.Int(node, "reward_coin");
		m_RewardGem		= StaticRow.Int(node, "reward_gem");
		m_RewardTicket	= StaticRow.Int(node, "reward_ticket");
		m_Count			= 0;
		m_Status		= GuestQuestStatus.NotEnought;
	}

	public	GuestQuestItems		ID				{
		get						{ return m_ID;				}
	}

	public	string				Description		{
		get						{ return m_Description;		}
	}

	public	string				Ment			{
		get						{ return m_Ment;			}
	}

	public	int					MaxCount		{
		get						{ return m_MaxCount;		}
	}

	public	int					RewardCoin		{
		get						{ return m_RewardCoin;		}
	}

	public	int					RewardGem		{
		get						{ return m_RewardGem;		}
	}

	public	int					RewardTicket	{
		get						{ return m_RewardTicket;	}
	}

	// Setting the count makes the quest Complete once it reaches MaxCount, NotEnought before.
	public	int					Count			{
		get						{ return m_Count;			}
		set
		{
			m_Count		= value;
			m_Status	= m_Count >= m_MaxCount ? GuestQuestStatus.Complete : GuestQuestStatus.NotEnought;
		}
	}

	public	GuestQuestStatus	Status			{
		get						{ return m_Status;			}
		set						{ m_Status = value;			}
	}
}
