/*
 * Fills three king face slots with the winners of the first three open ranking areas, showing an
 * empty slot for any area without a winner. The whole group is hidden unless the ranking event is
 * in its PLAY state.
 */
using UnityEngine;

public class RankingKingFaceSlotCtrl : MonoBehaviour
{
	[HideInInspector] private RankingKingFaceSlot[] m_kingFaceSlots;

	// Use this for initialization
	void Awake()
	{

	}

	public void InitData()
	{
		// Child slots named RankingKingFaceSlot_0 to _2 are looked up once and reused on later
		// calls. RankingEvent.OpenAreaID must hold at least three entries.
		if(m_kingFaceSlots == null)
		{
			m_kingFaceSlots = new RankingKingFaceSlot[3];

			for (int i = 0; i < m_kingFaceSlots.Length; ++i)
			{
				string strName = "RankingKingFaceSlot_" + i;
				m_kingFaceSlots[i] = transform.Find(strName).gameObject.GetComponent<RankingKingFaceSlot>();
			}
		}

		// 설정하기.
		for (int i = 0; i < m_kingFaceSlots.Length; ++i)
		{
			AreaItems areaItem = RankingEvent.Instance.OpenAreaID[i];
			RankingWinnerHistory info = RankingEvent.Instance.GetRankingWinnerHistory(areaItem);

			if (info != null)
			{
				m_kingFaceSlots[i].SetFaceData(info.m_nProfileIndex, info.m_strNickName);
			}
			else
			{
				m_kingFaceSlots[i].SetFaceData(-1, string.Empty);
			}
		}

		if (RankingEvent.Instance.State != RankingRunningState.PLAY)
		{
			this.gameObject.SetActive(false);
		}
	}
}
