using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The row of five stage slots under the ranking lobby's shops, for the area now selected. Cleared
/// stages show their score, the stage to play next is marked and opens the start popup when
/// tapped, and later stages are locked. Expects the children "RankingStageSlot_0" to
/// "RankingStageSlot_4", each a UIButton with the labels "Label_Stage_Num" and "Label_Score" and
/// the sprites "Sprite_Clear", "Sprite_Now" and "Sprite_Lock".
/// </summary>
public class RankingStageSlotCtrl : MonoBehaviour
{
	private const int MAX_STAGE = 5;

	private UIButton[] m_btnSlots = null;
	private UILabel[] m_labelStageNum = new UILabel[MAX_STAGE];
	private UILabel[] m_labelScore = new UILabel[MAX_STAGE];
	private UISprite[] m_sprClear = new UISprite[MAX_STAGE];
	private UISprite[] m_sprNow = new UISprite[MAX_STAGE];
	private UISprite[] m_sprLock = new UISprite[MAX_STAGE];

	/// <summary>
	/// The stage the player plays next in the selected area, 1 to 5.
	/// </summary>
	private int m_nNowStage = 1;

	public void InitData()
	{
		if (m_btnSlots == null)
		{
			m_btnSlots = new UIButton[MAX_STAGE];

			for (int i = 0; i < MAX_STAGE; ++i)
			{
				Transform slot = transform.Find("RankingStageSlot_" + i);
				m_btnSlots[i] = slot.gameObject.GetComponent<UIButton>();

				m_labelStageNum[i] = FindLabel(slot, "Label_Stage_Num");
				m_labelScore[i] = FindLabel(slot, "Label_Score");
				m_sprClear[i] = FindSprite(slot, "Sprite_Clear");
				m_sprNow[i] = FindSprite(slot, "Sprite_Now");
				m_sprLock[i] = FindSprite(slot, "Sprite_Lock");

				// The slot itself is passed, so OnBtnStage can tell which stage was tapped.
				EventDelegate del = new EventDelegate(this, "OnBtnStage");
				del.parameters[0] = new EventDelegate.Parameter();
				del.parameters[0].obj = slot.gameObject;
				del.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(m_btnSlots[i].onClick, del);
			}
		}

		UpdateSlots();
	}

	/// <summary>
	/// Called after the lobby turned to another area: the slots show that area's stages.
	/// </summary>
	public void InitDataForMove()
	{
		if (m_btnSlots == null)
		{
			InitData();
			return;
		}

		UpdateSlots();
	}

	private UILabel FindLabel(Transform slot, string name)
	{
		Transform child = slot.Find(name);
		if (child == null)
			return null;

		UILabel label = child.gameObject.GetComponent<UILabel>();
		if (label != null)
			label.trueTypeFont = Config.Instance.FONT;
		return label;
	}

	private UISprite FindSprite(Transform slot, string name)
	{
		Transform child = slot.Find(name);
		if (child == null)
			return null;

		return child.gameObject.GetComponent<UISprite>();
	}

	private void UpdateSlots()
	{
		AreaItems area = RankingEvent.Instance.m_nowSelectAreaItem;

		// Scores of the stages already played in this area, by stage number.
		Dictionary<int, int> scores = new Dictionary<int, int>();
		RankingUserInfoArea info = RankingEvent.Instance.GeRankingUserInfoArea(area);
		if (info != null)
		{
			foreach (KeyValuePair<int, RankingUserInfoStage> stage in info.m_dicRankingIserInfoStage)
			{
				scores[stage.Key] = stage.Value.m_nScore;
			}
		}

		m_nNowStage = GameExtern.Instance.RankingStage;

		for (int i = 0; i < MAX_STAGE; ++i)
		{
			int stage = i + 1;
			bool clear = scores.ContainsKey(stage) && stage != m_nNowStage;
			bool now = (stage == m_nNowStage);
			bool locked = (stage > m_nNowStage);

			if (m_labelStageNum[i] != null)
				m_labelStageNum[i].text = stage.ToString();

			if (m_labelScore[i] != null)
				m_labelScore[i].text = scores.ContainsKey(stage) ? Extern.GetByTheThousands(scores[stage]) : string.Empty;

			if (m_sprClear[i] != null)
				m_sprClear[i].gameObject.SetActive(clear);

			if (m_sprNow[i] != null)
				m_sprNow[i].gameObject.SetActive(now);

			if (m_sprLock[i] != null)
				m_sprLock[i].gameObject.SetActive(locked);
		}
	}

	/// <summary>
	/// Only the stage to play next opens the start popup; cleared and locked slots ignore taps.
	/// </summary>
	private void OnBtnStage(GameObject slot)
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		int index = System.Array.FindIndex(m_btnSlots, b => b != null && b.gameObject == slot);
		if (index < 0)
			return;

		if (index + 1 != m_nNowStage)
			return;

		if (RankingEvent.Instance.State != RankingRunningState.PLAY)
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), null);
			return;
		}

		Sound.Play(SND.SELECT_BT_SND, false, false);

		RankingStartPopup.GetClass();
	}
}
